/*
 * Starts the Architect of a favorite: finds the favorite's Java runtime binary for this OS and
 * downloads that runtime and the Architect jar into the cache folder, unpacking the runtime only
 * when its archive changed. It then picks credentials, builds the Java command line and starts the
 * runtime's java without waiting for it. Credentials come from the favorite's account when it logs
 * in automatically, from the link's user name alone when the version allows that, and otherwise
 * from a login window whose choice can be saved back to the favorite. Failures come back as
 * ArchitectRunnerResult errors; a cancelled dialog gives a result without an error.
 */
using System.Diagnostics;
using Solrezo.Tools.ArchitectStarter.Logging;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.OS;
using Solrezo.Tools.ArchitectStarter.ViewModels;
using Solrezo.Tools.ArchitectStarter.Views;
using MetaDataOS = Solrezo.Tools.ArchitectStarter.MetaData.Models.OperatingSystem;

namespace Solrezo.Tools.ArchitectStarter.Utils;

/// <summary>
/// Starts the Architect of a favorite: downloads its version and Java runtime, gets the
/// credentials and launches the runtime's java.
/// </summary>
internal static class ArchitectRunner
{
    /// <summary>
    /// Holds runtimes and versions; also the working directory of the started Architect.
    /// </summary>
    private static string CacheDir => Path.Combine(OSConstants.Current.DataDir, "cache");

    internal static async Task<ArchitectRunnerResult> Run(FavoriteInfo favorite, ArchitectStartOptions? options)
    {
        JavaRuntimeBinary? binary = GetRuntimeBinary(favorite.JavaRuntime);
        if (binary == null)
            return new ArchitectRunnerResult($"The Java runtime '{favorite.JavaRuntime.Name}' has no binary for this platform");

        // Cached by runtime and version name, so favorites sharing a runtime or version share one
        // copy.
        string runtimeDir = Path.Combine(CacheDir, "runtimes", favorite.JavaRuntime.Name);
        string architectFile = Path.Combine(CacheDir, "versions", favorite.ArchitectVersion.Name + ".jar");
        DownloadResult download = await Download(favorite.ArchitectVersion, binary, runtimeDir, architectFile);
        if (!download.Success)
            return new ArchitectRunnerResult(download.Error, download.Exception);

        string? username = null;
        string? password = null;
        AccountInfo? account = favorite.Account;
        if (favorite.AutoLogin && account != null)
        {
            username = account.Username;
            // Stored mode reads the password through OSTools, and a missing one is an error; any
            // other mode asks for it at each start.
            if (account.PasswordMode == PasswordMode.Store)
            {
                password = OSTools.Current.GetPassword(account.Uuid);
                if (password == null)
                    return new ArchitectRunnerResult($"No password is stored for the account '{username}'");
            }
            else
            {
                PasswordWindowViewModel passwordViewModel = new(username!);
                if (!await ArchitectStarterApplication.ShowDialog<bool>(new PasswordWindow { DataContext = passwordViewModel }))
                    return new ArchitectRunnerResult();
                password = passwordViewModel.Password;
            }
        }
        else if (options?.UserName != null && favorite.ArchitectVersion.SupportsUsernameOnly)
        {
            // No password here, so BuildArguments then passes -u alone.
            username = options.UserName;
        }
        else
        {
            LoginWindowViewModel login = new() { Username = options?.UserName };
            if (!await ArchitectStarterApplication.ShowDialog<bool>(new LoginWindow { DataContext = login }))
                return new ArchitectRunnerResult();
            username = login.Username;
            password = login.Password;
            // Saving also turns on automatic login for the started favorite.
            if (login.SaveForNextLogin)
                SaveLogin(favorite, username!, password!, login.PasswordMode);
        }

        List<string> arguments = BuildArguments(favorite, options, architectFile, username, password);
        string java = Path.Combine(runtimeDir, "bin", "java");
        try
        {
            // Not waited for: the Architect outlives the starter.
            Process.Start(new ProcessStartInfo(java, arguments) { UseShellExecute = false, WorkingDirectory = CacheDir });
            Logger.LogInformation($"Started {favorite.ArchitectVersion.Name} for favorite '{favorite.Name}'");
            return new ArchitectRunnerResult();
        }
        catch (Exception e)
        {
            // Start failures, such as a missing java file, return as an error instead of throwing.
            return new ArchitectRunnerResult($"Could not start '{java}': {e.Message}", e);
        }
    }

    /// <summary>
    /// The binary of <paramref name="runtime"/> for this OS and architecture, if it has one.
    /// </summary>
    internal static JavaRuntimeBinary? GetRuntimeBinary(JavaRuntime runtime)
    {
        MetaDataOS os = System.OperatingSystem.IsWindows() ? MetaDataOS.Windows
            : System.OperatingSystem.IsMacOS() ? MetaDataOS.Mac : MetaDataOS.Linux;
        // Only the OS's bitness chooses the architecture: 64-bit means x64, else x86.
        Architecture architecture = Environment.Is64BitOperatingSystem ? Architecture.x64 : Architecture.x86;
        return runtime.Binaries.FirstOrDefault(b => b.OS == os && b.Architecture == architecture);
    }

