using Avalonia.Controls;
using Avalonia.Input;

namespace Solrezo.Tools.ArchitectStarter.Views;

/// <summary>
/// A window that closes when Escape is pressed, as a cancel.
/// </summary>
public class EscapeClosableWindow : Window
{
    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Key == Key.Escape && !e.Handled)
        {
            e.Handled = true;
            Close();
        }
    }
}
