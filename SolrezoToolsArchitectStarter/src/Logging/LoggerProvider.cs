/*
 * Returns a new FileLogger for every category asked for, ignoring the category name.
 */
using Microsoft.Extensions.Logging;

namespace Solrezo.Tools.ArchitectStarter.Logging;

internal class LoggerProvider : ILoggerProvider
{
    public ILogger CreateLogger(string categoryName)
    {
        return new FileLogger();
    }

    public void Dispose()
    { }
}
