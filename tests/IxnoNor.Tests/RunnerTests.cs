/*
 * Tests for starting the program's Java application: they build favorites and accounts in a
 * freshly reset state, start them from the main window, the runner, links or imported JNLP files,
 * and then check the argument lines recorded under the cached runtime. Windows opened along the
 * way are found and answered through TestSupport, and the download server's address comes from
 * TestSupport.Server. Most tests call Reset first and clear the recorded arguments before a start,
 * so a test never reads a file left by an earlier one. The tests run one at a time because they
 * share the application object, its state and the data folder.
 */
using Avalonia;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.OS;
using Solrezo.Tools.ArchitectStarter.Utils;
using Solrezo.Tools.ArchitectStarter.ViewModels;
using Solrezo.Tools.ArchitectStarter.Views;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using static IxnoNor.Tests.TestSupport;

namespace IxnoNor.Tests;

/// <summary>
/// Jobs 5, 7 and 8: starting the Architect (the stand-in java of the stand-in server records its
/// arguments), links and the JNLP import.
/// </summary>
public class RunnerTests
{
    /// <summary>
    /// The runtime's java writes its arguments here, one per line. The path lies inside the
    /// downloaded "Java 17" runtime, so it exists only after a start has installed that runtime.
    /// </summary>
    private static string ArgsFile => Path.Combine(OSConstants.Current.DataDir, "cache", "runtimes", "Java 17", "bin", "args.txt");

    /// <summary>
    /// Called before a start so that RecordedArguments waits for this start's file and not for one
    /// left by an earlier test.
    /// </summary>
    private static void DeleteRecordedArguments()
    {
        if (File.Exists(ArgsFile))
            File.Delete(ArgsFile);
    }

    /// <summary>
    /// Waits until the file ends with a newline, so a file that is still being written is not read
    /// half done. WaitFor fails the test after about 20 s.
    /// </summary>
    private static async Task<string[]> RecordedArguments()
    {
        await WaitFor(() => File.Exists(ArgsFile) && File.ReadAllText(ArgsFile).EndsWith('\n'));
        return File.ReadAllLines(ArgsFile);
    }

    /// <summary>
    /// Builds an account whose password is kept in the OS store, plus a favorite on the second
    /// catalogue server with debug mode on, which adds "-d". Both go into the given state, so a
    /// later save keeps them.
    /// </summary>
    private static Favorite StoredAccountFavorite(RuntimeState state, string version)
    {
        Account account = new() { Uuid = Guid.NewGuid(), Username = "ivy", PasswordMode = PasswordMode.Store };
        OSTools.Current.SavePassword(account.Uuid, "ivy", "ivy-secret");
        state.Accounts.Add(account);
        Favorite favorite = new()
        {
            Uuid = Guid.NewGuid(), Name = "Run", ArchitectVersion = Version(version), AutoLogin = true, Account = account,
            ApplicationServer = ArchitectStarterApplication.MetaData!.ApplicationServers[1], DebugMode = true
        };
        state.Favorites.Add(favorite);
        return favorite;
    }

    [AvaloniaFact]
    public async Task Favorite_started_from_the_main_window_runs_the_downloaded_runtime_and_keeps_its_last_use()
    {
        // Reset sets memory to 4, which gives the -Xmx4096m below (4 × 1024).
        RuntimeState state = Reset();
        Favorite favorite = StoredAccountFavorite(state, "3.8");
        DeleteRecordedArguments();
        (MainWindowViewModel vm, _) = ShowMainWindow();

        await vm.StartArchitectCommand.ExecuteAsync(favorite);

        string jar = Path.Combine(OSConstants.Current.DataDir, "cache", "versions", "3.8.jar");
        // The order is memory, jar, generator, server, user, password, debug. The generator and
        // server come from the 3.8 catalogue entry and the favorite's acceptance server.
        Assert.Equal(["-Xmx4096m", "-jar", jar, "-gen", "gen3.8", "-appWebService", "https://acc/appws", "-u", "ivy", "-p", "ivy-secret", "-d"], await RecordedArguments());
        Assert.True(File.Exists(jar));
        Assert.NotNull(favorite.LastUsed);
        // The state reloaded from disk must hold the same LastUsed, so the start saves the state
        // as well as changing it in memory.
        Assert.Equal(favorite.LastUsed, ArchitectStarterApplication.LoadState().Favorites.Single().LastUsed);
    }

