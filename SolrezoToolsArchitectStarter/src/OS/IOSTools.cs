using System;

namespace Solrezo.Tools.ArchitectStarter.OS
{

  /// <summary>
  /// Interface for the OS based Tools
  /// </summary>
  internal interface IOSTools
  {

    /// <summary>
    /// Save a password key value pair that is encrypted by the OS. The Password is stored in the local memory of the Computer for the current windows use.
    /// </summary>
    /// <param name="accountId">The id of the account, the will be the repsotory URL</param>
    /// <param name="userName">The User that should be stored for this account</param>
    /// <param name="password">The encrypted password that should be stored for the account and the user</param>
    void SavePassword(Guid accountId, string userName, string password);

    /// <summary>
    /// Gets the encrypted password that is stored on the local device of the computer for the accound Id and the Windows user.
    /// </summary>
    /// <param name="accountId">The account id of the account to search the password</param>
    /// <returns>Returns the encrypted password. If no password is found, null is returned</returns>
    string GetPassword(Guid accountId);

    /// <summary>
    /// Deletes the password for the given account.
    /// </summary>
    /// <param name="accountId">The account id of the account</param>
    bool DeletePassword(Guid accountId);

    /// <summary>
    /// Gets the total of physical memory of the computer in MB * 90%
    /// </summary>
    /// <returns>The amount that is usable in Progress OpenEdge abl sessions</returns>
    int GetMaximumUsableMemory();

    /// <summary>
    /// Creates a desktop shortcut with the given name ant the given url
    /// </summary>
    /// <param name="name">The name of the shortcut</param>
    /// <param name="url">The generated link that should be stored in the Shortcut</param>
    void CreateDesktopShortcut(string name, string url);

  }
}
