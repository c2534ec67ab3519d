namespace Solrezo.Tools.ArchitectStarter.Models
{

  /// <summary>
  /// The enum values to select the password handling mode.
  /// </summary>
  public enum PasswordMode
  {
    /// <summary>
    /// Indidcates the password handling mode in which th password is stored localy. 
    /// The password is encrypted by the OS and is only decryptable with the current windows account.
    /// </summary>
    Store = 0,
    /// <summary>
    /// Indicates the password handling mode where the password is not stored. The password is asked everytime
    /// </summary>
    AskEveryTime = 1
  }

}
