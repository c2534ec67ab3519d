/*
 * Headless UI tests for the main window's favorites list, the favorite dialog and its row menu,
 * favorites and settings kept across a restart, and the favorite filters. Each test calls Reset
 * and adds favorites or accounts to the returned runtime state, then opens the main window with
 * ShowMainWindow or works on the models directly. A restart is simulated by reading the saved
 * state back with ArchitectStarterApplication.LoadState. Dialogs opened by a command are found
 * among the main window's owned windows and finished with Click before the command's task is
 * awaited.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Styling;
using Microsoft.Extensions.Logging;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.Utils;
using Solrezo.Tools.ArchitectStarter.ViewModels;
using Solrezo.Tools.ArchitectStarter.Views;
using static IxnoNor.Tests.TestSupport;

namespace IxnoNor.Tests;

/// <summary>
/// Jobs 1, 2 and 4: the main window, the favorites and the settings.
/// </summary>
public class FavoritesTests
{
    [AvaloniaFact]
    public void Main_window_lists_default_first_then_by_last_use_and_unavailable_last()
    {
        RuntimeState state = Reset();
        (_, MainWindow empty) = ShowMainWindow();
        // With no favorites, the window shows the empty-list text as visible.
        Assert.Contains(empty.GetLogicalDescendants().OfType<TextBlock>(), t => t.Text == "No favorites available" && t.IsVisible);
        empty.Close();

        // Last use runs Gone (now), Recent (a day ago), Old (two days), Default (five days), but
        // Gone points at an unknown version.
        state.Favorites.AddRange([
            new Favorite { Name = "Old", ArchitectVersion = Version("3.6"), LastUsed = DateTime.Now.AddDays(-2) },
            new Favorite { Name = "Gone", ArchitectVersion = MetaDataHelper.GetArchitectVersionByName("1.0")!, LastUsed = DateTime.Now },
            new Favorite { Name = "Recent", ArchitectVersion = Version("3.6"), LastUsed = DateTime.Now.AddDays(-1) },
            new Favorite { Name = "Default", Default = true, LastUsed = DateTime.Now.AddDays(-5) }
        ]);
        (_, MainWindow window) = ShowMainWindow();

        // The default comes first even though it is oldest. Recent comes before Old by last use,
        // and Gone is last although it was used most recently, because its version is a dummy.
        Assert.Equal(["Default", "Recent", "Old", "Gone"], window.FavoritesGrid.ItemsSource.Cast<Favorite>().Select(f => f.Name));
        Assert.False(state.Favorites.Single(f => f.Name == "Gone").CanStart);
        Assert.True(state.Favorites.Single(f => f.Name == "Old").CanStart);
    }

    [AvaloniaFact]
    public async Task Favorite_added_in_the_dialog_is_kept_across_a_restart_and_needs_a_name()
    {
        Reset();
        (MainWindowViewModel vm, MainWindow window) = ShowMainWindow();

        // The command waits on the dialog it opened, so the dialog is handled before the await.
        Task adding = vm.AddFavoriteCommand.ExecuteAsync(null);
        FavoriteDialog dialog = (FavoriteDialog)window.OwnedWindows.Single();
        // Saving with no name fails validation: the dialog stays open and a text box reports an
        // error.
        Click(dialog, "Save");
        Assert.True(dialog.IsVisible);
        Assert.Contains(dialog.GetLogicalDescendants().OfType<TextBox>(), DataValidationErrors.GetHasErrors);

        FavoriteViewModel fvm = (FavoriteViewModel)dialog.DataContext!;
        fvm.Name = "Mine";
        fvm.ArchitectVersion = Version("3.6");
        Click(dialog, "Save");
        await adding;

        Assert.Equal("Mine", Assert.Single(vm.Favorites).Name);
        Favorite loaded = Assert.Single(ArchitectStarterApplication.LoadState().Favorites);
        // The version comes back by name after reloading.
        Assert.Equal(("Mine", "3.6"), (loaded.Name, loaded.ArchitectVersion.Name));
    }

    [AvaloniaFact]
    public async Task Row_menu_sets_the_default_which_then_cannot_be_deleted_and_clones()
    {
        RuntimeState state = Reset();
        state.Favorites.AddRange([new Favorite { Name = "A", Uuid = Guid.NewGuid() }, new Favorite { Name = "B", Uuid = Guid.NewGuid(), Default = true }]);
        (MainWindowViewModel vm, MainWindow window) = ShowMainWindow();

        // The menu is opened so its Delete item can be found and its enabled state read as the
        // selection changes.
        window.FavoritesGrid.ContextMenu!.Open(window.FavoritesGrid);
        MenuItem delete = window.FavoritesGrid.ContextMenu.Items.OfType<MenuItem>().Single(m => Equals(m.Header, "Delete"));
        // Favorites[1] is B, the default, and Delete is disabled for it.
        vm.SelectedFavorite = vm.Favorites[1];
        Assert.False(delete.IsEffectivelyEnabled);
        vm.SelectedFavorite = vm.Favorites[0];
        Assert.True(delete.IsEffectivelyEnabled);
        // Making A the default leaves A as the only default in the saved state, and Delete is
        // disabled for it in turn.
        vm.SetAsDefaultFavoriteCommand.Execute(null);
        Assert.False(delete.IsEffectivelyEnabled);
        window.FavoritesGrid.ContextMenu.Close();
        Assert.Equal(["A"], ArchitectStarterApplication.LoadState().Favorites.Where(f => f.Default).Select(f => f.Name));

        // Cloning opens the favorite dialog; saving it appends "A (copy)" at the end of the saved
        // list.
        Task cloning = vm.CloneFavoriteCommand.ExecuteAsync(null);
        Click(window.OwnedWindows.Single(), "Save");
        await cloning;
        Assert.Equal(["A", "B", "A (copy)"], ArchitectStarterApplication.LoadState().Favorites.Select(f => f.Name));

        // Favorites[1] is B here, so deleting it leaves A and its copy.
        vm.SelectedFavorite = vm.Favorites[1];
        vm.DeleteFavoriteCommand.Execute(null);
        Assert.Equal(["A", "A (copy)"], ArchitectStarterApplication.LoadState().Favorites.Select(f => f.Name));
    }

    [AvaloniaFact]
    public void Favorites_keep_their_parts_by_name_and_account_by_uuid_across_a_restart()
    {
        // The account is matched by its Uuid when reloaded, while version, runtime and server are
        // matched by name.
        RuntimeState state = Reset();
        Account account = new() { Uuid = Guid.NewGuid(), Description = "Work", Username = "erin", PasswordMode = PasswordMode.AskEveryTime };
        state.Accounts.Add(account);
        state.Favorites.Add(new Favorite
        {
            Uuid = Guid.NewGuid(), Name = "Full", ArchitectVersion = Version("3.4"), JavaRuntime = ArchitectStarterApplication.MetaData!.JavaRuntimes[0],
            ApplicationServer = ArchitectStarterApplication.MetaData.ApplicationServers[1], Account = account, AutoLogin = true,
            MemoryLimit = 2.5, DebugMode = true, Generator = "g", Default = true
        });
        state.Favorites.Add(new Favorite { Name = "Defaults" });
        // Writes the favorites from the view model to storage, so LoadState below reads them back.
        App.SaveFavorites(state.ToViewModel());

        RuntimeState loaded = ArchitectStarterApplication.LoadState();
        Favorite full = loaded.Favorites[0];
        Assert.Equal(("Full", "3.4", "Java 17", "acceptance", 2.5, true, "g", true, true),
            (full.Name, full.ArchitectVersion.Name, full.JavaRuntime.Name, full.ApplicationServer.Alias, full.MemoryLimit, full.DebugMode, full.Generator, full.Default, full.AutoLogin));
        // The favorite's account is the same object as the loaded account, linked through its
        // Uuid.
        Assert.Same(loaded.Accounts.Single(), full.Account);
        Favorite defaults = loaded.Favorites[1];
        // A favorite saved with no choices comes back with Current stable, the use-default runtime
        // and server, and no account.
        Assert.Same(ArchitectVersion.CurrentStable, defaults.ArchitectVersion);
        Assert.Same(JavaRuntime.UseDefaultFromArchitectVersion, defaults.JavaRuntime);
        Assert.Same(ApplicationServer.UseDefaultFromArchitectVersion, defaults.ApplicationServer);
        Assert.Null(defaults.Account);
    }

    [AvaloniaFact]
    public async Task Settings_are_kept_across_a_restart_and_cancel_puts_the_theme_back()
    {
        Reset();
        (MainWindowViewModel vm, MainWindow window) = ShowMainWindow();

        // The theme is applied live while the settings window is open.
        Task editing = vm.EditSettingsCommand.ExecuteAsync(null);
        SettingsWindow settings = (SettingsWindow)window.OwnedWindows.Single();
        ((SettingsWindowViewModel)settings.DataContext!).Theme = ThemeMode.Dark;
        Assert.Equal(ThemeVariant.Dark, App.RequestedThemeVariant);
        settings.Close();
        await editing;
        // Closing without Save puts the theme back to light.
        Assert.Equal(ThemeVariant.Light, App.RequestedThemeVariant);

        editing = vm.EditSettingsCommand.ExecuteAsync(null);
        settings = (SettingsWindow)window.OwnedWindows.Single();
        SettingsWindowViewModel svm = (SettingsWindowViewModel)settings.DataContext!;
        (svm.Theme, svm.MemoryLimit, svm.LoggingLevel, svm.AutoUpdate) = (ThemeMode.Dark, 3, LogLevel.Warning, true);
        Click(settings, "Save");
        await editing;

        RuntimeState loaded = ArchitectStarterApplication.LoadState();
        // A memory limit set as 3 comes back as the double 3.0.
        Assert.Equal((ThemeMode.Dark, 3.0, LogLevel.Warning, true), (loaded.Theme, loaded.MemoryLimit, loaded.LoggingLevel, loaded.AutoUpdate));
        // The dark theme was applied to the running application when saved, so it is set back to
        // light here.
        App.SetTheme(ThemeMode.Light);
    }

    [AvaloniaFact]
    public void Filters_combine_and_match_the_resolved_server_version_and_user()
    {
        Reset();
        // The favorite has no server and uses Current stable, so the filters compare against the
        // server and version those resolve to.
        Favorite favorite = new() { ArchitectVersion = ArchitectVersion.CurrentStable, Account = new Account { Username = "erin" } };

        // A null or empty filter matches anything.
        Assert.True(favorite.ShowInFilteredResults(null, "", null));
        Assert.True(favorite.ShowInFilteredResults("production", "3.8.1", "erin"));
        // Every given filter must match; acceptance fails because the resolved server is
        // production.
        Assert.False(favorite.ShowInFilteredResults("acceptance", null, null));
        Assert.False(favorite.ShowInFilteredResults(null, "3.6.1", null));
        Assert.False(favorite.ShowInFilteredResults(null, null, "frank"));
        favorite.ArchitectVersion = MetaDataHelper.GetArchitectVersionByName("1.0")!;
        // A dummy version never matches, not even its own name.
        Assert.False(favorite.ShowInFilteredResults(null, "1.0", null));
    }
}
