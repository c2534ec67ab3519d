using Avalonia;
using Avalonia.Controls;

namespace Solrezo.Tools.ArchitectStarter.Views;

/// <summary>
/// The padded frame around the content of each window.
/// </summary>
public class WindowContainer : Border
{
    public WindowContainer()
    {
        Padding = new Thickness(10);
    }
}
