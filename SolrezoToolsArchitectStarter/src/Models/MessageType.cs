namespace Solrezo.Tools.ArchitectStarter.Models
{

  /// <summary>
  /// The type of a message box dialog
  /// </summary>
  public enum MessageType
  {

    /// <summary>
    /// A simple information
    /// </summary>
    Information,
    /// <summary>
    /// Information that contains a warning.
    /// </summary>
    Warning,
    /// <summary>
    /// Information that contains a Error descriptionto.
    /// </summary>
    Error
  }

}
