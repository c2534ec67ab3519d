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

  }

}
