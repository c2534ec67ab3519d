/*
 * Declares a window whose constructor builds its visual content from the paired Avalonia markup
 * file.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.Logging;
using Solrezo.Tools.ArchitectStarter.ViewModels;
using Solrezo.Tools.ArchitectStarter.Views.Controls;

namespace Solrezo.Tools.ArchitectStarter.Views;

public partial class SettingsWindow : SavableValidatedEscapedClosableWindow
{
    public SettingsWindow()
    {
        // Loads the markup; without it the window has no content.
        InitializeComponent();
    }
}
