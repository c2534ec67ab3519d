/*
 * Code-behind for an Avalonia user control whose constructor does nothing but load the layout
 * declared in its paired XAML.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Solrezo.Tools.ArchitectStarter.Models;

namespace Solrezo.Tools.ArchitectStarter.Views
{
    public partial class AccountsControl : UserControl
    {
        public AccountsControl()
        {
            // Builds the control's visual content from the XAML markup, so child elements exist
            // only after this call.
            this.InitializeComponent();
        }
    }
}
