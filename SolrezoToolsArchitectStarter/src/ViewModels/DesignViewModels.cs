using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;

namespace Solrezo.Tools.ArchitectStarter.ViewModels
{
    /// <summary>
    /// View model implementations to be used in design time
    /// </summary>
    public static class DesignViewModels
    {
        /// <summary>
        /// Architect version reused in <see cref="FavoriteViewModel"/>s.
        /// </summary>
        private static readonly ArchitectVersion Architect = new() { Name = "My architect version" };
        /// <summary>
        /// Account reused in <see cref="FavoriteViewModel"/>s.
        /// </summary>
        private static readonly Account AccountInUse = new() { Description = "In use" };
        /// <summary>
        /// Account reused in <see cref="FavoriteViewModel"/>s.
        /// </summary>
        private static readonly Account AccountNotInUse = new() { Description = "Not in use" };

        /// <summary>
        /// Architect versions to be used for <see cref="FavoriteViewModel.ArchitectVersion"/> in design time.
        /// </summary>
        internal static readonly List<ArchitectVersion> ArchitectVersions = new() { Architect };

        /// <summary>
        /// Application servers to be used for <see cref="FavoriteViewModel.ApplicationServer"/> in design time.
        /// </summary>
        internal static readonly List<ApplicationServer> ApplicationServers = new() { ApplicationServer.UseDefaultFromArchitectVersion };

        /// <summary>
        /// Java runtimes to be used for <see cref="FavoriteViewModel.JavaRuntime"/> in design time.
        /// </summary>
        internal static readonly List<JavaRuntime> JavaRuntimes = new() { JavaRuntime.UseDefaultFromArchitectVersion };

        /// <summary>
        /// View model to be used for main window in design time.
        /// </summary>
        private static MainWindowViewModel? _mainWindow;
        /// <summary>
        /// Gets view model to be used for main window in design time.
        /// </summary>
        public static MainWindowViewModel MainWindow => _mainWindow ??= GetMainWindowViewModel();

        /// <summary>
        /// Creates new instance of view model to be used for main window in design time.
        /// </summary>
        /// <returns>New instance of view model to be used for main window in design time.</returns>
        private static MainWindowViewModel GetMainWindowViewModel()
        {
            // The rows cover the states the main window draws differently: one default profile,
            // plain profiles, one with automatic login and an account, and one that cannot start
            // and has no architect version.
            MainWindowViewModel mainWindow = new();

            mainWindow.Favorites.Add(new()
            {
                Name = "Default",
                ArchitectVersion = Architect,
                Default = true
            });

            mainWindow.Favorites.Add(new()
            {
                Name = "Other 1",
                ArchitectVersion = Architect
            });

            mainWindow.Favorites.Add(new()
            {
                Name = "Other 2",
                ArchitectVersion = Architect
            });

            // AccountInUse is the same instance used by the favorite dialog and the account lists,
            // so every preview shows this profile's account as one of the listed accounts.
            mainWindow.Favorites.Add(new()
            {
                Name = "Other 3",
                ArchitectVersion = Architect,
                AutoLogin = true,
                Account = AccountInUse
            });

            // No ArchitectVersion is set here, so this row previews a profile whose version is
            // missing.
            mainWindow.Favorites.Add(new()
            {
                Name = "No longer",
                CanStart = false
            });

            // The filters are set after the rows are added so the filter boxes show text in the
            // preview; the rows above stay in Favorites regardless of these values.
            mainWindow.VersionFilter = "versionfilter";
            mainWindow.UserNameFilter = "usernamefilter";
            mainWindow.ApplicationServerFilter = "appserverfilter";

            return mainWindow;
        }

        /// <summary>
        /// View model to be used for account dialog in design time.
        /// </summary>
        private static AccountViewModel? _account;
        /// <summary>
        /// Gets view model to be used for account dialog in design time.
        /// </summary>
        public static AccountViewModel Account => _account ??= GetAccountViewModel();

