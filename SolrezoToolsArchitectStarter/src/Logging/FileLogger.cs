using System;
using Microsoft.Extensions.Logging;
using Solrezo.Tools.ArchitectStarter.OS;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solrezo.Tools.ArchitectStarter.Utils;
using System.Diagnostics;
using Solrezo.Tools.ArchitectStarter.Views;
using System.Globalization;

namespace Solrezo.Tools.ArchitectStarter.Logging;

internal class FileLogger : ILogger<ArchitectStarterApplication>
{
    private readonly string LogName;

    public FileLogger()
    {
        Directory.CreateDirectory(OSConstants.Current.LogsDir);
        // Name starts with the 8-digit date, e.g. 20240131_093000_architectstarter.log; RotateLogs
        // relies on that prefix to group files by day.
        LogName = Path.Combine(OSConstants.Current.LogsDir, $"{DateTime.Now:yyyyMMdd_HHmmss}_architectstarter.log");
    }

    /// <summary>
    /// All logs from previous days that are not zipped will be zipped
    /// </summary>
    /// <returns>Task to compress the old log files</returns>
    internal static async Task RotateLogs()
    {
        try
        {
            DirectoryInfo logDirInfo = new(OSConstants.Current.LogsDir);

            DateTime searchDate = DateTime.Now.Date;
            string searchPattern = "*.log";

            // get the logs that should be zipped
            IEnumerable<IGrouping<string, FileInfo>> oldLogGroups = logDirInfo.EnumerateFiles(searchPattern)
                .Where(fi =>
                {
                    // Files whose first 8 characters are not a date are skipped. A name shorter
                    // than 8 characters makes Substring throw, which the outer catch absorbs and
                    // which ends rotation for this run.
                    if (DateTime.TryParseExact(fi.Name.Substring(0, 8), "yyyyMMdd",
                          CultureInfo.InvariantCulture,
                          DateTimeStyles.AssumeLocal, out DateTime dateTime))
                    {
                        // Only days strictly before today are archived, so today's file, which may
                        // still be written, is left alone.
                        return dateTime < searchDate;
                    }
                    return false;
                })
                .GroupBy(fi => fi.Name.Substring(0, 8));

            foreach (IGrouping<string, FileInfo> oldLogGroup in oldLogGroups)
            {
                FileInfo[] oldLogs = oldLogGroup.ToArray();

                // Create a new archive
                string zipPath = Path.Combine(OSConstants.Current.LogsDir, "logs_" + oldLogGroup.Key + OSConstants.Current.ArchiveExtension);

                // An existing archive for that day is never rewritten, so its loose logs stay in
                // place.
                if (File.Exists(zipPath))
                {
                    // we don't need to make a zip, as there already is one.
                }
                else
                {
                    // Add all old log files to the archive
                    await ArchiveUtils.Compress(zipPath, oldLogs);
                    foreach (FileInfo oldLog in oldLogs)
                    {
                        // Locked files are kept on disk even though they were already added to the
                        // archive.
                        if (ArchiveUtils.IsFileLocked(oldLog))
                        {
                            // file is locked, continue with next
                            continue;
                        }

                        // remove the old log files.
                        oldLog.Delete();
                    }
                }
            }
        }
        catch (Exception e)
        {
            try
            {
                // Logging the failure may itself fail; the inner catch stops rotation from ever
                // crashing the program.
                Logger.LogError("Unhandled exception while rotating log files", e);
            }
            catch
            {
                // We cannot do anything much more here? We don't want to crash the program because of the
                // rate files.
            }
        }
    }

    /// <summary>
    /// Static so every FileLogger instance serialises appends across threads.
    /// </summary>
    static private object LogFileLock = new object();

    public IDisposable BeginScope<TState>(TState state)
    {
        return null;
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        // With no application or level set yet, every level is logged.
        if (ArchitectStarterApplication.Current?.LoggingLevel == null) return true;
        return logLevel >= ArchitectStarterApplication.Current?.LoggingLevel!;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        if (!IsEnabled(logLevel)) return;

        var message = formatter(state, exception);

        if (exception != null)
        {
            message = Logger.FormatException(message, exception, true);
        }

        lock (LogFileLock)
        {
            // Opens and closes the file per message, so nothing is left to flush or dispose.
            File.AppendAllLines(LogName, new[] { message });
        }

        Trace.WriteLine(message);
    }
}