    [AvaloniaFact]
    public async Task Ask_every_time_account_passes_the_typed_password()
    {
        RuntimeState state = Reset();
        Favorite favorite = StoredAccountFavorite(state, "3.6");
        favorite.Account.PasswordMode = PasswordMode.AskEveryTime;
        DeleteRecordedArguments();

        // Run is not awaited yet, because it waits on the password window that the test fills in
        // below.
        Task<ArchitectRunnerResult> running = ArchitectRunner.Run(favorite.ToInfo(), null);
        PasswordWindow window = await WaitForWindow<PasswordWindow>();
        ((PasswordWindowViewModel)window.DataContext!).Password = "typed";
        Click(window, "Ok");

        Assert.Null((await running).Error);
        // Skip(7) passes over -Xmx, -jar, the jar path, -gen, its value, -appWebService and its
        // value, which leaves the four user and password arguments.
        Assert.Equal(["-u", "ivy", "-p", "typed"], (await RecordedArguments()).Skip(7).Take(4));
    }

    [AvaloniaFact]
    public async Task Login_saved_for_the_next_login_is_used_by_the_favorite_after_a_restart()
    {
        RuntimeState state = Reset();
        // This favorite has no account, so the start has to ask for a login.
        state.Favorites.Add(new Favorite { Uuid = Guid.NewGuid(), Name = "Login", ArchitectVersion = Version("3.6") });
        DeleteRecordedArguments();

        Task<ArchitectRunnerResult> running = ArchitectRunner.Run(state.Favorites[0].ToInfo(), null);
        LoginWindow window = await WaitForWindow<LoginWindow>();
        LoginWindowViewModel login = (LoginWindowViewModel)window.DataContext!;
        (login.Username, login.Password, login.SaveForNextLogin) = ("kai", "kai-pw", true);
        Click(window, "Login");
        Assert.Null((await running).Error);
        string[] first = await RecordedArguments();
        Assert.Equal(["-u", "kai", "-p", "kai-pw"], first.TakeLast(4));
        DeleteRecordedArguments();

        // Loading the state from disk stands for a restart. The favorite must now carry the
        // account "kai" saved through SaveForNextLogin.
        App.RunTimeState = ArchitectStarterApplication.LoadState();
        Assert.Equal("kai", App.Favorites.Single().Account.Username);
        // Nothing answers a window here, so the run can only finish if the saved account and
        // password are used without asking again. The arguments must match the first run exactly.
        Assert.Null((await ArchitectRunner.Run(App.Favorites.Single().ToInfo(), null)).Error);
        Assert.Equal(first, await RecordedArguments());
    }

    [AvaloniaFact]
    public void Arguments_follow_the_version_flags_and_the_memory_setting()
    {
        RuntimeState state = Reset();
        ArchitectStartOptions link = new("production") { ModelNumber = 12, ModelRevision = 3, CompareRevision = 2, ReadOnly = true, UserName = "jo" };
        // Builds the line for one favorite together with the shared link options. A memory of 0
        // means the favorite sets no memory of its own, and the generator defaults to null.
        string Args(string version, double memory = 0, string? generator = null, string? password = "pw")
        {
            Favorite favorite = new() { Name = "F", ArchitectVersion = Version(version), MemoryLimit = memory, Generator = generator, ApplicationServer = ArchitectStarterApplication.MetaData!.ApplicationServers[0] };
            return string.Join(" ", ArchitectRunner.BuildArguments(favorite.ToInfo(), link, "a.jar", "jo", password));
        }

        // The asserts show which flags each version gets. 2.9 gets neither -gen nor
        // -appWebService, 3.0 gets -gen only, and 3.4 and later get both. Only 3.8 adds the link's
        // model options.
        Assert.Equal("-Xmx4096m -jar a.jar -u jo -p pw", Args("2.9"));
        // A favorite memory of 2.5 gives -Xmx2560m (2.5 × 1024), and the favorite's generator
        // "own" replaces the version's.
        Assert.Equal("-Xmx2560m -jar a.jar -gen own -u jo -p pw", Args("3.0", 2.5, "own"));
        // With no password, 3.4 gets no -u either.
        Assert.Equal("-Xmx4096m -jar a.jar -gen gen3.4 -appWebService https://prod/appws", Args("3.4", password: null));
        // 3.8 passes the link's user name even without a password, then model 12, revision 3,
        // compare revision 2 and -readonly in that order.
        Assert.Equal("-Xmx4096m -jar a.jar -gen gen3.8 -appWebService https://prod/appws -u jo -model 12 -revision 3 -compareWith 2 -readonly", Args("3.8", password: null));
        state.MemoryLimit = 1;
        // The favorite's memory is 0, so the state-wide limit of 1 is used: 1 × 1024 = 1024.
        Assert.StartsWith("-Xmx1024m ", Args("3.6"));
    }

