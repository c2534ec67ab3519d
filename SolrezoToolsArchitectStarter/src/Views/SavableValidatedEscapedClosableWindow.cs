/*
 * A base window for edit dialogs. On opening, it clears leftover validation errors and offsets
 * itself from its owner. Its Save handler runs data-annotation validation on the view model. On
 * success the window closes with a true result; otherwise property changes are raised for the
 * failed members so their bindings can show the errors.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Threading;
using Solrezo.Tools.ArchitectStarter.ViewModels;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Solrezo.Tools.ArchitectStarter.Views
{
    public class SavableValidatedEscapedClosableWindow : EscapeClosableWindow
    {
        public SavableValidatedEscapedClosableWindow() : base()
        {
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            foreach (var control in this.GetLogicalDescendants().OfType<Control>())
            {//resets any data validation after a new window is loaded
                DataValidationErrors.ClearErrors(control);
            }
            if (Owner is Window owner && WindowStartupLocation == WindowStartupLocation.CenterOwner)
            {
                // CenterOwner is replaced by a fixed offset: an owner at (100, 200) places this
                // window at (130, 230).
                Position = PixelPoint.Origin.WithX(owner.Position.X + 30).WithY(owner.Position.Y + 30);
            }
        }

        protected void SaveClicked(object sender, RoutedEventArgs e)
        {
            Validate();
        }

        protected void Validate()
        {
            // Without a ViewModelBase there is nothing to notify, so validation is skipped and the
            // window stays open.
            if(DataContext is not ViewModelBase viewModel)
            {
                return;
            }
            var context = new ValidationContext(DataContext);
            var results = new System.Collections.Generic.List<ValidationResult>();
            // Passing true checks every property attribute, not only Required.
            bool valid = Validator.TryValidateObject(DataContext, context, results, true);
            if (valid)
            {
                Close(true);
            }
            else
            {
                foreach (ValidationResult result in results)
                {
                    foreach (string member in result.MemberNames)
                    {
                        // Each failing member is raised once per result that names it, prompting
                        // bindings on that property to re-read it.
                        viewModel.RaisePropertyChanged(member);
                    }
                }
            }
        }
    }
}
