using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Solrezo.Tools.ArchitectStarter.Views;

/// <summary>
/// Blank placeholder for the logo: a plain circle.
/// </summary>
public class SolrezoLogo : Control
{
    public override void Render(DrawingContext context)
    {
        context.DrawEllipse(Brushes.Gray, null, Bounds.Center - Bounds.Position, Bounds.Width / 2, Bounds.Height / 2);
    }
}
