/*
 * Base for view-models: adds validation support and a public way to raise change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Solrezo.Tools.ArchitectStarter.ViewModels;

public class ViewModelBase : ObservableValidator
{
  /// <summary>
  /// Lets code outside the class signal that a property changed.
  /// </summary>
  public void RaisePropertyChanged(String propertyName)
  {
    base.OnPropertyChanged(propertyName);
  }
}
