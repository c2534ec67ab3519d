/*
 * Login window code-behind: Enter in the password box calls the inherited Validate, and Cancel
 * closes the window with a false result.
 */
using Avalonia.Input;
using Avalonia.Interactivity;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.OS;

namespace Solrezo.Tools.ArchitectStarter.Views;

public partial class LoginWindow : SavableValidatedEscapedClosableWindow
{
    public LoginWindow()
    {
        InitializeComponent();
    }

    private void PasswordKeyDown(object? sender, KeyEventArgs e)
    {
        // Other keys are left alone so typing still works.
        if (e.Key != Key.Enter) return;

        Validate();
    }

    private void CancelClicked(object? sender, RoutedEventArgs args)
    {
        Close(false);
    }
}
