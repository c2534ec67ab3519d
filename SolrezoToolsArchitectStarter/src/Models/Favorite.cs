/*
 * Observable model of a saved start configuration. The three observable fields generate properties
 * whose change hooks recompute CanStart, so CanStart stays true only while the version, server and
 * runtime are all non-dummy. Group derives the list section from these values.
 * ShowInFilteredResults decides whether the favorite passes the active filters.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using Solrezo.Tools.ArchitectStarter.Utils;


namespace Solrezo.Tools.ArchitectStarter.Models;

public partial class Favorite : ObservableObject
{    
    public Guid Uuid { get; set; }
    public string Name { get; set; }
    public bool AutoLogin { get; set; }
    public double MemoryLimit { get; set; }
    public bool DebugMode { get; set; }
    public bool Default { get; set; }
    public string Generator { get; set; }
    public DateTime? LastUsed { get; set; }
    public Account Account { get; set; }

    [ObservableProperty]
    private ArchitectVersion architectVersion = ArchitectVersion.CurrentStable;

    [ObservableProperty]
    private JavaRuntime javaRuntime = JavaRuntime.UseDefaultFromArchitectVersion;

    [ObservableProperty]
    private ApplicationServer applicationServer = ApplicationServer.UseDefaultFromArchitectVersion;

    /// <summary>
    /// Default wins over availability: a default favorite with a dummy version still groups as
    /// Default.
    /// </summary>
    public FavoriteGroupType Group => Default ? FavoriteGroupType.Default :
        ArchitectVersion.IsDummy ? FavoriteGroupType.NoLongerAvailable : FavoriteGroupType.OtherAvailable;

    /// <summary>
    /// The change hooks fire only on later assignments, so CanStart has to be set once here from
    /// the initial field values.
    /// </summary>
    public Favorite()
    {
        DetermineCanStart();
    }    

    [ObservableProperty]
    private bool canStart;

    /// <summary>
    /// Each non-empty filter must match, and null or empty filters are skipped. Once one check
    /// fails, the later checks are not run; for example, a matching server filter with a different
    /// user name gives false.
    /// </summary>
    public bool ShowInFilteredResults(string? applicationServerFilter, string? versionFilter, string? userNameFilter)
    {
        bool show = true;

        if (!string.IsNullOrEmpty(applicationServerFilter))
            show = MetaDataHelper.GetApplicationServerForFilter(ApplicationServer)?.Alias == applicationServerFilter;

        if (show && !string.IsNullOrEmpty(versionFilter))
            // A version that is no longer available can't be started, so it matches no filter.
            show = !ArchitectVersion.IsDummy && MetaDataHelper.GetArchitectVersionToStart(ArchitectVersion)?.Version == versionFilter;

        if (show && !string.IsNullOrEmpty(userNameFilter))
            show = Account?.Username == userNameFilter;

        return show;
    }

    private void DetermineCanStart()
    {
        CanStart = !this.ArchitectVersion.IsDummy && !this.ApplicationServer.IsDummy && !JavaRuntime.IsDummy;
    }

    partial void OnArchitectVersionChanged(ArchitectVersion value)
    {
        DetermineCanStart();
    }

    partial void OnJavaRuntimeChanged(JavaRuntime value)
    {
        DetermineCanStart();
    }

    partial void OnApplicationServerChanged(ApplicationServer value)
    {
        DetermineCanStart();
    }
}
