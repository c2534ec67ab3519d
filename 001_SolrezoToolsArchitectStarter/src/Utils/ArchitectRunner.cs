using Solrezo.Tools.ArchitectStarter.Models;

namespace Solrezo.Tools.ArchitectStarter.Utils;

internal static class ArchitectRunner
{
    internal static async Task<ArchitectRunnerResult> Run(FavoriteInfo favorite, ArchitectStartOptions? options)
    {
        await Task.CompletedTask;
        return new ArchitectRunnerResult("Not yet");
    }
}
