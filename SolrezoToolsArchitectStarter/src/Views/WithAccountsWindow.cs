/*
 * Abstract base for windows with an account list. It finds the list box named AccountListBox after
 * the subclass's InitializeComponent has built the layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Solrezo.Tools.ArchitectStarter.ViewModels;



namespace Solrezo.Tools.ArchitectStarter.Views;


public abstract class WithAccountsWindow : SavableValidatedEscapedClosableWindow {
	internal ListBox AccountListBox { get; }

	public WithAccountsWindow() {
		InitializeComponent();
		AccountListBox = this.FindControl<ListBox>(nameof(AccountListBox));

	}

	internal abstract void InitializeComponent();
}
