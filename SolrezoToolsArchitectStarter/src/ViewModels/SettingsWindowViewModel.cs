/*
 * Holds the editable settings, observable and validated, plus the accounts sub-view-model. It also
 * offers commands to check for updates and open the logs directory. ViewModelExtensions fills it
 * from RuntimeState and copies it back. A theme change is applied at once through the generated
 * change hook, before any copy back.
 */
using System.ComponentModel.DataAnnotations;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.Logging;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.OS;
using Solrezo.Tools.ArchitectStarter.ViewModels.Validation;
using Solrezo.Tools.ArchitectStarter.Views;
using CommunityToolkit.Mvvm.Input;
using Solrezo.Tools.ArchitectStarter.Updater;

namespace Solrezo.Tools.ArchitectStarter.ViewModels;

public partial class SettingsWindowViewModel : ViewModelBase
{
  [ObservableProperty] private Boolean betaChannel = false;
  [ObservableProperty] private Boolean autoUpdate = true;

  /// <summary>
  /// Required rejects a cleared value, and Range limits it to 0.5 through 1000. In the message, {0}
  /// is the field's display name and {1} is the minimum, 0.5.
  /// </summary>
  [ObservableProperty]
  [Required]
  [Range(0.5, 1000, ErrorMessage = "The field {0} must be greater than {1}.")]
  private Double? memoryLimit = ArchitectStarterApplication.MaximumMemory;

  [ObservableProperty] private LogLevel loggingLevel;

  public AccountsControlViewModel AccountsControlViewModel { get; }

  [ObservableProperty] private ThemeMode theme;

  public SettingsWindowViewModel()
  {
    this.AccountsControlViewModel = new AccountsControlViewModel();
  }

  /// <summary>
  /// Returns every LogLevel value, so the view can offer them as choices.
  /// </summary>
  public Array LogLevels => Enum.GetValues(typeof(LogLevel));

  public Array ThemeModes => Enum.GetValues(typeof(ThemeMode));

  [RelayCommand]
  private async Task CheckForUpdate()
  {
    // The updater must finish before the metadata check starts. The metadata is checked only while
    // an application instance exists.
    await ApplicationUpdater.Run(true);
    if (ArchitectStarterApplication.Current != null)
      await ArchitectStarterApplication.Current.EnsureMetaDataUpToDate();
  }

  [RelayCommand]
  private void ShowLogs()
  {
    // UseShellExecute makes the OS open the directory path in its default handler, not run it as a
    // program.
    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
    {
      FileName = SharedOSConstants<OSConstants>.Current.LogsDir,
      UseShellExecute = true
    };
    System.Diagnostics.Process.Start(startInfo);
  }

  
  /// <summary>
  /// Generated hook that runs after Theme changes, including when the initializer in
  /// ToSettingsViewModel sets it.
  /// </summary>
  partial void OnThemeChanged(ThemeMode value)
  {
    ArchitectStarterApplication.Current.SetTheme(value);
  }
  
}
