/*
 * Sets up the headless test host: it builds the application class without a display, moves HOME
 * and XDG_CONFIG_HOME into a fresh temp folder before any test runs, and keeps a list of the
 * windows that are open. Reset installs a new state and the test catalogue on the running
 * application, and ShowMainWindow opens the main window for that state. WaitForWindow and WaitFor
 * poll while running the UI dispatcher's queued jobs, so a test can await work that needs the UI
 * thread. Parallel runs are turned off because every test shares the one application, the window
 * list and the data folder.
 */
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Microsoft.Extensions.Logging;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.ViewModels;
using Solrezo.Tools.ArchitectStarter.Views;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(IxnoNor.Tests.TestSupport))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxnoNor.Tests;

/// <summary>
/// Runs the tests in the program's own application class, headless, with a home folder of their
/// own; the stand-in server's address comes from IXNONOR_SERVER_URL.
/// </summary>
public static class TestSupport
{
    /// <summary>
    /// Filled by the class handlers in Initialize. Only WaitForWindow reads it, and it is not
    /// locked, which relies on tests running one at a time.
    /// </summary>
    private static readonly List<Window> openWindows = [];

    /// <summary>
    /// The AvaloniaTestApplication attribute above makes the test framework call this to start the
    /// real application class on the headless platform.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<ArchitectStarterApplication>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    /// <summary>
    /// A module initializer runs before any other code in this assembly, so the variables below are
    /// set before the application first reads them.
    /// </summary>
    [ModuleInitializer]
    internal static void Initialize()
    {
        string home = Directory.CreateTempSubdirectory("ixnonor-tests").FullName;
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
        // Class handlers catch every window, including ones the application opens itself, which
        // the tests cannot reach directly.
        Window.WindowOpenedEvent.AddClassHandler(typeof(Window), (sender, _) => openWindows.Add((Window)sender!));
        Window.WindowClosedEvent.AddClassHandler(typeof(Window), (sender, _) => openWindows.Remove((Window)sender!));
    }

    internal static ArchitectStarterApplication App => ArchitectStarterApplication.Current!;

    /// <summary>
    /// A fresh state (memory 4 GB) and the test catalogue.
    /// </summary>
    internal static RuntimeState Reset()
    {
        // A new state for every test. Memory 4 gives -Xmx4096m, and AutoUpdate off keeps an update
        // check from starting by itself.
        App.RunTimeState = new RuntimeState { MemoryLimit = 4, LoggingLevel = LogLevel.Information, AutoUpdate = false };
        // Swaps in the catalogue built below. The tests then read it back through
        // ArchitectStarterApplication.MetaData.
        App.ApplyMetaData(Catalogue());
        return App.RunTimeState;
    }

    /// <summary>
    /// Versions 2.9 to 3.8 (3.8 the default) needing "Java 17", one Windows-only runtime, two
    /// servers (production the default).
    /// </summary>
    internal static ArchitectStarterMetaData Catalogue(params string[] leaveOut)
    {
        JavaRuntime java = new()
        {
            Name = "Java 17",
            Binaries =
            {
                new() { OS = Solrezo.Tools.ArchitectStarter.MetaData.Models.OperatingSystem.Windows, Architecture = Architecture.x64, Url = "windows" },
                new() { OS = Solrezo.Tools.ArchitectStarter.MetaData.Models.OperatingSystem.Linux, Architecture = Architecture.x64, Url = Server + "/jre17-linux.zip" },
                new() { OS = Solrezo.Tools.ArchitectStarter.MetaData.Models.OperatingSystem.Linux, Architecture = Architecture.x86, Url = "linux-x86" }
            }
        };
        // No architecture is set on this binary, and it offers nothing for Linux.
        JavaRuntime windowsOnly = new() { Name = "Windows only", Binaries = { new() { OS = Solrezo.Tools.ArchitectStarter.MetaData.Models.OperatingSystem.Windows, Url = "windows" } } };
        ArchitectStarterMetaData catalogue = new()
        {
            JavaRuntimes = { java, windowsOnly },
            ApplicationServers =
            {
                new() { Alias = "production", Url = "https://prod/appws", SuggestDefault = true },
                new() { Alias = "acceptance", Url = "https://acc/appws" }
            }
        };
        foreach (string version in new[] { "2.9", "3.0", "3.4", "3.6", "3.8" }.Except(leaveOut))
        {
            catalogue.ArchitectVersions.Add(new()
            {
                Name = version, Version = version + ".1", DownloadUrl = Server + "/architect.jar", RequiredJre = java,
                Generator = "gen" + version, SuggestDefault = version == "3.8"
            });
        }
        return catalogue;
    }

    /// <summary>
    /// Read again on each use, so a test that changes the variable points every later download and
    /// check at the new address.
    /// </summary>
    internal static string Server => Environment.GetEnvironmentVariable("IXNONOR_SERVER_URL") ?? "http://127.0.0.1:8765";

    /// <summary>
    /// Single throws if the catalogue has no version of that name, for example one left out through
    /// leaveOut.
    /// </summary>
    internal static ArchitectVersion Version(string name) => ArchitectStarterApplication.MetaData!.ArchitectVersions.Single(v => v.Name == name);

    internal static (MainWindowViewModel, MainWindow) ShowMainWindow()
    {
        MainWindowViewModel vm = App.RunTimeState.ToViewModel();
        MainWindow window = new() { DataContext = vm };
        // The view model is given its window so its commands can open dialogs over it.
        vm.View = window;
        window.Show();
        return (vm, window);
    }

    internal static void Click(Window window, string content)
    {
        // Picks the first button whose Content equals the text and raises Click on it directly,
        // with no pointer input.
        Button button = window.GetLogicalDescendants().OfType<Button>().First(b => Equals(b.Content, content));
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
    }

    /// <summary>
    /// Waits (up to 20 s) for a window of type <typeparamref name="T"/> to open.
    /// </summary>
    internal static async Task<T> WaitForWindow<T>() where T : Window
    {
        // 400 tries × 50 ms is about 20 s. LastOrDefault takes the newest visible window, so older
        // ones still open do not match.
        for (int i = 0; i < 400; i++)
        {
            if (openWindows.OfType<T>().LastOrDefault(w => w.IsVisible) is T window)
                return window;
            await Task.Delay(50);
            // Tests run on the UI thread, so queued dispatcher work, such as opening a window,
            // happens only when it is run here.
            Dispatcher.UIThread.RunJobs();
        }
        throw new TimeoutException($"No {typeof(T).Name} opened");
    }

    internal static async Task WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 400 && !condition(); i++)
        {
            await Task.Delay(50);
            Dispatcher.UIThread.RunJobs();
        }
        // Checked once more after the loop, so a timeout fails as an assertion instead of
        // returning quietly.
        Assert.True(condition());
    }
}
