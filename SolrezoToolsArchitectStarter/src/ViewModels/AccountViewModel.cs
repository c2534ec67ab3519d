/*
 * Holds the editable fields of one account for the account dialog and tracks whether the user
 * touched the password. Password and PasswordRef each raise a change notification for the other,
 * so the paired check that PasswordRef matches Password in Store mode is raised from either side.
 */
using System;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.ViewModels.Validation;

namespace Solrezo.Tools.ArchitectStarter.ViewModels;

public partial class AccountViewModel : ViewModelBase
{
	#region Fields

	private readonly Guid uuid;

	#endregion
	
	#region Constructor

	public AccountViewModel() : this(Guid.NewGuid())
	{
	}

	public AccountViewModel(Guid uuid)
	{
		this.uuid = uuid;
	}

	public AccountViewModel(Guid id, string? password = null) : this(id)
	{
		// Writing the backing fields skips the generated setters, so OnPasswordChanged does not
		// run and a preset password leaves PasswordChanged false until the user edits it.
		this.password = passwordRef = password;
	}

	#endregion
	
	#region Properties

	public Guid Uuid => uuid;

	public PasswordMode PasswordMode { get; set; }

	[ObservableProperty]
	string? description;

	[Required(AllowEmptyStrings = false)]
	[ObservableProperty]
	string? username;

	[RequiredIf(nameof(PasswordMode), PasswordMode.Store)]
	[NotifyPropertyChangedFor(nameof(PasswordRef))]
	[ObservableProperty]
	string? password;

	[CompareIf(nameof(Password), nameof(PasswordMode), PasswordMode.Store)]
	[Display(Name = "Control password")]
	[NotifyPropertyChangedFor(nameof(Password))]
	[ObservableProperty]
	string? passwordRef;

	[ObservableProperty]
	bool passwordChanged;

	#endregion

	#region Events

	/// <summary>
	/// Occurs when the Password property is changed.
	/// </summary>
	/// <param name="value">The new value of the Password property.</param>
	partial void OnPasswordChanged(string? value)
	{
		// Only ever set to true here, so it stays true for the life of the view model.
		PasswordChanged = true;
	}

	#endregion
}
