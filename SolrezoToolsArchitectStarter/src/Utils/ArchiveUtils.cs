using System.IO.Compression;

namespace Solrezo.Tools.ArchitectStarter.Utils;

/// <summary>
/// Zip archives: the daily log archives and the downloaded Java runtimes.
/// </summary>
internal static class ArchiveUtils
{
    internal static async Task Compress(string archivePath, IEnumerable<FileInfo> files)
    {
        using ZipArchive archive = ZipFile.Open(archivePath, ZipArchiveMode.Create);
        foreach (FileInfo file in files)
        {
            ZipArchiveEntry entry = archive.CreateEntry(file.Name);
            await using FileStream source = new(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            await using Stream target = entry.Open();
            await source.CopyToAsync(target);
        }
    }

    /// <summary>
    /// Replaces <paramref name="destination"/> with the content of the archive; the files' Unix
    /// permissions come from the archive.
    /// </summary>
    internal static void Extract(string archivePath, string destination)
    {
        if (Directory.Exists(destination))
            Directory.Delete(destination, true);
        ZipFile.ExtractToDirectory(archivePath, destination);
    }

    /// <summary>
    /// A file is locked when it can't be opened for exclusive access.
    /// </summary>
    internal static bool IsFileLocked(FileInfo file)
    {
        try
        {
            using FileStream stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            return false;
        }
        catch (IOException)
        {
            return true;
        }
    }
}
