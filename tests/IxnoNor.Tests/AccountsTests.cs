/*
 * Headless UI tests drive the settings, account and main windows to check four things: account
 * passwords are written to, kept in or removed from the keyring; an account used by a favorite is
 * guarded against deletion and asks before editing; a favorite's shortcut writes a desktop file;
 * and logs are rotated into one zip per day. ShowSettings opens a settings window over the current
 * runtime state and links its accounts view model to it. EditInAccountWindow then completes the
 * account dialog that a running command has opened. Most tests start from Reset in the shared
 * support and check results in the keyring or by reloading the saved state.
 */
using System.IO.Compression;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Solrezo.Tools.ArchitectStarter.Logging;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.OS;
using Solrezo.Tools.ArchitectStarter.ViewModels;
using Solrezo.Tools.ArchitectStarter.Views;
using static IxnoNor.Tests.TestSupport;

namespace IxnoNor.Tests;

/// <summary>
/// Jobs 3, 6 and 12: accounts with their passwords in the keyring, the desktop shortcut and the
/// logs. The keyring is the real Secret Service of the test's dbus session, through secret-tool.
/// </summary>
public class AccountsTests
{
    /// <summary>
    /// Settings are built from the shared runtime state, so whatever Reset put there is what the
    /// window shows.
    /// </summary>
    private static (AccountsControlViewModel, SettingsWindow) ShowSettings()
    {
        SettingsWindowViewModel svm = App.RunTimeState.ToSettingsViewModel();
        SettingsWindow window = new() { DataContext = svm };
        window.Show();
        // View is set after Show; the account dialogs these tests handle are then found among this
        // window's OwnedWindows.
        svm.AccountsControlViewModel.View = window;
        return (svm.AccountsControlViewModel, window);
    }

    /// <summary>
    /// Takes the command's task while it is still running, because the command is waiting on the
    /// account dialog. The dialog must be filled and saved before the await, or the await would
    /// never finish. Single() fails unless exactly one owned window is open.
    /// </summary>
    private static async Task EditInAccountWindow(Task editing, SettingsWindow owner, Action<AccountViewModel> edit, bool focusPassword = false)
    {
        AccountWindow window = (AccountWindow)owner.OwnedWindows.Single();
        if (focusPassword)
        {
            // Focusing the password field clears the "(unchanged)" placeholder.
            TextBox password = window.GetLogicalDescendants().OfType<TextBox>().First(t => t.Classes.Contains("password"));
            Assert.Equal("(unchanged)", password.Text);
            // Raising GotFocus by hand sets off the same clearing as a user moving into the field,
            // without needing real keyboard focus in the headless window.
            password.RaiseEvent(new GotFocusEventArgs { RoutedEvent = InputElement.GotFocusEvent });
            Assert.Null(password.Text);
        }
        edit((AccountViewModel)window.DataContext!);
        Click(window, "Save");
        await editing;
    }

    [AvaloniaFact]
    public async Task Account_password_is_stored_replaced_and_removed_in_the_keyring()
    {
        Reset();
        (AccountsControlViewModel accounts, SettingsWindow window) = ShowSettings();

        // The keyring entry is looked up by the account's Uuid, not by its username.
        await EditInAccountWindow(accounts.AddAccountCommand.ExecuteAsync(null), window, a =>
            (a.Description, a.Username, a.PasswordMode, a.Password, a.PasswordRef) = ("Dave", "dave", PasswordMode.Store, "first", "first"));
        Account account = Assert.Single(accounts.Accounts);
        Assert.Equal("first", OSTools.Current.GetPassword(account.Uuid));

        // The password field is focused first, as a user would before typing, so the new text goes
        // in where the placeholder was.
        await EditInAccountWindow(accounts.EditAccountCommand.ExecuteAsync(null), window, a =>
            (a.Description, a.Password, a.PasswordRef) = ("Dave 2", "second", "second"), focusPassword: true);
        Assert.Equal("second", OSTools.Current.GetPassword(account.Uuid));
        // LoadState reads the saved state afresh, so this checks that the new description reached
        // storage and not just the view model.
        Assert.Equal("Dave 2", Assert.Single(ArchitectStarterApplication.LoadState().Accounts).Description);

        // Delete works on the selected account and clears both its keyring entry and the saved
        // account list.
        accounts.DeleteAccountCommand.Execute(null);
        Assert.Null(OSTools.Current.GetPassword(account.Uuid));
        Assert.Empty(ArchitectStarterApplication.LoadState().Accounts);
    }

