/*
 * Root of the metadata XML, holding the application server, Java runtime and Architect version
 * lists, written in that order. Both the constructor and the deserialization hook make sure none
 * of the three lists is ever left null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Solrezo.Tools.ArchitectStarter.MetaData.Models
{
    [DataContract(Name = "architectstartermetadata", Namespace = ArchitectStarterMetaData.XmlNamespace)]
    public class ArchitectStarterMetaData
    {
        /// <summary>
        /// Every contract type in these models uses this namespace, so changing it means elements
        /// in existing files no longer match on load.
        /// </summary>
        internal const string XmlNamespace = "https://www.solrezo.com/architectstarter";

        [DataMember(Name = "applicationservers", Order = 1)]
        public List<ApplicationServer> ApplicationServers { get; set; }

        [DataMember(Name = "javaruntimes", Order = 2)]
        public List<JavaRuntime> JavaRuntimes { get; set; }

        [DataMember(Name = "architectversions", Order = 3)]
        public List<ArchitectVersion> ArchitectVersions { get; set; }

        public ArchitectStarterMetaData()
        {
            ApplicationServers = new List<ApplicationServer>();
            ArchitectVersions = new List<ArchitectVersion>();
            JavaRuntimes = new List<JavaRuntime>();
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so a list missing from the XML
        /// would stay null; this restores the empty-list guarantee the constructor gives.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            if (ApplicationServers == null) ApplicationServers = new List<ApplicationServer>();
            if (ArchitectVersions == null) ArchitectVersions = new List<ArchitectVersion>();
            if (JavaRuntimes == null) JavaRuntimes = new List<JavaRuntime>();
        }
    }
}
