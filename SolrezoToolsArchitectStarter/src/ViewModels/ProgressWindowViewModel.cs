/*
 * Passes integer progress reports into an observable Progress property, so a bound view updates
 * with every Report call.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Solrezo.Tools.ArchitectStarter.ViewModels;

public partial class ProgressWindowViewModel : ViewModelBase, IProgress<Int32>
{
  public ProgressWindowViewModel()
      : this("")
  {
  }

  public ProgressWindowViewModel(String title)
  {
    Title = title;
  }

  public String Title { get; set; }

  [ObservableProperty]
  private Int32 progress = 0;

  public void Report(Int32 value)
  {
    // Sets the generated property rather than the field, so a change notification is raised.
    Progress = value;
  }
}
