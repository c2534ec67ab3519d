/*
 * Static front for logging: the static constructor builds one logger from a factory whose only
 * provider is LoggerProvider, which hands out a FileLogger, so each Log call here lands in
 * FileLogger. Single-message helpers pass text through a fixed template rather than as the
 * template itself.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Text;

namespace Solrezo.Tools.ArchitectStarter.Logging;

internal static class Logger
{
    private static readonly ILogger logger;

    static Logger()
    {
        var loggerFactory = LoggerFactory.Create((builder) =>
        {
            // Removes any default providers so that only LoggerProvider is registered.
            builder.ClearProviders();
            builder.Services.AddSingleton<ILoggerProvider,LoggerProvider>();
        });
        logger = loggerFactory.CreateLogger<ArchitectStarterProgram>();
    }

    internal static string FormatException(string message, Exception e, bool fullStack = false)
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendLine(message);

        Exception ex = e;

        // Walks the inner exception chain, appending each one without a separator; for example
        // message "Failed" with exception "A" wrapping "B" gives "Failed", a line break, then
        // "AB".
        while (ex != null)
        {
            if (fullStack) sb.Append(ex.ToString());
            else sb.Append(ex.Message);

            ex = ex.InnerException;
        }

        return sb.ToString();
    }

    /// <summary>
    /// The message is passed as an argument, so braces in its text are not read as placeholders.
    /// </summary>
    private const string messageFormat = "{message}";

    internal static void LogDebug(string message) => logger.LogDebug(messageFormat, message);
    internal static void LogTrace(string message) => logger.LogTrace(messageFormat, message);
    internal static void LogInformation(string message) => logger.LogInformation(messageFormat, message);
    /// <summary>
    /// Here the message is the template itself, and its placeholders are filled from the arguments.
    /// </summary>
    internal static void LogInformation(string message, params object[] arguments) => logger.LogInformation(message, arguments);
    internal static void LogWarning(string message) => logger.LogWarning(messageFormat, message);
    internal static void LogError(string message) => logger.LogError(messageFormat, message);
    internal static void LogError(string message, Exception e) => logger.LogError(e, messageFormat, message);
    internal static void LogCritical(string message) => logger.LogCritical(messageFormat, message);
}
