using Solrezo.Tools.ArchitectStarter.Updater;

namespace Solrezo.Tools.ArchitectStarter.OS;

/// <summary>
/// Constants shared by every platform; <typeparamref name="T"/> is the platform's own class, so
/// SharedOSConstants&lt;OSConstants&gt;.Current and OSConstants.Current are one object.
/// </summary>
public abstract class SharedOSConstants<T> where T : SharedOSConstants<T>, new()
{
    public static T Current { get; } = new();

    /// <summary>
    /// The program's folder in the user's application data, where its state and caches live.
    /// </summary>
    public string DataDir { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), BuildMetadata.Product);

    public string LogsDir => Path.Combine(DataDir, "logs");

    public abstract string ArchiveExtension { get; }

    public abstract string AppCastDirectory { get; }

    public abstract bool CanStorePasswords { get; }
}
