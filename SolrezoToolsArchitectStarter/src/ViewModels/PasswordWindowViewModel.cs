/*
 * Holds the data for a password prompt: a fixed username and a password that must not be null or
 * empty under validation.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Solrezo.Tools.ArchitectStarter.ViewModels;

public partial class PasswordWindowViewModel : ViewModelBase
{
  private readonly String username;

  public PasswordWindowViewModel(String username)
  {
    this.username = username;
  }

  public String Username => username;

  [ObservableProperty, Required(AllowEmptyStrings = false)]
  private String password;
}
