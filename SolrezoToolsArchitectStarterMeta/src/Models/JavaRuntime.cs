/*
 * Names a Java runtime and lists its downloadable binaries, one entry per platform.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Solrezo.Tools.ArchitectStarter.MetaData.Models
{
    /// <summary>
    /// IsReference makes the serializer write each instance once with an id and emit references
    /// everywhere else, so a runtime shared between lists comes back as a single object.
    /// </summary>
    [DataContract(Name = "javaruntime", Namespace = ArchitectStarterMetaData.XmlNamespace, IsReference = true)]
    public class JavaRuntime
    {

        [IgnoreDataMember]
        public static JavaRuntime UseDefaultFromArchitectVersion
        {
            get { return useDefaultFromArchitectVersion; }
        }

        private static readonly JavaRuntime useDefaultFromArchitectVersion = new JavaRuntime() { Name = "Use default from Architect version" };

        [DataMember(Name = "name", Order = 1)]
        public string Name { get; set; }


        /// <summary>
        /// With no Order, this member is written before the ordered name element, because
        /// DataContractSerializer places unordered members first.
        /// </summary>
        [Display(AutoGenerateField = false)]
        [DataMember(Name = "binaries")]
        public List<JavaRuntimeBinary> Binaries { get; set; }

        [IgnoreDataMember]
        public bool IsDummy { get; set; }

        public JavaRuntime()
        {
            Binaries = new List<JavaRuntimeBinary>();
        }

        /// <summary>
        /// The constructor is skipped during deserialization, so a missing binaries element is
        /// replaced with an empty list here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            if (Binaries == null) Binaries = new List<JavaRuntimeBinary>();
        }
    }
}
