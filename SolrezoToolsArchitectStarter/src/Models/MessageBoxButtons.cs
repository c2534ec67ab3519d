namespace Solrezo.Tools.ArchitectStarter.Models
{

  /// <summary>
  /// Defines the buttons used on a message box
  /// </summary>
  public enum MessageBoxButtons
  {
    /// <summary>
    /// Indicates the button is a simple Ok button
    /// </summary>
    Ok,
    /// <summary>
    /// Indicates that the button is a two button with a Yes and No button.
    /// </summary>
    YesNo
  }

}
