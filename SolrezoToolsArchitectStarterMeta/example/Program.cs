// Example for the catalogue library: builds a catalogue in code, saves it, loads it back and
// prints each version with what it supports.
using Solrezo.Tools.ArchitectStarter.MetaData;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;

// Both versions below point at this single instance, so after loading they share one runtime
// object again.
JavaRuntime runtime = new()
{
    Name = "Java 17",
    Binaries = { new JavaRuntimeBinary { OS = Solrezo.Tools.ArchitectStarter.MetaData.Models.OperatingSystem.Linux, Architecture = Architecture.x64, Url = "https://example.org/java17-linux-x64.zip" } }
};

// The collection initializers add to the lists the constructor creates. They do not assign new
// lists.
ArchitectStarterMetaData catalogue = new()
{
    JavaRuntimes = { runtime },
    ApplicationServers = { new ApplicationServer { Alias = "production", Url = "https://example.org/appws", SuggestDefault = true } },
    ArchitectVersions =
    {
        new ArchitectVersion { Name = "Architect 3.2", Version = "3.2.5", DownloadUrl = "https://example.org/architect-3.2.jar", RequiredJre = runtime, Generator = "gen32" },
        new ArchitectVersion { Name = "Architect 3.8", Version = "3.8.C1234", DownloadUrl = "https://example.org/architect-3.8.jar", RequiredJre = runtime, Generator = "gen38", SuggestDefault = true }
    }
};

// The first argument picks the file. Otherwise a fixed name in the temp folder is used.
string path = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "architectstartermetadata.xml");
catalogue.Save(path);
Console.WriteLine($"Saved to {path}");

ArchitectStarterMetaData loaded = ArchitectStarterMetaDataHelper.Load(path);
foreach (ArchitectVersion version in loaded.ArchitectVersions)
{
    // "3.2.5" parses with Revision 5 and supports only the generator. "3.8.C1234" is at least 3.8,
    // so it passes every check printed.
    Console.WriteLine($"{version.Name} ({version.Version}, runtime {version.RequiredJre.Name}{(version.SuggestDefault ? ", default" : "")}): " +
        $"generator {version.SupportsGenerator}, application web service {version.SupportsAppWebservice}, " +
        $"username only {version.SupportsUsernameOnly}, model number and compare {version.SupportsModelNumberAndCompareWith}, " +
        $"read-only/read-write {version.SupportsRORW}");
}