    [AvaloniaFact]
    public async Task Failures_come_back_in_the_result()
    {
        RuntimeState state = Reset();
        JavaRuntime windowsOnly = ArchitectStarterApplication.MetaData!.JavaRuntimes[1];
        // The runtime has only a Windows binary, so this expects null. The next line expects the
        // Linux x64 entry, so the test assumes a Linux x64 host.
        Assert.Null(ArchitectRunner.GetRuntimeBinary(windowsOnly));
        Assert.EndsWith("/jre17-linux.zip", ArchitectRunner.GetRuntimeBinary(Version("3.8").RequiredJre)!.Url);

        Favorite favorite = StoredAccountFavorite(state, "3.8");
        favorite.JavaRuntime = windowsOnly;
        Assert.Contains("no binary for this platform", (await ArchitectRunner.Run(favorite.ToInfo(), null)).Error);

        favorite.JavaRuntime = JavaRuntime.UseDefaultFromArchitectVersion;
        // The server answers 404 for this file, and the result's Error has to include the status
        // name.
        Version("3.8").DownloadUrl = Server + "/missing.jar";
        Assert.Contains("NotFound", (await ArchitectRunner.Run(favorite.ToInfo(), null)).Error);

        // A download that breaks off part way fails, and is not taken as done by the next start.
        TcpListener listener = new(IPAddress.Loopback, 0);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                using TcpClient client = await listener.AcceptTcpClientAsync();
                using NetworkStream stream = client.GetStream();
                using StreamReader request = new(stream);
                // Reads the request up to the blank line that ends the HTTP headers.
                while (!string.IsNullOrEmpty(await request.ReadLineAsync())) { }
                // Announces 1000 bytes but sends only seven and then closes the connection when
                // the using blocks end, so the download breaks off.
                await stream.WriteAsync("HTTP/1.1 200 OK\r\nContent-Length: 1000\r\nLast-Modified: Mon, 01 Jan 2024 00:00:00 GMT\r\n\r\npartial"u8.ToArray());
            }
        });
        // Deleting the cached jar forces this start to download it again.
        File.Delete(Path.Combine(OSConstants.Current.DataDir, "cache", "versions", "3.8.jar"));
        Version("3.8").DownloadUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/architect.jar";
        Assert.StartsWith("Error while installing", (await ArchitectRunner.Run(favorite.ToInfo(), null)).Error);
        // The second start must fail the same way, which shows that the broken file was not kept
        // as an installed jar.
        Assert.StartsWith("Error while installing", (await ArchitectRunner.Run(favorite.ToInfo(), null)).Error);
        // Stopping the listener ends the accept loop above.
        listener.Stop();

        Version("3.8").DownloadUrl = Server + "/architect.jar";
        Assert.Null((await ArchitectRunner.Run(favorite.ToInfo(), null)).Error);
        // Once the runtime is installed, removing its java program makes the launch itself fail.
        File.Delete(Path.Combine(Path.GetDirectoryName(ArgsFile)!, "java"));
        Assert.StartsWith("Could not start", (await ArchitectRunner.Run(favorite.ToInfo(), null)).Error);
        // Removes the whole "Java 17" runtime folder (two levels above the args file), so the next
        // start installs it again.
        Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(ArgsFile))!, true);
    }

    [AvaloniaFact]
    public async Task Link_with_a_favorite_starts_it_with_the_link_options()
    {
        RuntimeState state = Reset();
        Favorite favorite = StoredAccountFavorite(state, "3.8");
        DeleteRecordedArguments();

        // The link names the favorite by Uuid and adds its own model, revision and compare
        // options. readwrite=1 becomes -readwrite.
        await App.RunLink($"solrezo-architect://acceptance/12/3?favorite={favorite.Uuid}&comparewith=2&readwrite=1");

        // Skip(12) passes over the 12 arguments the favorite itself produces, ending with "-d", so
        // only the link's options are left.
        Assert.Equal(["-model", "12", "-revision", "3", "-compareWith", "2", "-readwrite"], (await RecordedArguments()).Skip(12));
    }

    [AvaloniaFact]
    public async Task Link_without_a_favorite_lists_the_matching_ones_and_starts_the_picked_one()
    {
        RuntimeState state = Reset();
        Favorite favorite = StoredAccountFavorite(state, "3.8");
        // "Other" has no account, so the link's username=ivy filter must leave it out of the list.
        state.Favorites.Add(new Favorite { Uuid = Guid.NewGuid(), Name = "Other", ArchitectVersion = Version("3.8") });
        DeleteRecordedArguments();

        // With no favorite in the link, RunLink shows the main window with the favorites that
        // match and finishes only once one has been started.
        Task running = App.RunLink("solrezo-architect://acceptance/12?username=ivy");
        MainWindow window = await WaitForWindow<MainWindow>();
        Assert.Equal(["Run"], window.FavoritesGrid.ItemsSource.Cast<Favorite>().Select(f => f.Name));
        await ((MainWindowViewModel)window.DataContext!).StartArchitectCommand.ExecuteAsync(favorite);
        await running;

        // This link gives only a model number, so no revision or compare options follow.
        Assert.Equal(["-u", "ivy", "-p", "ivy-secret", "-d", "-model", "12"], (await RecordedArguments()).Skip(7));
    }

    [AvaloniaFact]
    public async Task Malformed_link_shows_the_invalid_link_window()
    {
        Reset();
        // The second link has a model number too large for an int, so it fails even though the
        // scheme is correct.
        foreach (string link in new[] { "notalink", "solrezo-architect://prod/99999999999" })
        {
            Task running = App.RunLink(link);
            MessageWindow error = await WaitForWindow<MessageWindow>();
            Assert.Equal("Invalid link", ((MessageWindowViewModel)error.DataContext!).Title);
            // Confirming the message lets RunLink finish, and it has to finish before the next
            // link is tried.
            error.OnOk(null!, null!);
            await running;
        }
    }

    [Fact]
    public void Link_parser_reads_scheme_model_revision_and_each_query_key()
    {
        // Only the application's own scheme is accepted, and the error names the scheme that was
        // rejected.
        Assert.False(StartOptionsParser.TryParse("https://host/1", out _, out string? error));
        Assert.Contains("'https' is an invalid scheme", error);

        Guid favorite = Guid.NewGuid();
        // The host becomes the server alias, and a "models" segment before the numbers is
        // accepted. The unknown key "other" is ignored instead of failing the parse.
        Assert.True(StartOptionsParser.TryParse($"solrezo-architect://prod/models/12/3?comparewith=7&readonly=1&username=kim&version=3.8.1&favorite={favorite}&other=1", out ArchitectStartOptions? options, out _));
        Assert.Equal(("prod", 12, 3, 7, true, false, "kim", "3.8.1", favorite),
            (options!.ApplicationServer, options.ModelNumber, options.ModelRevision, options.CompareRevision, options.ReadOnly, options.ReadWrite, options.UserName, options.Version, options.Favorite));

        // Values that cannot be parsed, here a non-numeric comparewith and a non-Guid favorite,
        // leave their options null while the model number is still read.
        StartOptionsParser.TryParse("solrezo-architect://prod/12?comparewith=x&favorite=nope", out options, out _);
        Assert.Equal((12, null, null, null), (options!.ModelNumber, options.ModelRevision, options.CompareRevision, options.Favorite));
    }

    /// <summary>
    /// Writes a JNLP file in a new temp folder. The name gives the generator "g-{name}", 3072m
    /// becomes memory 3.0, and the codebase path selects version 3.6. With no password, the -p pair
    /// is left out.
    /// </summary>
    private static string Jnlp(string name, string user, string? password, bool compact = false)
    {
        string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, name + ".jnlp");
        string text = $"""
            <jnlp codebase="https://host/architect/3.6/app">
              <resources>
                <j2se max-heap-size="3072m" />
              </resources>
              <application-desc>
                <argument>-gen</argument>
                <argument>g-{name}</argument>
                <argument>-appWebService</argument>
                <argument>https://acc/appws</argument>
                <argument>-u</argument>
                <argument>{user}</argument>
                {(password == null ? "" : $"<argument>-p</argument>\n    <argument>{password}</argument>")}
                <argument>-d</argument>
              </application-desc>
            </jnlp>
            """;
        // Compact: no whitespace between the elements.
        File.WriteAllText(file, compact ? Regex.Replace(text, @">\s+<", "><") : text);
        return file;
    }

    [AvaloniaFact]
    public async Task Dropped_jnlp_files_become_saved_favorites_with_their_accounts()
    {
        Reset();
        (MainWindowViewModel vm, MainWindow window) = ShowMainWindow();
        DataObject files = new();
        // The files are dropped as storage items, the same way a drop from a file manager arrives.
        files.Set(DataFormats.Files, new[]
        {
            await window.StorageProvider.TryGetFileFromPathAsync(new Uri(Jnlp("one", "lee", "lee-pw"))),
            await window.StorageProvider.TryGetFileFromPathAsync(new Uri(Jnlp("two", "mia", null, compact: true)))
        });

        // Drops hit what is drawn, so the window is drawn first; the empty list shows the buttons.
        AvaloniaHeadlessPlatform.ForceRenderTimerTick();
        // The point (100, 20) lies inside the add button. It is moved into window coordinates
        // because DragDrop takes window positions.
        Point onButton = window.AddFavoriteButton.TranslatePoint(new Point(100, 20), window)!.Value;
        // The enter and the drop happen at the same point. The import runs asynchronously, so the
        // test waits for the favorites below.
        window.DragDrop(onButton, RawDragEventType.DragEnter, files, DragDropEffects.Copy);
        window.DragDrop(onButton, RawDragEventType.Drop, files, DragDropEffects.Copy);

        await WaitFor(() => vm.Favorites.Count == 2);
        Favorite one = vm.Favorites[0];
        // The server is picked by matching the JNLP's service URL to the catalogue, which gives
        // "acceptance". "-d" turns on debug mode, and a password in the file gives a stored
        // password.
        Assert.Equal(("one", "3.6", "g-one", 3.0, true, "acceptance", "lee", true), (one.Name, one.ArchitectVersion.Name, one.Generator, one.MemoryLimit, one.DebugMode, one.ApplicationServer.Alias, one.Account.Username, one.CanStart));
        Assert.Equal("lee-pw", OSTools.Current.GetPassword(one.Account.Uuid));
        Favorite two = vm.Favorites[1];
        // The file has no password, so the new account asks every time.
        Assert.Equal(("g-two", "acceptance", "mia", PasswordMode.AskEveryTime, true), (two.Generator, two.ApplicationServer.Alias, two.Account?.Username, two.Account?.PasswordMode, two.DebugMode));
        Assert.NotEqual(vm.Favorites[0].Uuid, vm.Favorites[1].Uuid);
        RuntimeState loaded = ArchitectStarterApplication.LoadState();
        Assert.Equal(2, loaded.Favorites.Count);
        // Both favorites and both accounts must have been saved, in the order they were dropped.
        Assert.Equal(["lee", "mia"], loaded.Accounts.Select(a => a.Username));
    }

    [AvaloniaFact]
    public void Jnlp_import_finds_accounts_by_password_then_ask_every_time_else_creates_one()
    {
        RuntimeState state = Reset();
        Account stored = AccountHelper.CreateAccount("nia", "right", PasswordMode.Store);
        Account asking = AccountHelper.CreateAccount("oto", null, PasswordMode.AskEveryTime);

        // An existing account with the same user and the same stored password is reused.
        Assert.Same(stored, JNLPImporter.Import([Jnlp("a", "nia", "right")]).Single().Account);
        // An account that asks every time is reused whatever password the file holds.
        Assert.Same(asking, JNLPImporter.Import([Jnlp("b", "oto", "whatever")]).Single().Account);
        // Same user but a different stored password, so a new account is created that stores the
        // file's password.
        Account created = JNLPImporter.Import([Jnlp("c", "nia", "other")]).Single().Account;
        Assert.Equal((PasswordMode.Store, "other"), (created.PasswordMode, OSTools.Current.GetPassword(created.Uuid)));
        // Two accounts were created above and one by the import, so the import reuses accounts
        // instead of adding copies.
        Assert.Equal(3, state.Accounts.Count);
    }
}
