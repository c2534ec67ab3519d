namespace Solrezo.Tools.ArchitectStarter.OS;

/// <summary>
/// The constants of this platform (Linux).
/// </summary>
public class OSConstants : SharedOSConstants<OSConstants>
{
    public override string ArchiveExtension => ".zip";

    /// <summary>
    /// The folder of this platform's appcasts: linux-x64, or linux-x86 on a 32-bit system, as the
    /// Java runtimes are chosen.
    /// </summary>
    public override string AppCastDirectory => Environment.Is64BitOperatingSystem ? "linux-x64" : "linux-x86";

    /// <summary>
    /// Passwords go to the Secret Service through secret-tool, so they can be stored only where it
    /// is installed.
    /// </summary>
    public override bool CanStorePasswords { get; } = (Environment.GetEnvironmentVariable("PATH") ?? "")
        .Split(':', StringSplitOptions.RemoveEmptyEntries)
        .Any(dir => File.Exists(Path.Combine(dir, "secret-tool")));
}
