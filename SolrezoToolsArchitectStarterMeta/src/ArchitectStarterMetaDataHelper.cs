/*
 * Reads and writes the starter metadata as XML through DataContractSerializer. Save is an
 * extension method, so a loaded object can be written straight back to a path. Load does not fail
 * on a missing file; it returns an empty model instead.
 */
using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Solrezo.Tools.ArchitectStarter.MetaData
{
    public static class ArchitectStarterMetaDataHelper
    {
        public static ArchitectStarterMetaData Load(string path)
        {
            // A null, empty or nonexistent path yields a fresh model whose three lists are empty,
            // not null.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return new ArchitectStarterMetaData();

            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(ArchitectStarterMetaData));
                return serializer.ReadObject(stream) as ArchitectStarterMetaData;
            }
        }

        public static void Save(this ArchitectStarterMetaData metaData, string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };
            // XmlWriter.Create replaces any existing file at the path; Indent only changes the
            // layout, not the content that is read back.
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(ArchitectStarterMetaData));
                serializer.WriteObject(writer, metaData);
            }
        }
    }
}