        /// <summary>
        /// Creates new instance of view model to be used for account dialog in design time.
        /// </summary>
        /// <returns>New instance of view model to be used for account dialog in design time.</returns>
        private static AccountViewModel GetAccountViewModel()
        {
            AccountViewModel account = new()
            {
                Description = "Account description",
                Username = "username@mail.example",
                PasswordMode = PasswordMode.Store,
                Password = "asdf",
                PasswordRef = "qwertyuiop"
            };
            // Sample data is checked against its data annotations at design time. ValidateObject
            // without validateAllProperties checks only the Required attributes and throws
            // ValidationException on the first failure, so an incomplete sample breaks the
            // designer preview instead of showing an empty field.
            Validate(account);
            return account;
        }

        /// <summary>
        /// Validates an object against the data annotations validation.
        /// </summary>
        /// <param name="vm">Object to validate.</param>
        private static void Validate(object vm) => Validator.ValidateObject(vm, new(vm));

        /// <summary>
        /// View model to be used for favorite dialog in design time.
        /// </summary>
        private static FavoriteViewModel? _favorite;
        /// <summary>
        /// Gets view model to be used for favorite dialog in design time.
        /// </summary>
        public static FavoriteViewModel Favorite => _favorite ??= GetFavoriteViewModel();

        /// <summary>
        /// Creates new instance of view model to be used for favorite dialog in design time.
        /// </summary>
        /// <returns>New instance of view model to be used for favorite dialog in design time.</returns>
        private static FavoriteViewModel GetFavoriteViewModel()
        {
            // ArchitectVersion is a fresh instance that is not in
            // DesignViewModels.ArchitectVersions, so the version picker previews a value that is
            // not among its choices.
            FavoriteViewModel favorite = new()
            {
                Name = "Favorite",
                ArchitectVersion = new() { Name = "Architect version preview" },
                AutoLogin = true,
                Account = AccountInUse,
                DebugMode = true,
                JavaRuntime = JavaRuntime.UseDefaultFromArchitectVersion,
                ApplicationServer = ApplicationServer.UseDefaultFromArchitectVersion
            };
            // AccountInUse is already the selected Account through the initializer; adding it to
            // the list afterwards makes the selection one of the listed items, while
            // AccountNotInUse previews an unselected row.
            favorite.AccountsControlViewModel.Accounts.Add(AccountInUse);
            favorite.AccountsControlViewModel.Accounts.Add(AccountNotInUse);
            return favorite;
        }

        /// <summary>
        /// View model to be used for message window in design mode.
        /// </summary>
        private static MessageWindowViewModel? _messageWindow;
        /// <summary>
        /// Gets view model to be used for message window in design mode.
        /// </summary>
        public static MessageWindowViewModel MessageWindow => _messageWindow ??= GetMessageWindowViewModel();

        /// <summary>
        /// Creates new instance of view model to be used for message window in design mode.
        /// </summary>
        /// <returns>New instance of view model to be used for message window in design mode.</returns>
        private static MessageWindowViewModel GetMessageWindowViewModel() => new(MessageType.Information, MessageBoxButtons.YesNo, "Message window", "This is an informational message");

        /// <summary>
        /// View model to be used for password window in design mode.
        /// </summary>
        private static PasswordWindowViewModel? _passwordWindowViewModel;
        /// <summary>
        /// Gets view model to be used for password window in design mode.
        /// </summary>
        public static PasswordWindowViewModel PasswordWindow => _passwordWindowViewModel ??= GetPasswordWindowViewModel();

        /// <summary>
        /// Creates new instance of view model to be used for password window in design mode.
        /// </summary>
        /// <returns>New instance of view model to be used for password window in design mode.</returns>
        private static PasswordWindowViewModel GetPasswordWindowViewModel() => new("username@mail.example") { Password = "****" };

