/*
 * Keeps the list of saved launch favorites for the main window, shows it through a sorted and
 * filtered grid view, and runs the commands that add, edit, clone, delete, import, mark as
 * default, make desktop shortcuts for and launch those favorites. Adding, editing and cloning open
 * a modal FavoriteDialog through UpdateFavorite, and only a saved dialog changes the list. Each
 * kept change is persisted through the application's SaveFavorites and followed by a Refresh of
 * FavoritesCollectionView. The View property must be set before dialogs, notifications or launches
 * do anything, since those paths return early while it is null. Changing the selection sets three
 * flags that enable or disable the delete, set-as-default and shortcut commands.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Solrezo.Tools.ArchitectStarter.Logging;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.OS;
using Solrezo.Tools.ArchitectStarter.Utils;
using Solrezo.Tools.ArchitectStarter.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace Solrezo.Tools.ArchitectStarter.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing list for Favorites; FavoritesCollectionView wraps it, so items added or removed
        /// here are what the grid sorts and filters.
        /// </summary>
        private readonly ObservableCollection<Favorite> favorites = [];

        [ObservableProperty]
        private MainWindow view;

        [ObservableProperty]
        private Favorite selectedFavorite;

        /// <summary>
        /// Feeds the CanExecute of DeleteFavoriteCommand; the attribute re-queries the command each
        /// time this flag changes, and OnSelectedFavoriteChanged is what sets it.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(DeleteFavoriteCommand))]
        private bool deleteFavoriteEnabled = false;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(SetAsDefaultFavoriteCommand))]
        private bool setAsDefaultFavoriteEnabled = false;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(CreateShortcutFavoriteCommand))]
        private bool createShortcutFavoriteEnabled = false;

        [ObservableProperty]
        private string? versionFilter;

        [ObservableProperty]
        private string? applicationServerFilter;

        [ObservableProperty]
        private string? userNameFilter;

        public MainWindowViewModel()
        {
            FavoritesCollectionView = new DataGridCollectionView(Favorites);
            // Sorting is by Group first, then most recently used within a group, then by name, so
            // two favorites in one group with the same LastUsed are ordered alphabetically.
            FavoritesCollectionView.SortDescriptions.AddRange([
                DataGridSortDescription.FromPath("Group", ListSortDirection.Ascending),
                DataGridSortDescription.FromPath("LastUsed", ListSortDirection.Descending),
                DataGridSortDescription.FromPath("Name", ListSortDirection.Ascending)
            ]);

            // Any item that is not a Favorite is hidden, and each Favorite decides its own
            // visibility from the three current filter strings.
            FavoritesCollectionView.Filter = (obj) =>
            {
                if (obj is not Favorite f) return false;

                return f.ShowInFilteredResults(ApplicationServerFilter, VersionFilter, UserNameFilter);
            };
        }

        public ObservableCollection<Favorite> Favorites => favorites;

        [RelayCommand]
        public async Task AddFavorite()
        {
            Favorite newFavorite = new()
            {
                LastUsed = DateTime.Now,
                Uuid = Guid.NewGuid()
            };

            // The new favorite is added and saved only when the dialog returns true; a cancelled
            // dialog discards it.
            bool save = await UpdateFavorite(newFavorite);
            if (save)
            {
                Favorites.Add(newFavorite);
                ArchitectStarterApplication.Current.SaveFavorites(this);
            }

            FavoritesCollectionView.Refresh();
        }

        [RelayCommand]
        public async Task EditFavorite()
        {
            if (SelectedFavorite == null) return;

            // UpdateFavorite returns true only after View was checked for null, so View can be
            // used below without another check.
            bool save = await UpdateFavorite(SelectedFavorite);
            if (save)
            {
                View.UpdateFavoriteButton(SelectedFavorite);
                ArchitectStarterApplication.Current.SaveFavorites(this);
            }

            FavoritesCollectionView.Refresh();
        }

        [RelayCommand(CanExecute = nameof(DeleteFavoriteEnabled))]
        public void DeleteFavorite()
        {
            if (SelectedFavorite == null) return;
            // Remove returns false if the selected item is no longer in the list, and then nothing
            // is saved.
            bool remove = Favorites.Remove(SelectedFavorite);
            if (!remove) return;

            ArchitectStarterApplication.Current.SaveFavorites(this);
            FavoritesCollectionView.Refresh();
        }

        [RelayCommand(CanExecute = nameof(SetAsDefaultFavoriteEnabled))]
        private void SetAsDefaultFavorite()
        {
            if (SelectedFavorite == null) return;

            // Clearing every other default first leaves the selected favorite as the only one in
            // the list marked Default.
            foreach (Favorite fav in favorites) if (fav.Default) fav.Default = false;
            SelectedFavorite.Default = true;
            // The menu of the new default follows: it can no longer be deleted.
            OnSelectedFavoriteChanged(SelectedFavorite);
            ArchitectStarterApplication.Current.SaveFavorites(this);
            FavoritesCollectionView.Refresh();
        }

        [RelayCommand(CanExecute = nameof(CreateShortcutFavoriteEnabled))]
        public async Task CreateShortcutFavorite()
        {
            if (SelectedFavorite == null) return;

            UriBuilder ub = new()
            {
                Scheme = StartOptionsParser.Scheme,
                Host = MetaDataHelper.GetApplicationServerAsString(SelectedFavorite.ApplicationServer),
                Query = $"favorite={SelectedFavorite.Uuid}"
            };

            string url = ub.ToString();
            OSTools.Current.CreateDesktopShortcut(SelectedFavorite.Name ?? "", url);
            // The notification waits about 4.8 seconds before hiding, so this command stays
            // running until then.
            await ShowNotification("Shortcut created on desktop");
        }

        [RelayCommand]
        public async Task CloneFavorite()
        {
            if (SelectedFavorite == null) return;

            string newName = SelectedFavorite.Name;
            // For a selected favorite named "Test", an existing "Test" gives "Test (copy)", and if
            // that also exists the result is "Test (copy) (copy)".
            IEnumerable<string> currentNames = favorites.Select(x => x.Name);
            while (currentNames.Contains(newName)) newName += " (copy)";

            // Default and LastUsed are not among the copied values, and a new Uuid keeps the clone
            // apart from its source, including in shortcut links.
            Favorite newFavorite = new()
            {
                Account = SelectedFavorite.Account,
                ApplicationServer = SelectedFavorite.ApplicationServer,
                ArchitectVersion = SelectedFavorite.ArchitectVersion,
                AutoLogin = SelectedFavorite.AutoLogin,
                DebugMode = SelectedFavorite.DebugMode,
                JavaRuntime = SelectedFavorite.JavaRuntime,
                MemoryLimit = SelectedFavorite.MemoryLimit,
                Name = SelectedFavorite.Name,
                Generator = SelectedFavorite.Generator,
                Uuid = Guid.NewGuid()
            };
            newFavorite.Name = newName;

            bool save = await UpdateFavorite(newFavorite);
            if (save)
            {
                Favorites.Add(newFavorite);
                ArchitectStarterApplication.Current.SaveFavorites(this);
            }

            FavoritesCollectionView.Refresh();
        }

        /// <summary>
        /// True when at least one of the three filter strings is neither null nor empty.
        /// </summary>
        public bool AnyFilterActive => !(string.IsNullOrEmpty(VersionFilter)
            && string.IsNullOrEmpty(ApplicationServerFilter))
            || !string.IsNullOrEmpty(UserNameFilter);

        public DataGridCollectionView FavoritesCollectionView { get; private set; }

        /// <summary>
        /// A null selection leaves the three flags as they were. For a default favorite, delete and
        /// set-as-default are disabled; for a favorite without ArchitectVersion, set-as-default and
        /// shortcut creation are disabled.
        /// </summary>
        partial void OnSelectedFavoriteChanged(Favorite value)
        {
            if (value == null) return;

            DeleteFavoriteEnabled = !value.Default;
            SetAsDefaultFavoriteEnabled = !value.Default && value.ArchitectVersion != null;
            CreateShortcutFavoriteEnabled = value.ArchitectVersion != null;
        }

        /// <summary>
        /// Setting a filter property does not re-run the predicate by itself; this Refresh, or
        /// another one, applies the new filter values.
        /// </summary>
        internal void ApplyFilters()
        {
            FavoritesCollectionView.Refresh();
        }

        [RelayCommand]
        public void ClearFilter(ClearFilterAction action)
        {
            // ClearFilterAction is tested as flags, so a combined value clears several filters in
            // one call.
            if (action.HasFlag(ClearFilterAction.VERSION)) VersionFilter = null;
            if (action.HasFlag(ClearFilterAction.APPSERVER)) ApplicationServerFilter = null;
            if (action.HasFlag(ClearFilterAction.USERNAME)) UserNameFilter = null;

            // AnyFilterActive is computed and has no notification of its own, so it is raised here
            // after the filters change.
            OnPropertyChanged(nameof(AnyFilterActive));
            FavoritesCollectionView.Refresh();
        }

        /// <summary>
        /// Edits go into a separate FavoriteViewModel, so a cancelled dialog leaves the favorite
        /// untouched; values are copied back only when the dialog returns true.
        /// </summary>
        public async Task<bool> UpdateFavorite(Favorite favorite)
        {
            if (View == null) return false;

            FavoriteDialog fvd = new();
            FavoriteViewModel fvm = new(favorite.Uuid)
            {
                ApplicationServer = favorite.ApplicationServer,
                ArchitectVersion = favorite.ArchitectVersion,
                AutoLogin = favorite.AutoLogin,
                DebugMode = favorite.DebugMode,
                JavaRuntime = favorite.JavaRuntime,
                MemoryLimit = favorite.MemoryLimit,
                Name = favorite.Name,
                Generator = favorite.Generator
            };
            fvd.DataContext = fvm;

            // Populate accounts
            fvm.AccountsControlViewModel.View = fvd;
            // The accounts are filled in before Account is set, so the account chosen for the
            // favorite is already in the list.
            ArchitectStarterApplication.Current.Accounts.ForEach(a => fvm.AccountsControlViewModel.Accounts.Add(a));
            fvm.Account = favorite.Account;

            bool save = await fvd.ShowDialog<bool>(View);
            if (save)
            {
                favorite.Account = fvm.Account;
                favorite.ApplicationServer = fvm.ApplicationServer;
                favorite.ArchitectVersion = fvm.ArchitectVersion;
                favorite.AutoLogin = fvm.AutoLogin;
                favorite.DebugMode = fvm.DebugMode;
                favorite.JavaRuntime = fvm.JavaRuntime;
                // A null memory limit from the dialog is stored as the default value of its type.
                favorite.MemoryLimit = fvm.MemoryLimit.GetValueOrDefault();
                favorite.Name = fvm.Name;
                favorite.Generator = fvm.Generator;
            }

            return save;
        }

        [RelayCommand]
        public async Task FilesDropped(IEnumerable<string>? fileNames)
        {
            if (fileNames == null) return;
            // The local name hides the favorites field; the adds below go to this.Favorites.
            var favorites = JNLPImporter.Import(fileNames);
            // A null or empty import ends here, with nothing saved and no refresh.
            if (favorites == null || !favorites.Any()) return;

            // The list is changed on the UI thread because the grid view is bound to it.
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                foreach (var fav in favorites)
                {
                    this.Favorites.Add(fav);
                }
                ArchitectStarterApplication.Current.SaveFavorites(this);
                FavoritesCollectionView.Refresh();
            });
        }

        [RelayCommand]
        public async static Task ExecuteAbout()
        {
            await ArchitectStarterApplication.Current.ShowAbout();
        }

        [RelayCommand]
        public async Task EditSettings()
        {
            if (View == null) return;

            ArchitectStarterApplication asa = ArchitectStarterApplication.Current;
            if (asa == null || asa.RunTimeState == null) return;

            SettingsWindowViewModel svm = asa.RunTimeState.ToSettingsViewModel();
            SettingsWindow sw = new()
            {
                DataContext = svm
            };
            svm.AccountsControlViewModel.View = sw;
            // The theme is captured before the dialog opens so that a cancelled dialog can set it
            // back.
            ThemeMode? originalTheme = svm.Theme;

            bool save = await sw.ShowDialog<bool>(View);
            if (save)
            {
                ArchitectStarterApplication.Current.SaveSettings(svm);
                await ArchitectStarterApplication.Current.SetBetaChannel(svm.BetaChannel);
                FavoritesCollectionView.Refresh();
            }
            else
            {
                // Cancelling sets the theme back to its value from before the dialog opened; no
                // other setting is saved.
                ArchitectStarterApplication.Current.SetTheme(originalTheme);
            }
            // Clears the link from the accounts view model to the window once the dialog is
            // closed.
            svm.AccountsControlViewModel.View = null;
        }

        private async Task ShowNotification(string message)
        {
            if (View == null) return;

            var notificationPanel = View.NotificationPanel;
            var notificationLabel = View.NotificationMessage;

            // The class is removed and added again for each message, so style selectors on
            // notificationPanel are matched anew each time.
            notificationPanel.Classes.Clear();
            notificationLabel.Content = message;
            notificationPanel.IsVisible = true;
            notificationPanel.Classes.Add("notificationPanel");
            await Dispatcher.UIThread.InvokeAsync(async () =>
            {
                await Task.Delay(4800);
                notificationPanel.IsVisible = false;
            });
        }

        [RelayCommand(AllowConcurrentExecutions = true)]
        public async Task StartArchitect(Favorite fav)
        {
            // Concurrent executions are allowed, so several favorites can be started while earlier
            // runs are still going.
            await Dispatcher.UIThread.InvokeAsync(async () =>
            {
                if (fav == null || View == null) return;

                // In this mode the window only reports the chosen favorite's Uuid and closes,
                // without launching anything.
                if (View.ReturnFavoriteId)
                {
                    View.FavoriteId = fav.Uuid;
                    View.Close();
                }
                else
                {
                    // Local time, as AddFavorite and the JNLP import set it, for the descending
                    // LastUsed sort.
                    fav.LastUsed = DateTime.Now;
                    // The window is minimized while Architect runs and then returns to the state
                    // it had before, whether the run succeeded or failed.
                    WindowState origState = View.WindowState;
                    View.WindowState = WindowState.Minimized;
                    FavoritesCollectionView.Refresh();
                    // LastUsed is saved before the run, so the sort order changes even if the run
                    // fails.
                    ArchitectStarterApplication.Current.SaveFavorites(this);

                    ArchitectRunnerResult result = await ArchitectRunner.Run(fav.ToInfo(), null);
                    if (!result.Success)
                    {
                        Logger.LogError(result.Error, result.Exception);
                        await ArchitectStarterApplication.HandleError("Error running Architect", result.Error);
                    }

                    // A login saved for the next login gave the favorite its account.
                    View.UpdateFavoriteButton(fav);
                    View.WindowState = origState;
                }

            });
        }
    }
}
