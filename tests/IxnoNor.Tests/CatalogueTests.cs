/*
 * Tests the Architect version catalogue from several sides. They cover reading it from the server
 * and keeping it for offline starts, favorites following versions that leave and return, the XML
 * save and load round trip, SolrezoVersion parsing and ordering, the Supports flags derived from a
 * version, and the dummy entries MetaDataHelper returns for unknown names. AvaloniaFact tests call
 * Reset and work on the shared application state. The plain Fact and Theory tests use only the
 * catalogue library and SolrezoVersion. Catalogue(...) and Version(...) come from the shared test
 * support.
 */
using Avalonia.Headless.XUnit;
using Solrezo.Tools.ArchitectStarter.MetaData;
using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using Solrezo.Tools.ArchitectStarter.Models;
using Solrezo.Tools.ArchitectStarter.Utils;
using Solrezo.Tools.ArchitectStarter.Views;
using static IxnoNor.Tests.TestSupport;

namespace IxnoNor.Tests;

/// <summary>
/// Job 9: the version catalogue from the stand-in server, and the library that reads it.
/// </summary>
public class CatalogueTests
{
    [AvaloniaFact]
    public async Task Catalogue_is_read_from_the_server_and_cached_for_offline_starts()
    {
        Reset();
        await App.EnsureMetaDataUpToDate();
        // Current stable is listed first, followed by the server's versions in this order.
        Assert.Equal(["Current stable", "3.8", "3.6", "3.5 Windows", "3.2"], ArchitectStarterApplication.SortedArchitectVersions.Select(v => v.Name));
        // The first sorted server is skipped; the rest come in this order.
        Assert.Equal(["production", "acceptance"], ArchitectStarterApplication.SortedApplicationServers.Skip(1).Select(s => s.Alias));
        // Starting Current stable resolves to the version named 3.8.
        Assert.Equal("3.8", MetaDataHelper.GetArchitectVersionToStart(ArchitectVersion.CurrentStable)!.Name);

        // The fetched catalogue is replaced by the test support's catalogue before the second
        // update runs.
        App.ApplyMetaData(Catalogue());
        string server = Server;
        // The server address now points at a local port where the update is expected to fail.
        Environment.SetEnvironmentVariable("IXNONOR_SERVER_URL", "http://127.0.0.1:9");
        try
        {
            await App.EnsureMetaDataUpToDate();
        }
        finally
        {
            // The finally block restores the server address even if the update throws, so later
            // tests still reach the server.
            Environment.SetEnvironmentVariable("IXNONOR_SERVER_URL", server);
        }
        // After the failed update the catalogue still holds the 3.5 Windows entry.
        Assert.Contains(ArchitectStarterApplication.MetaData!.ArchitectVersions, v => v.Name == "3.5 Windows");
    }

    [AvaloniaFact]
    public void Favorites_follow_versions_that_leave_and_return_to_the_catalogue()
    {
        RuntimeState state = Reset();
        Favorite favorite = new() { Name = "F", ArchitectVersion = Version("3.6") };
        state.Favorites.Add(favorite);

        // With this catalogue applied, the favorite's 3.6 becomes a dummy: it cannot start and the
        // favorite moves to the no-longer-available group.
        App.ApplyMetaData(Catalogue("3.6"));
        Assert.True(favorite.ArchitectVersion.IsDummy);
        Assert.False(favorite.CanStart);
        Assert.Equal(FavoriteGroupType.NoLongerAvailable, favorite.Group);

        App.ApplyMetaData(Catalogue());
        // Applying the full catalogue again puts back the very same catalogue instance, not an
        // equal copy.
        Assert.Same(Version("3.6"), favorite.ArchitectVersion);
        Assert.True(favorite.CanStart);
    }

    [Fact]
    public void Catalogue_round_trip_keeps_shared_runtimes_shared_and_missing_lists_empty()
    {
        string path = Path.GetTempFileName();
        Catalogue().Save(path);
        ArchitectStarterMetaData loaded = ArchitectStarterMetaDataHelper.Load(path);
        // Catalogue() holds five versions and two runtimes. Assert.Same proves every loaded
        // version points at one runtime object rather than at separate equal copies.
        Assert.Equal(5, loaded.ArchitectVersions.Count);
        Assert.Equal(2, loaded.JavaRuntimes.Count);
        Assert.All(loaded.ArchitectVersions, v => Assert.Same(loaded.JavaRuntimes[0], v.RequiredJre));
        Assert.Equal("3.8.1", loaded.ArchitectVersions.Single(v => v.SuggestDefault).Version);

        // A root element with no children loads as empty lists, not nulls.
        File.WriteAllText(path, "<architectstartermetadata xmlns=\"https://www.solrezo.com/architectstarter\" />");
        ArchitectStarterMetaData empty = ArchitectStarterMetaDataHelper.Load(path);
        Assert.Empty(empty.ArchitectVersions);
        Assert.Empty(empty.ApplicationServers);
        Assert.Empty(empty.JavaRuntimes);
        // A path that does not exist also gives an empty catalogue instead of throwing.
        Assert.Empty(ArchitectStarterMetaDataHelper.Load(path + ".missing").ArchitectVersions);
    }