        /// <summary>
        /// View model to be used for progress window in design mode.
        /// </summary>
        private static ProgressWindowViewModel? _progressWindowViewModel;
        /// <summary>
        /// Gets view model to be used for progress window in design mode.
        /// </summary>
        public static ProgressWindowViewModel ProgressWindow => _progressWindowViewModel ??= GetProgressWindowViewModel();

        /// <summary>
        /// Creates new instance of view model to be used for progress window in design mode.
        /// </summary>
        /// <returns>New instance of view model to be used for progress window in design mode.</returns>
        private static ProgressWindowViewModel GetProgressWindowViewModel()
        {
            ProgressWindowViewModel viewModel = new("Progress");

            // Report is given a fixed value so the progress window previews a partly advanced
            // state rather than an empty one.
            viewModel.Report(34);

            return viewModel;
        }

        /// <summary>
        /// View model to be used for settings window in design mode.
        /// </summary>
        private static SettingsWindowViewModel? _settingsWindowViewModel;
        /// <summary>
        /// Gets view model to be used for settings window in design mode.
        /// </summary>
        public static SettingsWindowViewModel SettingsWindow => _settingsWindowViewModel ??= GetSettingsWindowViewModel();

        /// <summary>
        /// Creates new instance of view model to be used for settings window in design mode.
        /// </summary>
        /// <returns>New instance of view model to be used for settings window in design mode.</returns>
        private static SettingsWindowViewModel GetSettingsWindowViewModel()
        {
            // MemoryLimit is given only as a number, with no unit stated; the preview shows
            // exactly this value.
            SettingsWindowViewModel viewModel = new()
            {
                AutoUpdate = true,
                BetaChannel = false,
                LoggingLevel = Microsoft.Extensions.Logging.LogLevel.Information,
                MemoryLimit = 7,
            };
            viewModel.AccountsControlViewModel.Accounts.Add(AccountInUse);
            viewModel.AccountsControlViewModel.Accounts.Add(AccountNotInUse);
            return viewModel;
        }

        /// <summary>
        /// View model to be used for login window in design mode.
        /// </summary>
        private static LoginWindowViewModel? _loginWindowViewModel;
        /// <summary>
        /// Gets view model to be used for login window in design mode.
        /// </summary>
        public static LoginWindowViewModel LoginWindow => _loginWindowViewModel ??= GetLoginWindowViewModel();

        /// <summary>
        /// Creates new instance of view model to be used for login window in design mode.
        /// </summary>
        /// <returns>New instance of view model to be used for login window in design mode.</returns>
        private static LoginWindowViewModel GetLoginWindowViewModel() => new()
        {
            Username = "username@mail.example",
            Password = "****",
            SaveForNextLogin = true,
            PasswordMode = PasswordMode.AskEveryTime
        };

        /// <summary>
        /// Backing field for <see cref="AccountsControl"/>
        /// </summary>
        private static AccountsControlViewModel? _accountsControl;

        /// <summary>
        /// Gets the view model to be used for accounts control in design mode.
        /// </summary>
        public static AccountsControlViewModel AccountsControl => _accountsControl ??= GetAccountsControlViewModel();

        /// <summary>
        /// Creates new instance of view model to be used for accounts control in design mode.
        /// </summary>
        /// <returns>New instance of view model to be used for accounts control in design mode.</returns>
        private static AccountsControlViewModel GetAccountsControlViewModel()
        {
            // The collection initializer calls Add on the existing Accounts collection rather than
            // replacing it, so Accounts must already be non-null when the object is constructed.
            AccountsControlViewModel viewModel = new()
            {
                Accounts = { AccountInUse, AccountNotInUse }
            };
            // Selection is set after the list is filled so the selected account is one of its
            // items. The delete button is forced off to preview that state independently of the
            // selection.
            viewModel.SelectedAccount = AccountInUse;
            viewModel.DeleteAccountButtonEnabled = false;
            return viewModel;
        }
    }
}
