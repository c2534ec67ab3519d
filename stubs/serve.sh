#!/bin/bash
# Stand-in for the catalogue and update server: serves a copy of stubs/server on 127.0.0.1:PORT
# (in FOLDER, or a new temporary folder), with @BASE@ in its XML files replaced by the server's
# address, and the stand-in Java runtime archive built from stubs/java.
set -euo pipefail
port=${1:?usage: serve.sh PORT [FOLDER]}
here=$(cd "$(dirname "$0")" && pwd)
out=${2:-$(mktemp -d)}
mkdir -p "$out"
cp -r "$here/server/." "$out/"
find "$out" -name '*.xml' -exec sed -i "s#@BASE@#http://127.0.0.1:$port#g" {} +
python3 - "$here/java" "$out/jre17-linux.zip" <<'PY'
import sys, zipfile
with zipfile.ZipFile(sys.argv[2], "w") as archive:
    archive.write(sys.argv[1], "bin/java")
PY
exec python3 -m http.server --bind 127.0.0.1 "$port" --directory "$out"
