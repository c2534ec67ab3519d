using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using Solrezo.Tools.ArchitectStarter.ViewModels.Validation;
using Solrezo.Tools.ArchitectStarter.Views;

namespace Solrezo.Tools.ArchitectStarter.ViewModels
{
    // Generate setters and getters for fields.
    // Setters will raise ProperyChanged event if needed.
    // ProperyChanged event will trigger revalidation.
    public partial class FavoriteViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once in the constructor and never changed, so a profile keeps the same identity for
        /// the whole lifetime of the view model.
        /// </summary>
        private readonly Guid uuid;

        static FavoriteViewModel()
        {
            // Runs once per process, so the lists are captured on first use of the type; the
            // application refills these same lists, so later changes are seen here. Outside the
            // designer a missing list becomes empty rather than null.
            architectVersions = ArchitectStarterApplication.SortedArchitectVersions ?? (Design.IsDesignMode ? DesignViewModels.ArchitectVersions : new());
            applicationServers = ArchitectStarterApplication.SortedApplicationServers ?? (Design.IsDesignMode ? DesignViewModels.ApplicationServers : new());
        }

        /// <summary>
        /// Creates a new instance of <see cref="FavoriteViewModel"/>.
        /// </summary>
        public FavoriteViewModel() : this(Guid.NewGuid())
        {
            // Nothing
        }

        /// <summary>
        /// Creates a new instance of <see cref="FavoriteViewModel"/>.
        /// </summary>
        public FavoriteViewModel(Guid id)
        {
            // The accounts control view model must exist before the handler below is attached,
            // because the handler and the Account property both read it.
            this.uuid = id;
            this.AccountsControlViewModel = new();
            // AutoLogin changes are copied to the accounts control so its state follows this
            // profile. An Account notification is re-raised on the accounts control under the same
            // name.
            this.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(AutoLogin))
                    this.AccountsControlViewModel.AutoLogin = this.AutoLogin;
                if (args.PropertyName == nameof(Account))
                    this.AccountsControlViewModel.RaisePropertyChanged(args.PropertyName);
            };
        }

        private static IEnumerable<ArchitectVersion> architectVersions;
        /// <summary>
        /// List of available <see cref="ArchitectVersion"/>s.
        /// </summary>
        public static IEnumerable<ArchitectVersion> ArchitectVersions => architectVersions;

        private static IEnumerable<ApplicationServer> applicationServers;
        /// <summary>
        /// List of available <see cref="ApplicationServer"/>s.
        /// </summary>
        public static IEnumerable<ApplicationServer> ApplicationServers => applicationServers;

        /// <summary>
        /// View model for accounts control.
        /// </summary>
        public AccountsControlViewModel AccountsControlViewModel { get; }

        /// <summary>
        /// Backing field for <see cref="Name"/>.
        /// </summary>
        [ObservableProperty]
        [Required]
        private string? name;

        /// <summary>
        /// Backing field for <see cref="ArchitectVersion"/>.
        /// </summary>
        [ObservableProperty]
        [Required]
        private ArchitectVersion? architectVersion;

        /// <summary>
        /// Backing field for <see cref="AutoLogin"/>.
        /// </summary>
        [ObservableProperty]
        private bool autoLogin;

        /// <summary>
        /// Backing field for <see cref="JavaRuntime"/>.
        /// </summary>
        [ObservableProperty]
        [Required]
        private JavaRuntime javaRuntime;

        /// <summary>
        /// Backing field for <see cref="ApplicationServer"/>.
        /// </summary>
        [ObservableProperty]
        [Required]
        private ApplicationServer applicationServer;

        /// <summary>
        /// Backing field for <see cref="MemoryLimit"/>.
        /// </summary>
        [ObservableProperty]
        [Required]
        private double? memoryLimit;

        /// <summary>
        /// Backing field for <see cref="DebugMode"/>.
        /// </summary>
        [ObservableProperty]
        private bool debugMode;

        /// <summary>
        /// Backing field for <see cref="IsDefault"/>.
        /// </summary>
        [ObservableProperty]
        private bool isDefault;

        /// <summary>
        /// Backing field for <see cref="Generator"/>.
        /// </summary>
        [ObservableProperty]
        private string? generator;

        /// <summary>
        /// Unique identifier of this <see cref="FavoriteViewModel"/>.
        /// </summary>
        public Guid Uuid => this.uuid;

        /// <summary>
        /// Account to use
        /// </summary>
        [RequiredIf(nameof(AutoLogin), true)]
        public Account? Account
        {
            // Account has no field of its own; the selected account of the accounts control is the
            // single store, so selecting in the control and setting this property change the same
            // value. RequiredIf requires it only while AutoLogin is true.
            get => this.AccountsControlViewModel.SelectedAccount;
            set => this.AccountsControlViewModel.SelectedAccount = value;
        }

        /// <summary>
        /// Backing field for <see cref="LastUsed"/>.
        /// </summary>
        [ObservableProperty]
        private DateTime? lastUsed;

        /// <summary>
        /// The text is null unless the version is marked as a dummy. For a dummy named "7.1" it
        /// reads "No longer available (7.1)".
        /// </summary>
        public string? PlaceholderText => this.ArchitectVersion?.IsDummy == true ? "No longer available (" + this.ArchitectVersion.Name + ")" : null;
    }
}
