using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using Avalonia.Threading;
using CommandLine;
using Microsoft.Extensions.Logging;
using Solrezo.Tools.ArchitectStarter.Logging;
using Solrezo.Tools.ArchitectStarter.MetaData;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.OS;
using Solrezo.Tools.ArchitectStarter.Updater;
using Solrezo.Tools.ArchitectStarter.Utils;
using Solrezo.Tools.ArchitectStarter.ViewModels;

namespace Solrezo.Tools.ArchitectStarter.Views;

/// <summary>
/// The application: reads the command line, keeps the state (favorites, accounts, settings) and
/// the version catalogue, and opens the windows.
/// </summary>
public partial class ArchitectStarterApplication : Application
{
    private static readonly string StateFile = Path.Combine(OSConstants.Current.DataDir, "state.json");
    private static readonly string MetaDataFile = Path.Combine(OSConstants.Current.DataDir, "architectstartermetadata.xml");

    /// <summary>
    /// A favorite keeps its version, runtime and server by name and its account by Uuid; what
    /// follows from them (CanStart, Group) is not stored.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters =
        {
            new JsonStringEnumConverter(),
            new NameConverter<ArchitectVersion>(MetaDataHelper.GetArchitectVersionAsString, MetaDataHelper.GetArchitectVersionByName),
            new NameConverter<JavaRuntime>(MetaDataHelper.GetJavaRuntimeAsString, MetaDataHelper.GetJavaRuntimeByName),
            new NameConverter<ApplicationServer>(MetaDataHelper.GetApplicationServerAsString, MetaDataHelper.GetApplicationServerByAlias)
        },
        TypeInfoResolver = new DefaultJsonTypeInfoResolver
        {
            Modifiers =
            {
                typeInfo =>
                {
                    if (typeInfo.Type != typeof(Favorite)) return;
                    foreach (var property in typeInfo.Properties.Where(p => p.Name is nameof(Favorite.CanStart) or nameof(Favorite.Group)).ToList())
                        typeInfo.Properties.Remove(property);
                    typeInfo.Properties.Single(p => p.Name == nameof(Favorite.Account)).CustomConverter =
                        new NameConverter<Account>(a => a?.Uuid.ToString(), uuid => uuid == null ? null : new Account { Uuid = Guid.Parse(uuid) });
                }
            }
        }
    };

    public static new ArchitectStarterApplication? Current => Application.Current as ArchitectStarterApplication;

    public static string ApplicationVersion => BuildMetadata.Version;

    public static int CopyrightYear => DateTime.Now.Year;

    /// <summary>
    /// The usable memory in GB.
    /// </summary>
    public static double MaximumMemory { get; } = OSTools.Current.GetMaximumUsableMemory() / 1024.0;

    public static ArchitectStarterMetaData? MetaData { get; private set; }

    /// <summary>
    /// Refilled, never replaced, on each catalogue change, since FavoriteViewModel keeps the lists
    /// it met first.
    /// </summary>
    public static List<ArchitectVersion> SortedArchitectVersions { get; } = [];

    public static List<ApplicationServer> SortedApplicationServers { get; } = [];

    public RuntimeState RunTimeState { get; internal set; } = new();

    public List<Account> Accounts => RunTimeState.Accounts;

    public List<Favorite> Favorites => RunTimeState.Favorites;

    /// <summary>
    /// -d logs at debug level for this run, whatever the settings say.
    /// </summary>
    private bool debugLogging;

    public LogLevel? LoggingLevel => debugLogging ? LogLevel.Debug : RunTimeState.LoggingLevel;

    public double DefaultMemoryLimit => RunTimeState.MemoryLimit;

    public DateTime LastUpdateCheck => RunTimeState.LastUpdateCheck;

    /// <summary>
    /// The channel the last update check used.
    /// </summary>
    private bool betaChannel;

    private MainWindowViewModel? mainWindowViewModel;

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // The program ends when Start is done, whichever windows it opened.
            desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Dispatcher.UIThread.Post(async () =>
            {
                // Exit code 1 signals a failed start, as in ArchitectStarterProgram.Main.
                int exitCode = 0;
                try
                {
                    await Start(desktop.Args ?? []);
                }
                catch (Exception e)
                {
                    Logger.LogError("Unhandled exception while running the Architect Starter", e);
                    exitCode = 1;
                }
                desktop.Shutdown(exitCode);
            });
        }

        base.OnFrameworkInitializationCompleted();
    }

    internal async Task Start(string[] args)
    {
        Parser parser = new(settings =>
        {
            settings.IgnoreUnknownArguments = true;
            settings.HelpWriter = null;
        });
        ProgramStartOptions programOptions = parser.ParseArguments<ProgramStartOptions>(args).Value ?? new();
        GuiStartOptions guiOptions = parser.ParseArguments<GuiStartOptions>(args).Value ?? new();
        debugLogging = programOptions.Debug;

        // The cached catalogue comes first, so the favorites find their versions by name.
        ApplyMetaData(ArchitectStarterMetaDataHelper.Load(MetaDataFile));
        RunTimeState = LoadState();
        betaChannel = RunTimeState.BetaChannel;
        SetTheme(RunTimeState.Theme);
        Logger.LogInformation($"Starting {BuildMetadata.Title} {BuildMetadata.Version}");
        await FileLogger.RotateLogs();

        if (guiOptions.Error != null)
        {
            await HandleError("Error", guiOptions.Error);
            return;
        }

        await EnsureMetaDataUpToDate();
        if (RunTimeState.AutoUpdate && DateTime.Now - RunTimeState.LastUpdateCheck > TimeSpan.FromDays(1))
            await ApplicationUpdater.Run(false);

        if (programOptions.Command != null)
        {
            await RunLink(programOptions.Command);
            if (!guiOptions.StartMainWindow) return;
        }

        await ShowMainWindow(null);
    }

    /// <summary>
    /// Starts the link's favorite, or lets the user pick one among the favorites that match the
    /// link, and starts it with the link's options.
    /// </summary>
    internal async Task RunLink(string link)
    {
        ArchitectStartOptions? options = null;
        string? error;
        bool valid;
        try
        {
            valid = StartOptionsParser.TryParse(link, out options, out error);
        }
        catch (Exception e) when (e is UriFormatException or OverflowException)
        {
            (valid, error) = (false, e.Message);
        }
        if (!valid)
        {
            await HandleError("Invalid link", error!);
            return;
        }

        Favorite? favorite = Favorites.FirstOrDefault(f => f.Uuid == options!.Favorite);
        if (favorite == null)
        {
            MainWindow view = await ShowMainWindow(options);
            favorite = Favorites.FirstOrDefault(f => f.Uuid == view.FavoriteId);
        }
        if (favorite == null) return;

        ArchitectRunnerResult result;
        try
        {
            result = await ArchitectRunner.Run(favorite.ToInfo(), options);
        }
        catch (ArgumentException e)
        {
            result = new ArchitectRunnerResult(e.Message, e);
        }
        if (!result.Success)
        {
            Logger.LogError(result.Error!, result.Exception!);
            await HandleError("Error running Architect", result.Error!);
        }
    }

    /// <summary>
    /// Shows the main window until it is closed; with <paramref name="filter"/>, only the
    /// favorites that match the link, to pick one.
    /// </summary>
    private async Task<MainWindow> ShowMainWindow(ArchitectStartOptions? filter)
    {
        mainWindowViewModel = RunTimeState.ToViewModel();
        if (filter != null)
        {
            mainWindowViewModel.ApplicationServerFilter = filter.ApplicationServer;
            mainWindowViewModel.VersionFilter = filter.Version;
            mainWindowViewModel.UserNameFilter = filter.UserName;
            mainWindowViewModel.ApplyFilters();
        }

        MainWindow view = new() { DataContext = mainWindowViewModel, ReturnFavoriteId = filter != null };
        mainWindowViewModel.View = view;
        // The application's native menu binds its About item to the main window's view model.
        DataContext = mainWindowViewModel;
        TaskCompletionSource closed = new();
        view.Closed += (_, _) => closed.TrySetResult();
        view.Show();
        await closed.Task;
        return view;
    }

    /// <summary>
    /// Shows <paramref name="dialog"/> over the open window; with none open (a link started
    /// without the main window), over an invisible one.
    /// </summary>
    internal static async Task<T> ShowDialog<T>(Window dialog)
    {
        Window? owner = (Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Windows
            .LastOrDefault(w => w.IsVisible && w != dialog && w is not ProgressWindow);
        if (owner != null)
            return await dialog.ShowDialog<T>(owner);

        Window invisibleOwner = new() { Width = 1, Height = 1, SystemDecorations = SystemDecorations.None, ShowInTaskbar = false, Opacity = 0 };
        invisibleOwner.Show();
        try
        {
            return await dialog.ShowDialog<T>(invisibleOwner);
        }
        finally
        {
            invisibleOwner.Close();
        }
    }

    #region State

    internal static RuntimeState LoadState()
    {
        if (!File.Exists(StateFile))
            return new RuntimeState { MemoryLimit = MaximumMemory, LoggingLevel = LogLevel.Information };

        RuntimeState state = JsonSerializer.Deserialize<RuntimeState>(File.ReadAllText(StateFile), JsonOptions)!;
        // The favorites' accounts were read as their Uuids only.
        foreach (Favorite favorite in state.Favorites)
            favorite.Account = state.Accounts.FirstOrDefault(a => a.Uuid == favorite.Account?.Uuid);
        return state;
    }

    private void SaveState()
    {
        Directory.CreateDirectory(OSConstants.Current.DataDir);
        File.WriteAllText(StateFile, JsonSerializer.Serialize(RunTimeState, JsonOptions));
    }

    public void SaveFavorites(MainWindowViewModel mwvm)
    {
        RunTimeState.UpdateModelFromViewModel(mwvm);
        SaveState();
    }

    public void SaveSettings(SettingsWindowViewModel swvm)
    {
        RunTimeState.UpdateModelFromViewModel(swvm);
        SaveState();
    }

    public void SaveLogins(List<Account> accounts)
    {
        RunTimeState.Accounts = accounts;
        SaveState();
    }

    /// <summary>
    /// Records the time of an update check.
    /// </summary>
    internal void SaveLastUpdateCheck(DateTime time)
    {
        RunTimeState.LastUpdateCheck = time;
        SaveState();
    }

    /// <summary>
    /// Reads and writes an object by its name in the catalogue (or an account by its Uuid).
    /// </summary>
    private class NameConverter<T>(Func<T?, string?> toName, Func<string?, T?> fromName) : JsonConverter<T> where T : class
    {
        public override bool HandleNull => true;

        public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) => fromName(reader.GetString());

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) => writer.WriteStringValue(toName(value));
    }

    #endregion

    #region Catalogue

    /// <summary>
    /// Downloads the catalogue when the server answers (the cached copy stays when it has not
    /// changed), then applies it.
    /// </summary>
    public async Task EnsureMetaDataUpToDate()
    {
        if (await HttpUtils.CheckInternetConnectivity(BuildMetadata.MetaDataUrl))
        {
            Directory.CreateDirectory(OSConstants.Current.DataDir);
            DownloadResult result = await HttpUtils.DownloadFileAsync(BuildMetadata.MetaDataUrl, MetaDataFile);
            if (!result.Success)
                Logger.LogWarning($"Could not download the version catalogue: {result.Error}");
        }
        ApplyMetaData(ArchitectStarterMetaDataHelper.Load(MetaDataFile));
    }

    internal void ApplyMetaData(ArchitectStarterMetaData metaData)
    {
        MetaData = metaData;
        SortedArchitectVersions.Clear();
        SortedArchitectVersions.Add(ArchitectVersion.CurrentStable);
        SortedArchitectVersions.AddRange(metaData.ArchitectVersions.OrderByDescending(v => v.SolrezoVersion, new SolrezoVersionComparer()));
        SortedApplicationServers.Clear();
        SortedApplicationServers.Add(ApplicationServer.UseDefaultFromArchitectVersion);
        SortedApplicationServers.AddRange(metaData.ApplicationServers);

        foreach (Favorite favorite in Favorites.Union(mainWindowViewModel?.Favorites ?? []))
        {
            favorite.ArchitectVersion = favorite.ArchitectVersion.UpdateAfterMetaDataChange()!;
            favorite.JavaRuntime = favorite.JavaRuntime.UpdateAfterMetaDataChange()!;
            favorite.ApplicationServer = MetaDataHelper.UpdateAfterMetaDataChange(favorite.ApplicationServer)!;
        }
        mainWindowViewModel?.FavoritesCollectionView.Refresh();
    }

    #endregion

    #region Dialogs

    public void SetTheme(ThemeMode? theme)
    {
        RequestedThemeVariant = theme == ThemeMode.Dark ? ThemeVariant.Dark : ThemeVariant.Light;
    }

    /// <summary>
    /// Checks for an update again when the channel changed.
    /// </summary>
    public async Task SetBetaChannel(bool beta)
    {
        if (beta == betaChannel) return;
        betaChannel = beta;
        await ApplicationUpdater.Run(false);
    }

    public async Task ShowAbout()
    {
        await ShowDialog<MessageBoxResult>(new MessageWindow
        {
            DataContext = new MessageWindowViewModel(MessageType.Information, "About " + BuildMetadata.Title,
                $"{BuildMetadata.Title} - {BuildMetadata.Description}\nVersion {BuildMetadata.Version}\n{BuildMetadata.Copyright}")
        });
    }

    public static async Task HandleError(string title, string message)
    {
        await ShowDialog<MessageBoxResult>(new MessageWindow
        {
            DataContext = new MessageWindowViewModel(MessageType.Error, title, message)
        });
    }

    #endregion
}
