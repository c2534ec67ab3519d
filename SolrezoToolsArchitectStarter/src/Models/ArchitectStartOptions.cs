namespace Solrezo.Tools.ArchitectStarter.Models;

/// <summary>
/// Options of a solrezo-architect link, as StartOptionsParser reads them.
/// </summary>
class ArchitectStartOptions
{
    /// <summary>
    /// The host of the link: the alias of the application server.
    /// </summary>
    internal string? ApplicationServer { get; }
    internal int? ModelNumber { get; set; }
    internal int? ModelRevision { get; set; }
    internal int? CompareRevision { get; set; }
    internal bool ReadOnly { get; set; }
    internal bool ReadWrite { get; set; }
    internal string? UserName { get; set; }
    internal string? Version { get; set; }
    internal Guid? Favorite { get; set; }

    internal ArchitectStartOptions(string? applicationServer)
    {
        ApplicationServer = applicationServer;
    }
}
