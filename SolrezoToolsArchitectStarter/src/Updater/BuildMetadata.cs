namespace Solrezo.Tools.ArchitectStarter.Updater
{

  /// <summary>
  /// Enthält die Informationen die für die Projekt Informationen gelten
  /// </summary>
  internal static class BuildMetadata
  {

    /// <summary>
    /// Der Firmennamen
    /// </summary>
    internal const string Company = "Solrezo";

    /// <summary>
    /// Name des Produkts
    /// </summary>
    internal const string Product = "IxnoNor";

    /// <summary>
    /// Titel des Produkt
    /// </summary>
    internal const string Title = "IxnoNor";

    /// <summary>
    /// Die Beschreibung des Produkts
    /// </summary>
    internal const string Description = "Utility to start the Solrezo Architect";

    /// <summary>
    /// Der Copyright Hinweis
    /// </summary>
    internal const string Copyright = "© Solrezo";


    /// <summary>
    /// Die Aktuelle Version des Produkts
    /// </summary>
    internal const string Version = "1.3.2";

    /// <summary>
    /// Basisadresse des Servers für Versionskatalog und Updates
    /// </summary>
    internal const string DefaultServerUrl = "https://www.solrezo.com/architectstarter";

    /// <summary>
    /// Die Basisadresse, die die Umgebungsvariable IXNONOR_SERVER_URL überschreibt
    /// </summary>
    internal static string ServerUrl => (Environment.GetEnvironmentVariable("IXNONOR_SERVER_URL") ?? DefaultServerUrl).TrimEnd('/');

    /// <summary>
    /// Die Adresse des Versionskatalogs
    /// </summary>
    internal static string MetaDataUrl => ServerUrl + "/architectstartermetadata.xml";

  }

}