    [Fact]
    public void Versions_are_parsed_and_compared_by_major_minor_and_like_build_numbers()
    {
        // "3.8-beta.C1234" splits into major 3, minor 8, subtype beta and changeset 1234. It has
        // no revision, so Revision is -1.
        SolrezoVersion beta = new("3.8-beta.C1234");
        Assert.Equal((3, 8, "beta", 1234, -1, true), (beta.Major, beta.Minor, beta.SubType, beta.ChangeSet, beta.Revision, beta.Valid));
        // A numeric third part is the revision, and a non-numeric one such as TFS gives -1.
        Assert.Equal(12, new SolrezoVersion("3.6.12").Revision);
        Assert.Equal(-1, new SolrezoVersion("3.6.TFS").Revision);
        // A lone number or null is not a valid version.
        Assert.False(new SolrezoVersion("3").Valid);
        Assert.False(new SolrezoVersion(null!).Valid);

        Assert.True(new SolrezoVersion("4.0").IsNewerThanOrEquals(new SolrezoVersion("3.9")));
        // 3.8 with no changeset counts as newer than or equal to 3.8.C50. Between changesets the
        // larger number wins, so 100 beats 50 and 40 does not.
        Assert.True(new SolrezoVersion("3.8").IsNewerThanOrEquals(new SolrezoVersion("3.8.C50")));
        Assert.True(new SolrezoVersion("3.8.C100").IsNewerThanOrEquals(new SolrezoVersion("3.8.C50")));
        Assert.False(new SolrezoVersion("3.8.C40").IsNewerThanOrEquals(new SolrezoVersion("3.8.C50")));
        Assert.False(new SolrezoVersion("3.6.2").IsNewerThanOrEquals(new SolrezoVersion("3.6.3")));
        Assert.False(new SolrezoVersion("3.7").IsNewerThanOrEquals(new SolrezoVersion("3.8")));
        // An invalid version is not newer than a valid one.
        Assert.False(new SolrezoVersion("x").IsNewerThanOrEquals(new SolrezoVersion("1.0")));
    }

    /// <summary>
    /// Columns are the version, then generator, application web service, the four features from
    /// 3.8, and adding to other versions; in these rows the last is true only below 3.6.
    /// </summary>
    [Theory]
    [InlineData("2.9", false, false, false, true)]
    [InlineData("3.0", true, false, false, true)]
    [InlineData("3.4", true, true, false, true)]
    [InlineData("3.6", true, true, false, false)]
    [InlineData("3.8", true, true, true, false)]
    public void Supports_flags_follow_the_version_thresholds(string version, bool generator, bool appWebService, bool from38, bool addToOther)
    {
        // Only Version is set, so every flag here comes from that string alone.
        ArchitectVersion v = new() { Version = version };
        Assert.Equal((generator, appWebService, from38, from38, from38, from38, addToOther),
            (v.SupportsGenerator, v.SupportsAppWebservice, v.SupportsUsernameOnly, v.SupportsModelNumberAndCompareWith, v.SupportsRORW, v.SupportsLogTabAndConsoleLogging, v.AddToOtherVersions));
    }

    [AvaloniaFact]
    public void Unknown_names_give_dummies_and_dummies_or_no_default_cannot_start()
    {
        Reset();
        // A null name gives Current stable, and an empty alias gives the use-default server.
        Assert.Same(ArchitectVersion.CurrentStable, MetaDataHelper.GetArchitectVersionByName(null));
        Assert.Same(ApplicationServer.UseDefaultFromArchitectVersion, MetaDataHelper.GetApplicationServerByAlias(""));
        // Unknown names give a dummy carrying the name asked for; an unknown server URL becomes
        // the dummy's alias.
        ArchitectVersion gone = MetaDataHelper.GetArchitectVersionByName("1.0")!;
        ApplicationServer goneServer = MetaDataHelper.GetApplicationServerByUrl("https://gone")!;
        JavaRuntime goneRuntime = MetaDataHelper.GetJavaRuntimeByName("Java 5")!;
        Assert.Equal(("1.0", "https://gone", "Java 5"), (gone.Name, goneServer.Alias, goneRuntime.Name));
        Assert.True(gone.IsDummy && goneServer.IsDummy && goneRuntime.IsDummy);

        // Starting any dummy throws ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => MetaDataHelper.GetArchitectVersionToStart(gone));
        Assert.Throws<ArgumentOutOfRangeException>(() => MetaDataHelper.GetApplicationServerToStart(goneServer));
        Assert.Throws<ArgumentOutOfRangeException>(() => MetaDataHelper.GetJavaRuntimeToStart(goneRuntime, Version("3.8")));
        // The use-default server resolves to null, and the use-default runtime resolves to the
        // given version's required runtime.
        Assert.Null(MetaDataHelper.GetApplicationServerToStart(ApplicationServer.UseDefaultFromArchitectVersion));
        Assert.Same(Version("3.8").RequiredJre, MetaDataHelper.GetJavaRuntimeToStart(JavaRuntime.UseDefaultFromArchitectVersion, Version("3.8")));

        App.ApplyMetaData(Catalogue("3.8"));
        // Once Catalogue("3.8") is applied, Current stable has no version to start and
        // ArgumentNullException is thrown.
        Assert.Throws<ArgumentNullException>(() => MetaDataHelper.GetArchitectVersionToStart(ArchitectVersion.CurrentStable));
    }
}
