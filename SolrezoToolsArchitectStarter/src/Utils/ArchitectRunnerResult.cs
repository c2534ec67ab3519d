namespace Solrezo.Tools.ArchitectStarter.Utils;

/// <summary>
/// Outcome of starting the Architect: success without an error, else the error and its exception
/// if any.
/// </summary>
internal class ArchitectRunnerResult
{
    internal bool Success => Error == null;
    internal string? Error { get; }
    internal Exception? Exception { get; }

    internal ArchitectRunnerResult(string? error = null, Exception? exception = null)
    {
        Error = error;
        Exception = exception;
    }
}
