namespace Solrezo.Tools.ArchitectStarter.Models
{

  /// <summary>
  /// The result of the message box dialog
  /// </summary>
  public enum MessageBoxResult
  {

    /// <summary>
    /// Indicates the user choose the Ok button
    /// </summary>
    Ok,

    /// <summary>
    /// Indicates the User choose the Yes button
    /// </summary>
    Yes,

    /// <summary>
    /// Indicates the User choose the No button
    /// </summary>
    No
  }
}
