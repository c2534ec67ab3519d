/*
 * Manages the list of saved login accounts shown in a window, with add, edit and delete commands.
 * The state of those commands follows the list selection. Editing is enabled whenever an account
 * is selected. Deletion is enabled only when no favorite still references the account, not
 * counting the favorite this window is editing. Adding, editing and double-tapping a list entry
 * all go through UpdateAccount, which opens a modal account dialog, copies the result back, stores
 * or removes the password, and saves the whole list. View must be set before any command runs,
 * because it owns the dialogs.
 */
using Avalonia;
using Avalonia.Controls.Selection;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Metadata;
using Avalonia.Threading;
using CommandLine;
using Microsoft.Extensions.Logging;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.Utils;
using Solrezo.Tools.ArchitectStarter.Views;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;


namespace Solrezo.Tools.ArchitectStarter.ViewModels;


public class WithAccountsViewModel : ViewModelBase {
	private WithAccountsWindow? view;
	internal WithAccountsWindow? View { get => view; set => this.RaiseAndSetIfChanged(ref view, value); }

	public WithAccountsViewModel() {
		AddAccount = ReactiveCommand.CreateFromTask(ExecuteAddAccount);
		CanExecuteEditAccount = this.WhenAnyValue(x => x.EditAccountButtonEnabled);
		EditAccount = ReactiveCommand.CreateFromTask(ExecuteEditAccount, CanExecuteEditAccount);
		CanExecuteDeleteAccount = this.WhenAnyValue(x => x.DeleteAccountButtonEnabled);
		DeleteAccount = ReactiveCommand.Create(ExecuteDeleteAccount, CanExecuteDeleteAccount);
		AccountSelection = new SelectionModel<Account>(Accounts);
		AccountSelection.SelectionChanged += AccountSelection_SelectionChanged;
		// The double-tap handler can only be attached once a window is assigned to View, since the
		// list box belongs to that window.
		this.WhenAnyValue(x => x.View).Subscribe(newval => {
			if (newval is null) return;
			newval.AccountListBox.DoubleTapped += (sender, args) => {
				if (sender is not ListBox lb || lb.SelectedItem is null) return;
				// The edit is queued on the UI thread because UpdateAccount opens a modal dialog.
				Dispatcher.UIThread.InvokeAsync(async () => {
					var account = (Account)lb.SelectedItem!;
					await UpdateAccount(account);
				}, DispatcherPriority.Normal);
			};
		});
	}

	#region Accounts

	private ObservableCollection<Account> accounts = [];
	public ObservableCollection<Account> Accounts { get => accounts; set => this.RaiseAndSetIfChanged(ref accounts, value); }

	public ReactiveCommand<Unit, Unit> AddAccount { get; }
	public async Task ExecuteAddAccount() {
		// A new account has an empty Uuid. It gets a real Uuid and joins Accounts only if the
		// dialog is saved.
		var account = new Account();
		await UpdateAccount(account);
		AccountSelection.SelectedItem = account;
	}

	private bool editAccountButtonEnabled = false;
	public bool EditAccountButtonEnabled { get => editAccountButtonEnabled; set => this.RaiseAndSetIfChanged(ref editAccountButtonEnabled, value); }
	[DependsOn(nameof(EditAccountButtonEnabled))]
	public IObservable<bool> CanExecuteEditAccount { get; }
	public ReactiveCommand<Unit, Unit> EditAccount { get; }
	public async Task ExecuteEditAccount() {
		var selected = AccountSelection.SelectedItem;
		if (selected is not null) {
			// A disabled delete button means another favorite references this account, so editing
			// it needs an explicit Yes.
			if (!DeleteAccountButtonEnabled) {
				MessageWindowViewModel mwvm = new(MessageType.Warning, MessageBoxButtons.YesNo, "Account used more than once", "Account " + selected.Username + " is used more than once.\r\nAre you sure you want to edit it?");
				MessageWindow mw = new() { DataContext = mwvm };
				MessageBoxResult result = await mw.ShowDialog<MessageBoxResult>(View!);
				if (result != MessageBoxResult.Yes) return;
			}
			await UpdateAccount(selected);
		}
	}