    /// <summary>
    /// Downloads the runtime (unpacked when it changed) and the Architect, with the progress
    /// window; a file that has not changed on the server is not downloaded again.
    /// </summary>
    private static async Task<DownloadResult> Download(ArchitectVersion version, JavaRuntimeBinary binary, string runtimeDir, string architectFile)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(runtimeDir)!);
        Directory.CreateDirectory(Path.GetDirectoryName(architectFile)!);
        // The archive sits next to the runtime folder, as runtimes/name.zip on this platform.
        string runtimeArchive = runtimeDir + OSConstants.Current.ArchiveExtension;
        // Taken before the download so a rewrite of the archive can be detected; for a missing
        // file .NET returns a fixed early time, so a fresh download always differs.
        DateTime archiveTime = File.GetLastWriteTimeUtc(runtimeArchive);

        ProgressWindowViewModel progress = new($"Downloading {version.Name}");
        ProgressWindow progressWindow = new(500) { DataContext = progress };
        try
        {
            DownloadResult result = await HttpUtils.DownloadFileWithProgressAsync(binary.Url, runtimeArchive, progress);
            if (!result.Success)
                return result;
            // Unpacks when the folder is gone or the archive changed; Extract deletes the old
            // folder first.
            if (!Directory.Exists(runtimeDir) || File.GetLastWriteTimeUtc(runtimeArchive) != archiveTime)
                ArchiveUtils.Extract(runtimeArchive, runtimeDir);
            // The jar follows the runtime in the same progress window.
            return await HttpUtils.DownloadFileWithProgressAsync(version.DownloadUrl, architectFile, progress);
        }
        catch (Exception e) when (e is IOException or InvalidDataException or UnauthorizedAccessException)
        {
            // I/O, damaged-archive and permission errors become a failed result; other exceptions
            // pass on after the window closes.
            return new DownloadResult($"Error while installing {version.Name}: {e.Message}", e);
        }
        finally
        {
            progressWindow.Close();
        }
    }

    /// <summary>
    /// Keeps the login of the login window: the matching account, or a new one, which the started
    /// favorite then logs in with, as a JNLP import's favorite does.
    /// </summary>
    private static void SaveLogin(FavoriteInfo favorite, string username, string password, PasswordMode mode)
    {
        ArchitectStarterApplication app = ArchitectStarterApplication.Current!;
        Account account = AccountHelper.Find(username, password, mode) ?? AccountHelper.CreateAccount(username, password, mode);
        // The FavoriteInfo is a snapshot, so the live favorite is found by Uuid and changed; if it
        // is gone, only the accounts are saved.
        if (app.Favorites.FirstOrDefault(f => f.Uuid == favorite.Uuid) is Favorite started)
        {
            started.Account = account;
            started.AutoLogin = true;
        }
        // Writes the whole state, the favorites with the accounts.
        app.SaveLogins(app.Accounts);
    }

    /// <summary>
    /// The command line of the Architect; each part only where the version supports it.
    /// </summary>
    internal static List<string> BuildArguments(FavoriteInfo favorite, ArchitectStartOptions? options, string architectFile, string? username, string? password)
    {
        ArchitectVersion version = favorite.ArchitectVersion;
        // The limit is in GB, and zero or less falls back to the default: 4.5 gives -Xmx4608m (4.5
        // × 1024).
        double memoryLimit = favorite.MemoryLimit > 0 ? favorite.MemoryLimit : ArchitectStarterApplication.Current!.DefaultMemoryLimit;
        // JVM options precede -jar; everything after the jar path goes to the Architect.
        List<string> arguments = [$"-Xmx{(int)(memoryLimit * 1024)}m", "-jar", architectFile];

        // An empty favorite generator falls back to the version's.
        string? generator = string.IsNullOrEmpty(favorite.Generator) ? version.Generator : favorite.Generator;
        if (version.SupportsGenerator && !string.IsNullOrEmpty(generator))
            arguments.AddRange(["-gen", generator]);
        if (version.SupportsAppWebservice && favorite.ApplicationServer != null)
            arguments.AddRange(["-appWebService", favorite.ApplicationServer.Url]);
        // The user name is passed with a password, or alone when the version accepts that; a user
        // name without a password on other versions sends neither.
        if (username != null && (password != null || version.SupportsUsernameOnly))
        {
            arguments.AddRange(["-u", username]);
            if (password != null)
                arguments.AddRange(["-p", password]);
        }
        if (favorite.DebugMode)
            arguments.Add("-d");

        if (options != null && version.SupportsModelNumberAndCompareWith)
        {
            if (options.ModelNumber != null)
            {
                // -revision is only sent together with -model; -compareWith is independent.
                arguments.AddRange(["-model", options.ModelNumber.ToString()!]);
                if (options.ModelRevision != null)
                    arguments.AddRange(["-revision", options.ModelRevision.ToString()!]);
            }
            if (options.CompareRevision != null)
                arguments.AddRange(["-compareWith", options.CompareRevision.ToString()!]);
        }
        if (options != null && version.SupportsRORW)
        {
            // Read-only wins when both flags are set.
            if (options.ReadOnly)
                arguments.Add("-readonly");
            else if (options.ReadWrite)
                arguments.Add("-readwrite");
        }
        return arguments;
    }
}
