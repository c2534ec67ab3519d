namespace Solrezo.Tools.ArchitectStarter.Updater;

internal static class ApplicationUpdater
{
    internal static async Task Run(bool manual)
    {
        await Task.CompletedTask;
    }
}
