/*
 * Builds the favorite dialog window from its markup layout and inherits all other behavior from
 * its base window class.
 */
using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;

namespace Solrezo.Tools.ArchitectStarter.Views {
    /// <summary>
    /// Defines the favorite dialog window.
    /// </summary>
    public partial class FavoriteDialog : SavableValidatedEscapedClosableWindow {
        public FavoriteDialog() {
            // Loads the paired markup, without which the window would show no controls.
            InitializeComponent();
        }
    }
}
