/*
 * Describes an application server entry by alias and URL, stored under the shared metadata
 * namespace in the element order alias, url, suggestdefault. A static sentinel instance and the
 * IsDummy flag exist only in memory and are never written to the file.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Solrezo.Tools.ArchitectStarter.MetaData.Models
{
    [DataContract(Name = "applicationserver", Namespace = ArchitectStarterMetaData.XmlNamespace)]
    public class ApplicationServer : ISuggestDefault
    {

        [IgnoreDataMember]
        public static ApplicationServer UseDefaultFromArchitectVersion
        {
            get { return useDefaultFromArchitectVersion; }
        }

        /// <summary>
        /// The sentinel carries only an alias; its Url stays null and SuggestDefault stays false.
        /// </summary>
        private static readonly ApplicationServer useDefaultFromArchitectVersion = new ApplicationServer() { Alias = "Use default from Architect version" };

        [DataMember(Name = "alias", Order = 1)]
        public string Alias { get; set; }

        [DataMember(Name = "url", Order = 2)]
        public string Url { get; set; }

        [Display(ShortName = "Default")]
        [DataMember(Name = "suggestdefault", Order = 3)]
        public bool SuggestDefault { get; set; }

        [IgnoreDataMember]
        public bool IsDummy { get; set; }
    }
}
