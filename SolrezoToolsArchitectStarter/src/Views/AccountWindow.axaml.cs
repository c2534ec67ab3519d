using Avalonia.Controls;
using Avalonia.Input;
using Solrezo.Tools.ArchitectStarter.Models;

namespace Solrezo.Tools.ArchitectStarter.Views;

public partial class AccountWindow : SavableValidatedEscapedClosableWindow
{
    public AccountWindow()
    {
        InitializeComponent();
    }
    
    /// <summary>
    /// Clears the placeholder "(unchanged)" on focus so the user types a new password instead of
    /// appending to it. Any other text is left as is.
    /// </summary>
    protected void PasswordGotFocus(object sender, GotFocusEventArgs e)
    {
        var ctrl = e.Source as TextBox;
        if (ctrl is not null)
        {
            if (ctrl.Text is "(unchanged)")
            {
                ctrl.Text = null;
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Enter in the confirmation box runs validation without clicking Save.
    /// </summary>
    private void PasswordKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        Validate();
    }
}
