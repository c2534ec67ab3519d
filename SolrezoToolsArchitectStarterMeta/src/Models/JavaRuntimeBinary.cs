/*
 * Holds one download URL for a runtime build, keyed by operating system and CPU architecture. Both
 * enums are serialized by their member names.
 */
using System.Runtime.Serialization;

namespace Solrezo.Tools.ArchitectStarter.MetaData.Models
{
    [DataContract(Name = "bin", Namespace = ArchitectStarterMetaData.XmlNamespace)]
    public class JavaRuntimeBinary
    {
        [DataMember(Name = "os", Order = 1)]
        public OperatingSystem OS { get; set; }

        [DataMember(Name = "architecture", Order = 2)]
        public Architecture Architecture { get; set; }

        [DataMember(Name = "url", Order = 3)]
        public string Url { get; set; }
    }

    public enum OperatingSystem
    {
        Linux,
        Mac,
        Windows
    }

    public enum Architecture
    {
        x86,
        x64
    }
}
