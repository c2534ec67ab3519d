namespace Solrezo.Tools.ArchitectStarter.Utils;

/// <summary>
/// Outcome of a download: success without an error, else the error and its exception if any.
/// </summary>
internal class DownloadResult
{
    internal bool Success => Error == null;
    internal string? Error { get; }
    internal Exception? Exception { get; }

    internal DownloadResult(string? error = null, Exception? exception = null)
    {
        Error = error;
        Exception = exception;
    }
}
