/*
 * Each button handler closes the window with a MessageBoxResult, so a caller awaiting ShowDialog
 * receives Ok, Yes or No as the dialog result.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Solrezo.Tools.ArchitectStarter.Models;
using Avalonia.Interactivity;

namespace Solrezo.Tools.ArchitectStarter.Views
{
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            // Loads the window's XAML markup, which must happen before its controls exist.
            InitializeComponent();
        }

        public void OnOk(object sender, RoutedEventArgs e)
        {
            Close(MessageBoxResult.Ok);
        }

        public void OnYes(object sender, RoutedEventArgs e)
        {
            Close(MessageBoxResult.Yes);
        }

        public void OnNo(object sender, RoutedEventArgs e)
        {
            Close(MessageBoxResult.No);
        }
    }
}
