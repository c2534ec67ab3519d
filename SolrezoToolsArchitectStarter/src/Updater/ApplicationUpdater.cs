/*
 * Downloads this platform's appcast for the chosen channel into the updates folder and picks the
 * highest enclosure version. When that version beats the running build and the user agrees, it
 * downloads that installer with a progress window, makes it executable, starts it and shuts the
 * application down. The updates folder holds both files and is created by Run before Install
 * writes there. The check time is saved only after the appcast has arrived.
 */
using System.Diagnostics;
using System.Xml.Linq;
using Avalonia.Controls.ApplicationLifetimes;
using Solrezo.Tools.ArchitectStarter.Logging;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.OS;
using Solrezo.Tools.ArchitectStarter.Utils;
using Solrezo.Tools.ArchitectStarter.ViewModels;
using Solrezo.Tools.ArchitectStarter.Views;

namespace Solrezo.Tools.ArchitectStarter.Updater;

/// <summary>
/// Checks the appcast of this platform and channel for a newer version and installs it.
/// </summary>
internal static class ApplicationUpdater
{
    private static readonly XNamespace Sparkle = "http://www.andymatuschak.org/xml-namespaces/sparkle";

    private static string UpdatesDir => Path.Combine(OSConstants.Current.DataDir, "updates");

    /// <summary>
    /// For example, AppCastDirectory linux-x64 gives ServerUrl/linux-x64/appcast.xml, or
    /// ServerUrl/linux-x64/beta/appcast.xml for beta.
    /// </summary>
    internal static string AppCastUrl(bool beta) =>
        $"{BuildMetadata.ServerUrl}/{OSConstants.Current.AppCastDirectory}/{(beta ? "beta/" : "")}appcast.xml";

    /// <summary>
    /// A manual check also says when there is nothing newer, and shows a failure.
    /// </summary>
    internal static async Task Run(bool manual)
    {
        ArchitectStarterApplication app = ArchitectStarterApplication.Current!;
        Directory.CreateDirectory(UpdatesDir);
        string appCastFile = Path.Combine(UpdatesDir, "appcast.xml");
        DownloadResult result = await HttpUtils.DownloadFileAsync(AppCastUrl(app.RunTimeState.BetaChannel), appCastFile, true);
        // A failed download does not save the check time, so the daily automatic check tries again
        // at the next start.
        if (!result.Success)
        {
            Logger.LogWarning($"Update check failed: {result.Error}");
            if (manual)
                await ArchitectStarterApplication.HandleError("Update check failed", result.Error!);
            return;
        }
        app.SaveLastUpdateCheck(DateTime.Now);

        (Version version, string url)? newest = FindNewest(XDocument.Load(appCastFile));
        // Also taken for an appcast without enclosures; an equal version counts as up to date.
        if (newest == null || newest.Value.version <= Version.Parse(BuildMetadata.Version))
        {
            if (manual)
                await ShowMessage(MessageType.Information, MessageBoxButtons.Ok, $"{BuildMetadata.Title} {BuildMetadata.Version} is up to date.");
            return;
        }

        MessageBoxResult answer = await ShowMessage(MessageType.Information, MessageBoxButtons.YesNo,
            $"Version {newest.Value.version} of {BuildMetadata.Title} is available. Do you want to install it now?");
        if (answer == MessageBoxResult.Yes)
            await Install(newest.Value.url);
    }

    /// <summary>
    /// The newest version in the appcast and the address of its installer.
    /// </summary>
    internal static (Version version, string url)? FindNewest(XDocument appCast)
    {
        // Version compares numerically, so 1.10 ranks above 1.2. The cast to a nullable tuple
        // makes an empty appcast give null rather than a default tuple. An enclosure missing its
        // version attribute makes Version.Parse throw.
        return appCast.Descendants("enclosure")
            .Select(e => (version: Version.Parse((string)e.Attribute(Sparkle + "version")!), url: (string)e.Attribute("url")!))
            .OrderByDescending(u => u.version)
            .Cast<(Version, string)?>()
            .FirstOrDefault();
    }

    private static async Task Install(string url)
    {
        // Named after the last segment of the URL's path, so a query string is not part of the
        // file name.
        string installer = Path.Combine(UpdatesDir, Path.GetFileName(new Uri(url).LocalPath));
        ProgressWindowViewModel progress = new("Downloading the update");
        ProgressWindow progressWindow = new(500) { DataContext = progress };
        DownloadResult result;
        // The finally closes the progress window even when the download throws.
        try
        {
            result = await HttpUtils.DownloadFileWithProgressAsync(url, installer, progress);
        }
        finally
        {
            progressWindow.Close();
        }
        if (!result.Success)
        {
            await ArchitectStarterApplication.HandleError("Update failed", result.Error!);
            return;
        }

        // The downloaded file gets the owner's execute bit before it is started.
        File.SetUnixFileMode(installer, File.GetUnixFileMode(installer) | UnixFileMode.UserExecute);
        // Not waited for; the application shuts down right after.
        Process.Start(new ProcessStartInfo(installer) { UseShellExecute = false });
        Logger.LogInformation($"Started the installer {installer}");
        (ArchitectStarterApplication.Current!.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
    }

    private static Task<MessageBoxResult> ShowMessage(MessageType type, MessageBoxButtons buttons, string message)
    {
        return ArchitectStarterApplication.ShowDialog<MessageBoxResult>(new MessageWindow
        {
            DataContext = new MessageWindowViewModel(type, buttons, "Update", message)
        });
    }
}
