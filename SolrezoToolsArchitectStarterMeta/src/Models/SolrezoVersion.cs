/*
 * Parses version strings of the form major.minor[-subtype][.third] and compares them; the internal
 * constants serve as feature thresholds. Parsing never throws, and a failure only sets Valid to
 * false.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Solrezo.Tools.ArchitectStarter.MetaData.Models
{
    public class SolrezoVersion
    {
        internal static readonly SolrezoVersion _30 = new SolrezoVersion("3.0");
        internal static readonly SolrezoVersion _34 = new SolrezoVersion("3.4");
        internal static readonly SolrezoVersion _36 = new SolrezoVersion("3.6");
        internal static readonly SolrezoVersion _38 = new SolrezoVersion("3.8");
        internal static readonly SolrezoVersion _39 = new SolrezoVersion("3.9");

        public int Major { get; private set; }

        public int Minor { get; private set; }

        public string SubType { get; private set; }

        public int ChangeSet { get; private set; }

        public int Revision { get; private set; }

        public bool Valid { get; private set; }

        public SolrezoVersion(string version)
        {
            Parse(version);
        }

        public bool Parse(string version)
        {
            try
            {
                // Example: "3.8-beta.C1234" gives Major 3, Minor 8, SubType "beta", ChangeSet 1234
                // and Revision -1. Parts after the third are ignored.
                string[] parts = version.Trim().Split('.');

                Major = int.Parse(parts[0]);

                if (parts[1].Contains("-"))
                {
                    Minor = int.Parse(parts[1].Substring(0, parts[1].IndexOf('-')));
                    SubType = parts[1].Substring(parts[1].IndexOf('-') + 1);
                }
                else
                {
                    Minor = int.Parse(parts[1]);
                    SubType = null;
                }

                // -1 marks a value as absent. A third part of "TFS" leaves both absent, while any
                // other non-numeric third part throws and makes the whole version invalid.
                ChangeSet = Revision = -1;

                if (parts.Length >= 3 && !"TFS".Equals(parts[2]))
                {
                    if (parts[2].StartsWith("C"))
                    {
                        ChangeSet = int.Parse(parts[2].Substring(1));
                    }
                    else
                    {
                        Revision = int.Parse(parts[2]);
                    }
                }

                Valid = true;
            }
            catch (Exception)
            {
                Valid = false;
            }

            return Valid;
        }

        /// <summary>
        /// Answers whether this version is at least the given one; if either side is invalid, the
        /// answer is false.
        /// </summary>
        public bool IsNewerThanOrEquals(SolrezoVersion version)
        {
            if (version == null) return false;
            if (!version.Valid || !Valid) return false;
            if (version.Major < Major) return true;
            if (version.Major == Major && version.Minor < Minor) return true;
            if (version.Major == Major && version.Minor == Minor)
            {
                // Build numbers decide only when both sides carry the same kind; otherwise equal
                // major and minor count as equal. Example: 3.8.C100 against 3.8.C200 is false, but
                // 3.8.C100 against 3.8.5 is true. A value of 0 counts as absent, and SubType is
                // never compared.
                if ((version.ChangeSet > 0 && ChangeSet > 0) || (version.Revision > 0 && Revision > 0))
                {
                    if (version.ChangeSet > 0 && version.ChangeSet <= ChangeSet) return true;
                    if (version.Revision > 0 && version.Revision <= Revision) return true;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }
    }
}
