#!/bin/sh
# Stand-in for the update installer: records that it ran in installer-ran beside it.
date > "$(dirname "$0")/installer-ran"
