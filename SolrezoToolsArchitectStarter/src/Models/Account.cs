using CommunityToolkit.Mvvm.ComponentModel;

namespace Solrezo.Tools.ArchitectStarter.Models;

/// <summary>
/// A login for the Architect; its password, if stored, is kept by the OS under the Uuid.
/// </summary>
public partial class Account : ObservableObject
{
    public Guid Uuid { get; set; }

    /// <summary>
    /// Observable, so the account lists show a new description after an edit.
    /// </summary>
    [ObservableProperty]
    private string? description;

    public string? Username { get; set; }
    public PasswordMode PasswordMode { get; set; }
}
