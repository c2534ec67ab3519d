/*
 * Converts stored favorites and accounts into info records used for a launch. It also copies
 * RuntimeState into the main and settings view-models and back again. Favorite versions are
 * resolved through MetaDataHelper at conversion time, so the result depends on the current
 * metadata.
 */
using Microsoft.Extensions.Logging;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.Utils;
using Solrezo.Tools.ArchitectStarter.Views;

#pragma warning disable IL2046
namespace Solrezo.Tools.ArchitectStarter.ViewModels;

static class ViewModelExtensions
{
  internal static FavoriteInfo ToInfo(this Favorite favorite, Account? account)
  {
    // Fails early with ArgumentNullException when the favorite has no name.
    String name = favorite.Name ?? throw new ArgumentNullException(nameof(favorite.Name), "Cannot start a favorite without a name");
    var architectVersion = MetaDataHelper.GetArchitectVersionToStart(favorite.ArchitectVersion);
    var applicationServer = MetaDataHelper.GetApplicationServerToStart(favorite.ApplicationServer);
    // The Java runtime is resolved after the architect version and uses it, so the order of these
    // calls matters.
    var javaRuntime = MetaDataHelper.GetJavaRuntimeToStart(favorite.JavaRuntime, architectVersion);
    return new FavoriteInfo(favorite.Uuid, name, architectVersion, applicationServer, javaRuntime, favorite.Generator, favorite.AutoLogin, account?.ToInfo(), favorite.MemoryLimit, favorite.DebugMode);
  }

  /// <summary>
  /// Uses the account stored on the favorite, where the other overload takes the account to use
  /// from the caller.
  /// </summary>
  internal static FavoriteInfo ToInfo(this Favorite favorite)
  {
    return favorite.ToInfo(favorite.Account);
  }

  private static AccountInfo? ToInfo(this Account account)
  {
    return new AccountInfo(account.Uuid, account.Username, account.PasswordMode);
  }

#region model <-> vm

  internal static MainWindowViewModel ToViewModel(this RuntimeState state)
  {
    var mwvm = new MainWindowViewModel();
    // Items are added one by one to the view-model's existing collection, not replaced, so its
    // bindings stay valid.
    state.Favorites.ForEach(f => mwvm.Favorites.Add(f));
    return mwvm;
  }

  internal static SettingsWindowViewModel ToSettingsViewModel(this RuntimeState state)
  {
    var swvm = new SettingsWindowViewModel
    {
      AutoUpdate = state.AutoUpdate,
      MemoryLimit = state.MemoryLimit,
      LoggingLevel = state.LoggingLevel,
      BetaChannel = state.BetaChannel,
      Theme = state.Theme
    };
    // Accounts are likewise added into the collection already held by the accounts sub-view-model.
    state.Accounts.ForEach(f => swvm.AccountsControlViewModel.Accounts.Add(f));
    return swvm;
  }

  internal static void UpdateModelFromViewModel(this RuntimeState state, MainWindowViewModel mwvm)
  {
    // ToList stores a new list in the state, so later edits to the view-model's collection do not
    // change it.
    state.Favorites = mwvm.Favorites.ToList();
  }

  internal static void UpdateModelFromViewModel(this RuntimeState state, SettingsWindowViewModel swvm)
  {
    state.AutoUpdate = swvm.AutoUpdate;
    // A cleared memory limit is saved as 0, not null.
    state.MemoryLimit = swvm.MemoryLimit ?? 0;
    state.LoggingLevel = swvm.LoggingLevel;
    state.BetaChannel = swvm.BetaChannel;
    state.Accounts = swvm.AccountsControlViewModel.Accounts.ToList();
    state.Theme = swvm.Theme;
  }

#endregion
}
