using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Solrezo.Tools.ArchitectStarter.Models;

namespace Solrezo.Tools.ArchitectStarter.ViewModels
{
    /// <summary>
    /// View model for login window.
    /// </summary>
    public partial class LoginWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Username
        /// </summary>
        [ObservableProperty]
        [Required(AllowEmptyStrings = false)]
        private string? username;

        /// <summary>
        /// Password
        /// </summary>
        [ObservableProperty]
        [Required(AllowEmptyStrings = false)]
        private string? password;

        /// <summary>
        /// Save for next login
        /// </summary>
        [ObservableProperty]
        [Required]
        private bool saveForNextLogin;

        /// <summary>
        /// Password mode to use
        /// </summary>
        [ObservableProperty]
        [Required]
        private PasswordMode passwordMode;
    }
}
