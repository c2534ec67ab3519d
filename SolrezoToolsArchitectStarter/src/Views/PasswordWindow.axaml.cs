/*
 * Password prompt window that moves keyboard focus to the password box on activation and calls
 * Validate when Enter is pressed.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using System.Security;

namespace Solrezo.Tools.ArchitectStarter.Views;

public partial class PasswordWindow : SavableValidatedEscapedClosableWindow
{
    public PasswordWindow()
    {
        InitializeComponent();

        // Activated fires each time the window regains focus, so focus returns to the password box
        // every time.
        Activated += (sender, args) =>
        {
            Password.Focus();
        };
    }

    private void PasswordKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
            Validate();
    }
}
