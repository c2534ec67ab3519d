using System.Runtime.InteropServices;

namespace Solrezo.Tools.ArchitectStarter.OS;

/// <summary>
/// The constants of this platform (Linux).
/// </summary>
public class OSConstants : SharedOSConstants<OSConstants>
{
    public override string ArchiveExtension => ".zip";

    /// <summary>
    /// The folder of this platform's appcasts, e.g. linux-x64.
    /// </summary>
    public override string AppCastDirectory => "linux-" + RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();

    /// <summary>
    /// Passwords go to the Secret Service through secret-tool, so they can be stored only where it
    /// is installed.
    /// </summary>
    public override bool CanStorePasswords { get; } = (Environment.GetEnvironmentVariable("PATH") ?? "")
        .Split(':', StringSplitOptions.RemoveEmptyEntries)
        .Any(dir => File.Exists(Path.Combine(dir, "secret-tool")));
}
