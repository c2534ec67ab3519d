/*
 * Models one Architect release: its name, version string, download URL, required Java runtime and
 * optional generator. The version string is parsed into a SolrezoVersion, and the read-only
 * Supports flags compare it with fixed thresholds to decide which features the release offers.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Solrezo.Tools.ArchitectStarter.MetaData.Models
{
    [DataContract(Name = "architectversion", Namespace = ArchitectStarterMetaData.XmlNamespace)]
    public class ArchitectVersion : ISuggestDefault
    {
        private string version;
        private SolrezoVersion solrezoVersion;

        [IgnoreDataMember]
        public static ArchitectVersion CurrentStable
        {
            get { return currentStable; }
        }

        /// <summary>
        /// Sentinel with no Version, so its SolrezoVersion is invalid and every threshold
        /// comparison on it returns false.
        /// </summary>
        private static readonly ArchitectVersion currentStable = new ArchitectVersion() { Name = "Current stable" };

        [Required]
        [DataMember(Name = "name", Order = 1)]
        public string Name { get; set; }

        [Required]
        [DataMember(Name = "version", Order = 2)]
        public string Version
        {
            get { return version; }
            // The setter reparses on every assignment, including the one made during
            // deserialization, so SolrezoVersion always matches Version.
            set
            {
                version = value;
                this.SolrezoVersion = new SolrezoVersion(value);
            }
        }

        [IgnoreDataMember]
        public SolrezoVersion SolrezoVersion
        {
            // Lazily parses when the setter never ran. A null version fails to parse, so the
            // result is an invalid SolrezoVersion, not null.
            get { return solrezoVersion ?? (solrezoVersion = new SolrezoVersion(version)); }
            set { solrezoVersion = value; }
        }

        [Display(ShortName = "Download URL")]
        [Required]
        [DataMember(Name = "downloadurl", Order = 3)]
        public string DownloadUrl { get; set; }

        [Display(ShortName = "Default")]
        [DataMember(Name = "suggestdefault", Order = 4)]
        public bool SuggestDefault { get; set; }

        /// <summary>
        /// Because JavaRuntime is serialized by reference, this can point to the same instance as
        /// an entry in the root JavaRuntimes list after loading.
        /// </summary>
        [Display(ShortName = "Required JRE")]
        [Required]
        [DataMember(Name = "requiredJRE", Order = 5)]
        public JavaRuntime RequiredJre { get; set; }

        [Display(ShortName = "Generator")]
        [DataMember(Name = "generator", Order = 6)]
        public string Generator { get; set; }

        /// <summary>
        /// An invalid version makes every comparison false, so all Supports flags report false.
        /// Example: version 3.5 passes the 3.0 and 3.4 checks, enabling only the generator and the
        /// app web service.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool SupportsGenerator => this.SolrezoVersion.IsNewerThanOrEquals(SolrezoVersion._30);

        [Display(AutoGenerateField = false)]
        public bool SupportsAppWebservice => this.SolrezoVersion.IsNewerThanOrEquals(SolrezoVersion._34);

        [Display(AutoGenerateField = false)]
        public bool SupportsUsernameOnly => this.SolrezoVersion.IsNewerThanOrEquals(SolrezoVersion._38);

        [Display(AutoGenerateField = false)]
        public bool SupportsModelNumberAndCompareWith => this.SolrezoVersion.IsNewerThanOrEquals(SolrezoVersion._38);

        [Display(AutoGenerateField = false)]
        public bool SupportsLogTabAndConsoleLogging => this.SolrezoVersion.IsNewerThanOrEquals(SolrezoVersion._38);

        /// <summary>
        /// Inverted check: true below 3.6, and also true for an invalid version, because the
        /// comparison then returns false.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool AddToOtherVersions => !this.SolrezoVersion.IsNewerThanOrEquals(SolrezoVersion._36);

        [Display(AutoGenerateField = false)]
        public bool SupportsRORW => this.SolrezoVersion.IsNewerThanOrEquals(SolrezoVersion._38);

        [IgnoreDataMember]
        public bool IsDummy { get; set; }

        /// <summary>
        /// Runs after all members are read and reparses only a non-empty Version. When the version
        /// element was missing, the setter never ran, and the lazy getter parses the null instead.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialized(StreamingContext ctxt)
        {
            if (!string.IsNullOrEmpty(Version))
                this.SolrezoVersion = new SolrezoVersion(Version);
        }
    }
}
