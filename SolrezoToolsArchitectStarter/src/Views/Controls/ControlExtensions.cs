using Avalonia.Controls;

namespace Solrezo.Tools.ArchitectStarter.Views.Controls;

internal static class ControlExtensions
{
    /// <summary>
    /// The control of that name in the window's name scope; throws when there is none.
    /// </summary>
    internal static T GetControl<T>(this Control control, string name) where T : Control
    {
        return control.FindControl<T>(name) ?? throw new KeyNotFoundException($"No {typeof(T).Name} named '{name}'");
    }
}
