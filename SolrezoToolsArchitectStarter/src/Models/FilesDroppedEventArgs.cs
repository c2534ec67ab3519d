/*
 * Event arguments carrying the names of dropped files, stored exactly as given.
 */
namespace Solrezo.Tools.ArchitectStarter.Models;

public class FilesDroppedEventArgs : EventArgs
{
    public IEnumerable<string> FileNames { get; }

    public FilesDroppedEventArgs(IEnumerable<string> fileNames)
    {
        FileNames = fileNames;
    }
}
