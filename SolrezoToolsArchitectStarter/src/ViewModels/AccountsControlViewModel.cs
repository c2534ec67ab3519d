/*
 * Keeps the account list of a window: adding and editing open a modal AccountWindow over a copy of
 * the account, write the result back on save and persist every account through SaveLogins.
 * Deleting clears any stored password and persists the shorter list. Selection decides which
 * commands are enabled: delete is off while a favorite other than the one being edited uses the
 * account. View must be set before the edit commands run, since they use it as the dialog owner,
 * and setting it also hooks double-tap on the list to editing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.Utils;
using Solrezo.Tools.ArchitectStarter.ViewModels.Validation;
using Solrezo.Tools.ArchitectStarter.Views;
using Solrezo.Tools.ArchitectStarter.Views.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Solrezo.Tools.ArchitectStarter.ViewModels;

public partial class AccountsControlViewModel : ViewModelBase
{
	#region Properties

	[ObservableProperty]
	SavableValidatedEscapedClosableWindow view;

	/// <summary>
	/// Notifying SelectedAccount lets its RequiredIf rule, which depends on AutoLogin, be checked
	/// again.
	/// </summary>
	[NotifyPropertyChangedFor(nameof(SelectedAccount))]
	[ObservableProperty]
	bool autoLogin;

	[ObservableProperty]
	[RequiredIf(nameof(AutoLogin), true, ErrorMessage = "An account is required when automatic login is enabled")]
	Account selectedAccount;

	[ObservableProperty]
	ObservableCollection<Account> accounts = new();

	[NotifyCanExecuteChangedFor(nameof(EditAccountCommand))]
	[ObservableProperty]
	bool editAccountButtonEnabled = false;

	[NotifyCanExecuteChangedFor(nameof(DeleteAccountCommand))]
	[ObservableProperty]
	bool deleteAccountButtonEnabled = false;
	#endregion

	#region Constructor

	public AccountsControlViewModel()
	{
	}

	#endregion

	#region Commands

	[RelayCommand]
	public async Task AddAccount()
	{
		Account account = new();
		// UpdateAccount gives the account a Uuid only when the dialog is saved.
		await UpdateAccount(account);
		// Selected only when saved; a cancelled dialog leaves the account without a Uuid.
		if (!Equals(account.Uuid, Guid.Empty)) SelectedAccount = account;
	}

	[RelayCommand(CanExecute = nameof(EditAccountButtonEnabled))]
	public async Task EditAccount()
	{
		if(View is null)
		{
			return;
		}

		if (SelectedAccount is Account account)
		{
			// Delete is disabled exactly when another favorite links this account, so this asks
			// for confirmation in that case.
			if (!DeleteAccountButtonEnabled)
			{
				MessageWindowViewModel mwvm = new MessageWindowViewModel(
					MessageType.Warning,
					MessageBoxButtons.YesNo,
					"Account in use",
					$"Account {account.Username} is linked to a favorite.\r\nAre you sure you want to edit it?"
				);

				MessageWindow mw = new()
				{
					DataContext = mwvm
				};

				MessageBoxResult result = await mw.ShowDialog<MessageBoxResult>(View);

				if (result != MessageBoxResult.Yes)
				{
					return;
				}
			}

			await UpdateAccount(account);
		}
	}

	[RelayCommand(CanExecute = nameof(DeleteAccountButtonEnabled))]
	public void DeleteAccount()
	{
		if (SelectedAccount is not Account account)
		{
			return;
		}

		bool removed;
		// Both branches remove the account; only modes other than AskEveryTime also drop a stored
		// password.
		if (account.PasswordMode == PasswordMode.AskEveryTime)
		{
			removed = Accounts.Remove(account);
		}
		else
		{
			AccountHelper.RemoveStoredPassword(account.Uuid);
			removed = Accounts.Remove(account);
		}
		
		// An account not in the list changes nothing, so no save is done.
		if (!removed)
		{
			return;
		}
		
		ArchitectStarterApplication.Current!.SaveLogins([.. Accounts]);
	}

	#endregion

	#region Implementation

	private async Task UpdateAccount(Account account)
	{
		// A saved Store-mode account gets a placeholder for Password and PasswordRef, so the form
		// passes its checks without the real password ever being loaded. New accounts (empty Uuid)
		// and other modes start blank.
		string? existingPassword = null;
		if (!Equals(account.Uuid, Guid.Empty) && account.PasswordMode == PasswordMode.Store)
		{
			existingPassword = "(unchanged)";
		}

		// The dialog edits a copy built with Guid.Empty, so the source account is untouched if the
		// dialog is cancelled.
		AccountWindow accountWindow = new()
		{
			DataContext = new AccountViewModel(Guid.Empty, existingPassword)
			{
				Description = account.Description,
				Username = account.Username,
				PasswordMode = account.PasswordMode
			}
		};

		bool save = await accountWindow.ShowDialog<bool>(View!);

		if (save)
		{
			// A new account gets its Uuid and joins the list before its fields are copied, so
			// StorePassword below already has the final Uuid.
			if (Equals(account.Uuid, Guid.Empty))
			{
				account.Uuid = Guid.NewGuid();
				Accounts.Add(account);
			}

			account.Description = ((AccountViewModel)accountWindow.DataContext!).Description;
			account.Username = ((AccountViewModel)accountWindow.DataContext!).Username!;
			account.PasswordMode = ((AccountViewModel)accountWindow.DataContext!).PasswordMode;

			// In Store mode any edit of the password field, even retyping the placeholder, writes
			// that value to the store; another mode removes any stored password.
			if(((AccountViewModel)accountWindow.DataContext!).PasswordChanged && account.PasswordMode == PasswordMode.Store)
			{
				AccountHelper.StorePassword(account.Uuid, account.Username!, ((AccountViewModel)accountWindow.DataContext!).Password!);
			}
			else if(account.PasswordMode != PasswordMode.Store)
			{
				AccountHelper.RemoveStoredPassword(account.Uuid);
			}

			ArchitectStarterApplication.Current!.SaveLogins([.. Accounts]);
		}
	}

	#endregion

	#region Events

	/// <summary>
	/// Occurs when the View property of the AccountsControlViewModel class is changed.
	/// </summary>
	/// <param name="value">The value of the new View property.</param>
	partial void OnViewChanged(SavableValidatedEscapedClosableWindow? value)
	{
		if (value is null)
		{
			return;
		}

		AccountsControl ac = value.GetControl<AccountsControl>(nameof(AccountsControl));
		// Runs EditAccount through the UI dispatcher on each double-tap of the list control.
		ac.DoubleTapped += async (sender, args) =>
		{
			await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(async () =>
			{
				await EditAccount();
			});
		};
	}

	/// <summary>
	/// Occurs when the Selected Account property is changed.
	/// </summary>
	/// <param name="value">The new value of the Selected Account property.</param>
	partial void OnSelectedAccountChanged(Account? value)
	{
		if (value is null)
		{
			EditAccountButtonEnabled = false;
			DeleteAccountButtonEnabled = false;
			return;
		}

		EditAccountButtonEnabled = true;

		// Favorites linked by Uuid to the selected account; a missing application or favorites
		// list gives an empty array.
		Favorite[] favorites = ArchitectStarterApplication.Current?.Favorites?.Where(f => f.Account is not null && f.Account.Uuid == value.Uuid).ToArray() ?? [];
		if(View?.DataContext is FavoriteViewModel fvm)
		{
			// When this window edits a favorite, that favorite is left out: an account linked only
			// to the favorite being edited stays deletable.
			favorites = [.. favorites.Where(f => f.Uuid != fvm.Uuid)];
		}

		// For example, two linked favorites of which one is being edited leave one match, so
		// delete is disabled.
		DeleteAccountButtonEnabled = !favorites.Any();
	}
	#endregion
}
