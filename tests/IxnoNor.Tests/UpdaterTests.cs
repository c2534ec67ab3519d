/*
 * Tests for the update check, About and command-line options: they start the updater or the
 * application's entry points, answer the message window that appears and then check what it
 * showed, the saved state and files the installer writes. The update offers come from the appcasts
 * served at TestSupport.Server. FindNewest is also tested on its own with parsed appcast
 * documents.
 */
using System.Xml.Linq;
using Avalonia.Headless.XUnit;
using Microsoft.Extensions.Logging;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.OS;
using Solrezo.Tools.ArchitectStarter.Updater;
using Solrezo.Tools.ArchitectStarter.ViewModels;
using Solrezo.Tools.ArchitectStarter.Views;
using static IxnoNor.Tests.TestSupport;

namespace IxnoNor.Tests;

/// <summary>
/// Jobs 10 and 11: the update check against the stand-in server's appcasts, About and the
/// command line.
/// </summary>
public class UpdaterTests
{
    /// <summary>
    /// Returns the newest visible message window's view model and fails after about 20 s if none
    /// opens.
    /// </summary>
    private static async Task<MessageWindowViewModel> Message()
    {
        return (MessageWindowViewModel)(await WaitForWindow<MessageWindow>()).DataContext!;
    }

    [AvaloniaFact]
    public async Task Update_check_offers_the_newer_version_and_runs_its_installer()
    {
        Reset();
        // The installer that the offer downloads writes this file. It is deleted first so the
        // later wait cannot pass on a file left by an earlier run.
        string ran = Path.Combine(OSConstants.Current.DataDir, "updates", "installer-ran");
        if (File.Exists(ran))
            File.Delete(ran);

        Task checking = ApplicationUpdater.Run(true);
        MessageWindow offer = await WaitForWindow<MessageWindow>();
        Assert.Contains("Version 1.4.0", ((MessageWindowViewModel)offer.DataContext!).Message);
        // Accepting the offer starts the download and the installer. The file may appear after Run
        // finishes, so the test waits for it below.
        offer.OnYes(null!, null!);
        await checking;

        await WaitFor(() => File.Exists(ran));
        // Run must save the time of the check to disk, and that time must be within the last
        // minute.
        Assert.True(DateTime.Now - ArchitectStarterApplication.LoadState().LastUpdateCheck < TimeSpan.FromMinutes(1));
    }

    [AvaloniaFact]
    public async Task Beta_channel_offers_the_beta_appcast_and_a_failed_manual_check_is_shown()
    {
        Reset().BetaChannel = true;
        Task checking = ApplicationUpdater.Run(true);
        MessageWindow offer = await WaitForWindow<MessageWindow>();
        Assert.Contains("Version 1.5.0", ((MessageWindowViewModel)offer.DataContext!).Message);
        // Declining the offer lets Run finish without an install.
        offer.OnNo(null!, null!);
        await checking;

        string server = Server;
        // Points Server at a local port where the check fails, so the manual check has to show an
        // error window instead of failing silently.
        Environment.SetEnvironmentVariable("IXNONOR_SERVER_URL", "http://127.0.0.1:9");
        try
        {
            checking = ApplicationUpdater.Run(true);
            MessageWindow error = await WaitForWindow<MessageWindow>();
            Assert.Equal((MessageType.Error, "Update check failed"), (((MessageWindowViewModel)error.DataContext!).Type, ((MessageWindowViewModel)error.DataContext!).Title));
            error.OnOk(null!, null!);
            await checking;
        }
        finally
        {
            // Restored in finally, so later tests use the real server even if an assert fails.
            Environment.SetEnvironmentVariable("IXNONOR_SERVER_URL", server);
        }
    }

    [Fact]
    public void Newest_version_of_the_appcast_is_chosen()
    {
        XDocument appCast = XDocument.Parse("""
            <rss xmlns:sparkle="http://www.andymatuschak.org/xml-namespaces/sparkle"><channel>
              <item><enclosure url="https://u/1.10" sparkle:version="1.10.0" /></item>
              <item><enclosure url="https://u/1.9" sparkle:version="1.9.5" /></item>
            </channel></rss>
            """);
        // The versions are compared as numbers, so 1.10.0 beats 1.9.5, which a text comparison
        // would place first.
        Assert.Equal((new Version(1, 10, 0), "https://u/1.10"), ApplicationUpdater.FindNewest(appCast));
        // An appcast with no items gives null, not an error.
        Assert.Null(ApplicationUpdater.FindNewest(XDocument.Parse("<rss />")));
    }

    [AvaloniaFact]
    public async Task About_shows_the_product_and_error_option_shows_its_text_with_debug_logging()
    {
        Reset();
        Task about = App.ShowAbout();
        MessageWindowViewModel shown = await Message();
        // The About text includes the program's version line.
        Assert.Contains("IxnoNor - Utility to start the Solrezo Architect\nVersion 1.3.2", shown.Message);
        (await WaitForWindow<MessageWindow>()).OnOk(null!, null!);
        await about;

        // "-e" shows the text that follows it as an error message, and "-d" switches logging to
        // Debug.
        Task start = App.Start(["-d", "-e", "some text"]);
        MessageWindow error = await WaitForWindow<MessageWindow>();
        Assert.Equal((MessageType.Error, "some text"), (((MessageWindowViewModel)error.DataContext!).Type, ((MessageWindowViewModel)error.DataContext!).Message));
        Assert.Equal(LogLevel.Debug, App.LoggingLevel);
        error.OnOk(null!, null!);
        await start;
    }
}