	private bool deleteAccountButtonEnabled = false;
	public bool DeleteAccountButtonEnabled { get => deleteAccountButtonEnabled; set => this.RaiseAndSetIfChanged(ref deleteAccountButtonEnabled, value); }
	[DependsOn(nameof(DeleteAccountButtonEnabled))]
	public IObservable<bool> CanExecuteDeleteAccount { get; }
	public ReactiveCommand<Unit, Unit> DeleteAccount { get; }
	public void ExecuteDeleteAccount() {
		var a = AccountSelection.SelectedItem!;
		if (a is not null) {
			// Only accounts outside AskEveryTime mode have a stored password to remove by Uuid.
			if (a.PasswordMode == PasswordMode.AskEveryTime) {
				Accounts.Remove(a);
			} else {
				AccountHelper.RemoveStoredPassword(a.Uuid);
				Accounts.Remove(a);
			}
			// The complete remaining list is saved after every removal.
			ArchitectStarterApplication.Current.SaveLogins([.. Accounts]);
		}
	}

	/// <summary>
	/// Gets the selection model for the account list box.
	/// </summary>
	public SelectionModel<Account> AccountSelection { get; }

	/// <summary>
	/// Handles the selection changed event of the account selection model.
	/// </summary>
	private void AccountSelection_SelectionChanged(object? sender, SelectionModelSelectionChangedEventArgs<Account> e) {
		if (!e.SelectedItems.Any()) {
			EditAccountButtonEnabled = false;
			DeleteAccountButtonEnabled = false;
			return;
		}
		var selected = e.SelectedItems.First()!;
		EditAccountButtonEnabled = true;

		bool deletable = false;

		#region DeletableCheck
		// For example, if two favorites use this account and one of them is the favorite open in
		// this window, one reference remains, so delete stays disabled.
		var favs = ArchitectStarterApplication.Current.Favorites.Where(f => f.Account != null && f.Account.Uuid == selected.Uuid);

		if (View?.DataContext is FavoriteViewModel fvm) {
			favs = favs.Where(f => f.Uuid != fvm.Uuid);
		}

		deletable = !favs.Any();

		#endregion //DeletableCheck

		DeleteAccountButtonEnabled = deletable;

	}

	private async Task UpdateAccount(Account account) {
		string? existingPassword = null;
		// An existing account in Store mode shows the placeholder text instead of its real
		// password.
		if (!Equals(account.Uuid, Guid.Empty)) {
			if (account.PasswordMode == PasswordMode.Store) existingPassword = "(unchanged)";
		}

		// The dialog works on copied fields, so cancelling leaves the account unchanged.
		AccountWindow accountDialog = new() {
			DataContext = new AccountViewModel(Guid.Empty, existingPassword) {
				Description = account.Description,
				Username = account.Username,
				PasswordMode = account.PasswordMode
			}
		};

		bool save = await accountDialog.ShowDialog<bool>(View!);
		if (save) {
			var avm = accountDialog.DataContext as AccountViewModel;
			// An empty Uuid marks an account that has never been saved, so only those get a new
			// Uuid and are added to the list.
			if (Equals(account.Uuid, Guid.Empty)) {
				account.Uuid = Guid.NewGuid();
				Accounts.Add(account);
			}
			account.Description = avm!.Description;
			account.Username = avm.Username;
			account.PasswordMode = avm.PasswordMode;
			// A password is written only when it changed and the mode is Store. Leaving Store mode
			// deletes the stored password. Store mode with an unchanged password keeps the
			// existing one.
			if (avm.PasswordChanged && account.PasswordMode == PasswordMode.Store) {
				AccountHelper.StorePassword(account.Uuid, account.Username, avm.Password!);
			} else if (account.PasswordMode != PasswordMode.Store) {
				AccountHelper.RemoveStoredPassword(account.Uuid);
			}
			ArchitectStarterApplication.Current.SaveLogins([.. Accounts]);
		}
	}
	#endregion //Accounts
}