    [AvaloniaFact]
    public async Task Password_is_kept_unless_changed_and_dropped_when_asking_every_time()
    {
        Reset();
        (AccountsControlViewModel accounts, SettingsWindow window) = ShowSettings();
        await EditInAccountWindow(accounts.AddAccountCommand.ExecuteAsync(null), window, a =>
            (a.Username, a.PasswordMode, a.Password, a.PasswordRef) = ("gina", PasswordMode.Store, "kept", "kept"));
        Account account = accounts.Accounts.Single();

        // Only the description changes and the password field keeps its unchanged placeholder, so
        // the stored password stays as it was.
        await EditInAccountWindow(accounts.EditAccountCommand.ExecuteAsync(null), window, a => a.Description = "renamed");
        Assert.Equal("kept", OSTools.Current.GetPassword(account.Uuid));

        // Switching the mode to asking every time removes the stored password from the keyring.
        await EditInAccountWindow(accounts.EditAccountCommand.ExecuteAsync(null), window, a => a.PasswordMode = PasswordMode.AskEveryTime);
        Assert.Null(OSTools.Current.GetPassword(account.Uuid));

        // A password typed with the mode switched to asking every time is not stored either.
        await EditInAccountWindow(accounts.EditAccountCommand.ExecuteAsync(null), window, a =>
            (a.PasswordMode, a.Password, a.PasswordRef) = (PasswordMode.Store, "again", "again"));
        // The edit just before this one stores a password again. This edit then types a new one
        // while switching to asking every time, and the keyring still ends up empty.
        await EditInAccountWindow(accounts.EditAccountCommand.ExecuteAsync(null), window, a => (a.PasswordMode, a.Password) = (PasswordMode.AskEveryTime, "typed"));
        Assert.Null(OSTools.Current.GetPassword(account.Uuid));
    }

    [AvaloniaFact]
    public async Task Account_in_use_cannot_be_deleted_and_editing_it_asks_first()
    {
        RuntimeState state = Reset();
        // The account is referenced by a favorite below, which makes it in use.
        Account account = new() { Uuid = Guid.NewGuid(), Username = "hank", PasswordMode = PasswordMode.AskEveryTime };
        state.Accounts.Add(account);
        state.Favorites.Add(new Favorite { Uuid = Guid.NewGuid(), Name = "Uses hank", Account = account });
        (AccountsControlViewModel accounts, SettingsWindow window) = ShowSettings();

        accounts.SelectedAccount = account;
        // Delete is disabled while a favorite uses the selected account.
        Assert.False(accounts.DeleteAccountCommand.CanExecute(null));

        // Editing an in-use account first asks a Yes/No question. Answering No ends the command
        // without opening the account window, which is why OwnedWindows is empty afterward.
        Task editing = accounts.EditAccountCommand.ExecuteAsync(null);
        MessageWindow question = (MessageWindow)window.OwnedWindows.Single();
        Assert.Equal(MessageBoxButtons.YesNo, ((MessageWindowViewModel)question.DataContext!).Buttons);
        // Calling the handler directly answers No.
        question.OnNo(null!, null!);
        await editing;
        Assert.Empty(window.OwnedWindows);
    }

    [AvaloniaFact]
    public async Task Create_shortcut_writes_a_desktop_file_with_the_link_and_notifies()
    {
        RuntimeState state = Reset();
        // ApplicationServers[1] is the server whose alias is acceptance, which is the host that
        // appears in the asserted link.
        Favorite favorite = new() { Uuid = Guid.NewGuid(), Name = "Short", ApplicationServer = ArchitectStarterApplication.MetaData!.ApplicationServers[1] };
        state.Favorites.Add(favorite);
        (MainWindowViewModel vm, MainWindow window) = ShowMainWindow();
        vm.SelectedFavorite = vm.Favorites.Single();

        // The task is not awaited; the test polls for the desktop file with WaitFor instead.
        _ = vm.CreateShortcutFavoriteCommand.ExecuteAsync(null);

        string desktopFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Short.desktop");
        await WaitFor(() => File.Exists(desktopFile));
        // The shortcut's command line carries a link built from the server alias and the
        // favorite's Uuid.
        Assert.Contains($"-c \"solrezo-architect://acceptance/?favorite={favorite.Uuid}\"", File.ReadAllText(desktopFile));
        Assert.True(window.NotificationPanel.IsVisible);
    }

    [AvaloniaFact]
    public async Task Logs_are_written_per_run_and_earlier_days_zipped_by_day()
    {
        // Logging through the shared logger makes sure this run's log file exists and holds the
        // line.
        Logger.LogWarning("a line of this run");
        string logsDir = OSConstants.Current.LogsDir;
        // Log file names begin with the day as yyyyMMdd and an underscore; Single() requires
        // exactly one log file for today.
        string today = Directory.GetFiles(logsDir, DateTime.Now.ToString("yyyyMMdd") + "_*.log").Single();
        Assert.Contains("a line of this run", File.ReadAllText(today));
        // Three old logs over two past days: two from one day and one from the next.
        File.WriteAllText(Path.Combine(logsDir, "20200101_080000_architectstarter.log"), "morning");
        File.WriteAllText(Path.Combine(logsDir, "20200101_180000_architectstarter.log"), "evening");
        File.WriteAllText(Path.Combine(logsDir, "20200102_080000_architectstarter.log"), "next day");

        // Rotation packs each earlier day's logs into one logs_yyyyMMdd.zip, so the first day's
        // zip holds two entries and the second day gets its own zip.
        await FileLogger.RotateLogs();

        using (ZipArchive day = ZipFile.OpenRead(Path.Combine(logsDir, "logs_20200101.zip")))
            Assert.Equal(2, day.Entries.Count);
        Assert.True(File.Exists(Path.Combine(logsDir, "logs_20200102.zip")));
        // Afterward only today's log is left as a plain .log file.
        Assert.Equal([today], Directory.GetFiles(logsDir, "*.log"));
    }
}
