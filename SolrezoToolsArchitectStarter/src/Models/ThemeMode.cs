namespace Solrezo.Tools.ArchitectStarter.Models
{

  /// <summary>
  /// A enum values that indicates the theme in use
  /// </summary>
  public enum ThemeMode
  {

    /// <summary>
    /// Indicates that the theme is light mode
    /// </summary>
    Light = 0,
    /// <summary>
    /// Indicates that the theme is dark mode
    /// </summary>
    Dark = 1
  }

}
