/*
 * The main window passes dropped files to a bindable command, refreshes the text on a favorite's
 * button, and opens the favorites grid's context menu from a button. Dropped items are narrowed to
 * existing local file paths, and the FilesDropped command then runs on a worker thread.
 * UpdateFavoriteButton searches FavoritesGrid's visual tree for buttons bound to the given
 * favorite and rewrites their named text blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Solrezo.Tools.ArchitectStarter.Models;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Solrezo.Tools.ArchitectStarter.ViewModels;
using Avalonia.VisualTree;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Data;
using Avalonia.Layout;

namespace Solrezo.Tools.ArchitectStarter.Views
{
    public partial class MainWindow : EscapeClosableWindow
    {
        public bool ReturnFavoriteId { get; set; } = false;
        public Guid? FavoriteId { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            // Registering on WindowContainer lets drops anywhere inside the container reach
            // ItemsDropped.
            this.WindowContainer.AddHandler(DragDrop.DropEvent, ItemsDropped);
        }

        public async void ItemsDropped(object sender, DragEventArgs e)
        {
            List<string>? data = null;

            // When the drop carries no files format, data stays null and the command is never
            // asked. When that format is present but no item qualifies, an empty list is still
            // offered to CanExecute.
            if (e.Data.GetDataFormats().Contains(DataFormats.Files))
            {
                data = new List<string>();

                var files = e.Data.GetFiles() ?? new List<IStorageItem>();

                foreach (var file in files)
                {
                    var path = file.TryGetLocalPath();
                    // Items with no local path are skipped, and so are paths that are not existing
                    // files, because File.Exists is false for directories.
                    if (path == null || !File.Exists(path)) continue;

                    data.Add(path);
                }
            }

            // Execute runs through Task.Run, so the command's work happens off the UI thread.
            if (data != null && !e.Handled && FilesDropped?.CanExecute(data) == true)
                await Task.Run(() => FilesDropped.Execute(data));
        }

        public ICommand FilesDropped
        {
            get => filesDropped;
            // SetAndRaise stores the value and raises change notification for
            // FilesDroppedProperty, so bindings see the new command.
            set => SetAndRaise(FilesDroppedProperty, ref filesDropped, value);
        }

        public void UpdateFavoriteButton(Favorite fav)
        {
            var buttons = FavoritesGrid.GetVisualDescendants().OfType<Button>();

            foreach (var button in buttons)
            {
                // Only buttons with the "favorite" class whose DataContext equals fav are updated.
                if (!button.Classes.Contains("favorite")) continue;
                if (!Equals(button.DataContext, fav)) continue;
                var texts = button.GetVisualDescendants()
                    .OfType<TextBlock>();

                foreach (var text in texts)
                {
                    switch (text.Name)
                    {
                        case "Name":
                            text.Text = fav.Name;
                            break;
                        case "NameDefault":
                            text.IsVisible = fav.Default;
                            break;
                        case "Account":
                            text.Text = fav.Account?.Description ?? "None";
                            break;
                        case "ArchitectVersion":
                            text.Text = fav.ArchitectVersion?.Name ?? "Unavailable";
                            break;
                    }
                }
            }
        }

        public void ShowContextMenu(object sender, RoutedEventArgs args)
        {
            if (sender is not Button button || FavoritesGrid.ContextMenu == null) return;

            // Marking the event handled stops it from bubbling further.
            args.Handled = true;

            // The grid's selection is set to the clicked button's item before the menu opens at
            // that button.
            FavoritesGrid.SelectedItem = button.DataContext;
            FavoritesGrid.ContextMenu.PlacementTarget = button;
            FavoritesGrid.ContextMenu.Open();
        }
        
        /// <summary>
        /// A direct property backed by the filesDropped field, so FilesDropped can be bound.
        /// </summary>
        public static readonly DirectProperty<MainWindow, ICommand> FilesDroppedProperty =
            AvaloniaProperty.RegisterDirect<MainWindow, ICommand>(nameof(FilesDropped), (window => window.FilesDropped),
                ((window, command) => window.FilesDropped = command));

        private ICommand filesDropped;
    }
}
