/*
 * Looks up and creates login accounts held in the running application's account list, with
 * passwords kept through the OS layer under each account's Uuid. Find returns the first account in
 * PasswordMode order whose username matches and whose mode or stored password fits. CreateAccount
 * adds the new account to that list and stores a password only for the Store mode.
 */
using System.Linq;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.OS;
using Solrezo.Tools.ArchitectStarter.Views;

namespace Solrezo.Tools.ArchitectStarter.Utils;

static class AccountHelper
{
  /// <summary>
  /// Returns null if there is no current application, no account list or no username. Otherwise it
  /// returns the first match after sorting by PasswordMode.
  /// </summary>
  internal static Account? Find(String? username, String? password, PasswordMode passwordMode)
  {
    // ToList gives the loop a sorted snapshot, so changes to the application's list during the
    // search do not affect it.
    List<Account>? accounts = ArchitectStarterApplication.Current?.Accounts?.OrderBy(x => x.PasswordMode)
        .ToList();

    if (accounts is null || username is null)
    {
      return null;
    }

    Account? result = null;
    foreach (var account in accounts)
    {
      //the sort order is not always stored username before stored password,
      //so every account has to be checked
      if (username != account.Username)
      {
        continue;
      }

      // If both the request and the account use AskEveryTime, a username match is enough and no
      // stored password is read.
      if (passwordMode == PasswordMode.AskEveryTime && account.PasswordMode == PasswordMode.AskEveryTime)
      {
        result = account;
        break;
      }

      // Every other username match is checked against the password saved under its Uuid, so a null
      // password matches only if the lookup also returns null.
      var accountPassword = OSTools.Current.GetPassword(account.Uuid);
      if (password == accountPassword)
      {
        result = account;
        break;
      }
    }

    return result;
  }

  internal static Account CreateAccount(String? username, String? password, PasswordMode mode)
  {
    var account = new Account
    {
      Uuid = Guid.NewGuid(),
      Description = username,
      Username = username,
      PasswordMode = mode
    };

    // The account is returned even when there is no current application to add it to.
    ArchitectStarterApplication.Current?.Accounts?.Add(account);

    // Passwords for other modes, and null passwords, are never saved.
    if (account.PasswordMode == PasswordMode.Store && password != null)
    {
      StorePassword(account.Uuid, username, password);
    }

    return account;
  }

  internal static void StorePassword(Guid accountUuid, String username, String password)
  {
    OSTools.Current.SavePassword(accountUuid, username, password);
  }

  internal static void RemoveStoredPassword(Guid accountUuid)
  {
    OSTools.Current.DeletePassword(accountUuid);
  }
}
