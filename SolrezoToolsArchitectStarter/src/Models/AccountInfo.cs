namespace Solrezo.Tools.ArchitectStarter.Models;

/// <summary>
/// Read-only snapshot of an account, as FavoriteInfo holds it.
/// </summary>
class AccountInfo
{
    internal Guid Uuid { get; }
    internal string? Username { get; }
    internal PasswordMode PasswordMode { get; }

    internal AccountInfo(Guid uuid, string? username, PasswordMode passwordMode)
    {
        Uuid = uuid;
        Username = username;
        PasswordMode = passwordMode;
    }
}
