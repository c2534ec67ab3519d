using Solrezo.Tools.ArchitectStarter.MetaData.Models;
using Solrezo.Tools.ArchitectStarter.Views;

namespace Solrezo.Tools.ArchitectStarter.Utils;

/// <summary>
/// Helper class for looking up data from the known metadata
/// </summary>
internal static class MetaDataHelper
{
    /// <summary>
    /// Gets the application server by alias.
    /// </summary>
    /// <remarks>If the application server wasn't found, a dummy version is returned.</remarks>
    /// <param name="alias">The alias.</param>
    /// <returns>The application server by the specified alias</returns>
    internal static ApplicationServer? GetApplicationServerByAlias(string? alias)
    {
        // An empty alias maps to the shared "use default" instance, not to a dummy.
        if (string.IsNullOrEmpty(alias))
            return ApplicationServer.UseDefaultFromArchitectVersion;

        // Unknown aliases, or metadata not loaded yet, yield a dummy that keeps the alias so a
        // later metadata refresh can still resolve it; a dummy made from a URL keeps the URL.
        return ArchitectStarterApplication.MetaData?.ApplicationServers.FirstOrDefault(mdas => mdas.Alias == alias || mdas.Url == alias)
            ?? new ApplicationServer
            {
                Alias = alias,
                IsDummy = true
            };
    }

    /// <summary>
    /// Gets the application server by url.
    /// </summary>
    /// <remarks>If the application server wasn't found, a dummy version is returned.</remarks>
    /// <param name="url">The URL.</param>
    /// <returns>The application server by the specified url</returns>
    internal static ApplicationServer? GetApplicationServerByUrl(string? url)
    {
        if (string.IsNullOrEmpty(url))
            return ApplicationServer.UseDefaultFromArchitectVersion;

        // The dummy stores the URL as its alias because only the URL is known.
        return ArchitectStarterApplication.MetaData?.ApplicationServers.FirstOrDefault(mdas => mdas.Url == url)
            ?? new ApplicationServer
            {
                Alias = url,
                IsDummy = true
            };
    }

    /// <summary>
    /// Gets the architect version by name.
    /// </summary>
    /// <remarks>If the architect version wasn't found, a dummy version is returned.</remarks>
    /// <param name="name">The name.</param>
    /// <returns>The architect version with the specified name.</returns>
    internal static ArchitectVersion? GetArchitectVersionByName(string? name)
    {
        if (string.IsNullOrEmpty(name))
            return ArchitectVersion.CurrentStable;

        return ArchitectStarterApplication.MetaData?.ArchitectVersions?.FirstOrDefault(mdav => mdav.Name == name)
            ?? new ArchitectVersion
            {
                Name = name,
                IsDummy = true
            };
    }

    /// <summary>
    /// Gets the java runtime by name.
    /// </summary>
    /// <remarks>If the java runtime wasn't found, a dummy version is returned.</remarks>
    /// <param name="name">The name.</param>
    /// <returns>The java runtime with the specified name</returns>
    internal static JavaRuntime? GetJavaRuntimeByName(string? name)
    {
        if (string.IsNullOrEmpty(name))
            return JavaRuntime.UseDefaultFromArchitectVersion;

        return ArchitectStarterApplication.MetaData?.JavaRuntimes.FirstOrDefault(mdjr => mdjr.Name == name)
            ?? new JavaRuntime
            {
                Name = name,
                IsDummy = true
            };
    }

    /// <summary>
    /// Gets the application server as string.
    /// </summary>
    /// <remarks>If the application server is the dummy 'Use default from model' object, null is returned.</remarks>
    /// <param name="applicationServer">The application server.</param>
    /// <returns></returns>
    internal static string? GetApplicationServerAsString(ApplicationServer? applicationServer)
    {
        // Reference equality with the shared default instance; anything else must be non-null
        // here.
        if (ApplicationServer.UseDefaultFromArchitectVersion == applicationServer)
            return null;

        return applicationServer!.Alias;
    }

    /// <summary>
    /// Gets the architect version as string.
    /// </summary>
    /// <remarks>If the specified <paramref name="version"/> is <see cref="ArchitectVersion.CurrentStable"/>,
    /// null will be returned.</remarks>
    /// <param name="version">The version.</param>
    /// <returns>The name of the architect version specified</returns>
    internal static string? GetArchitectVersionAsString(ArchitectVersion? version)
    {
        if (ArchitectVersion.CurrentStable == version)
            return null;

        return version!.Name;
    }

    /// <summary>
    /// Gets the java runtime as string.
    /// </summary>
    /// <remarks>If the specified <paramref name="javaRuntime"/> is <see cref="JavaRuntime.UseDefaultFromArchitectVersion"/>,
    /// null will be returned.</remarks>
    /// <param name="javaRuntime">The java runtime.</param>
    /// <returns>The name of the java runtime, or null if default should be used.</returns>
    internal static string? GetJavaRuntimeAsString(JavaRuntime? javaRuntime)
    {
        if (JavaRuntime.UseDefaultFromArchitectVersion == javaRuntime)
            return null;

        return javaRuntime!.Name;
    }

    /// <summary>
    /// Gets the application server to start with.
    /// </summary>
    /// <remarks>If <paramref name="applicationServer"/> is <see cref="ApplicationServer.UseDefaultFromArchitectVersion"/>, null is returned.
    /// <para>If <paramref name="applicationServer"/> is a dummy, an <see cref="ArgumentOutOfRangeException"/> is thrown.</para>
    /// </remarks>
    /// <param name="applicationServer">The application server.</param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentOutOfRangeException"></exception>
    internal static ApplicationServer? GetApplicationServerToStart(ApplicationServer? applicationServer)
    {
        // The default maps to null so the version's own server choice applies.
        if (ApplicationServer.UseDefaultFromArchitectVersion == applicationServer)
            return null;

        if (applicationServer!.IsDummy)
            throw new ArgumentOutOfRangeException(nameof(ApplicationServer), "Cannot start a favorite with a non existing application server specified");

        return applicationServer;
    }

    /// <summary>
    /// Resolves the default placeholder to the server metadata suggests as default, or null if
    /// there is none.
    /// </summary>
    internal static ApplicationServer? GetApplicationServerForFilter(ApplicationServer? applicationServer)
    {
        var result = applicationServer;
        if (applicationServer == ApplicationServer.UseDefaultFromArchitectVersion)
            result = ArchitectStarterApplication.MetaData?.ApplicationServers.FirstOrDefault(x => x.SuggestDefault);

        return result;
    }

    /// <summary>
    /// Gets the architect version to start with.
    /// </summary>
    /// <remarks>If <paramref name="architectVersion"/> is a dummy, an <see cref="ArgumentOutOfRangeException"/> is thrown.</remarks>
    /// <param name="architectVersion">The architect version to start.</param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentOutOfRangeException"></exception>
    /// <exception cref="System.ArgumentNullException"></exception>
    internal static ArchitectVersion? GetArchitectVersionToStart(ArchitectVersion? architectVersion)
    {
        ArchitectVersion? result = null;

        // CurrentStable resolves to the version metadata suggests as default, and throws if none
        // is marked.
        if (ArchitectVersion.CurrentStable == architectVersion)
        {
            result = ArchitectStarterApplication.MetaData?.ArchitectVersions.FirstOrDefault(x => x.SuggestDefault);
        }
        else
        {
            if (architectVersion!.IsDummy)
                throw new ArgumentOutOfRangeException(nameof(ArchitectVersion), "Cannot start a favorite with a non existing architect version specified");

            result = architectVersion;
        }

        if (result == null)
            throw new ArgumentNullException(nameof(ArchitectVersion), "Cannot start a favorite without an architect version");

        return result;
    }

    /// <summary>
    /// Gets the java runtime to start with.
    /// </summary>
    /// <remarks>If <paramref name="javaRuntime"/> is <see cref="JavaRuntime.UseDefaultFromArchitectVersion"/>, the required java runtime of <paramref name="architectVersion"/> is returned.
    /// If <paramref name="javaRuntime"/> is a dummy, an <see cref="ArgumentOutOfRangeException"/> is thrown.
    /// </remarks>
    /// <param name="javaRuntime">The java runtime.</param>
    /// <param name="architectVersion">The version.</param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentOutOfRangeException"></exception>
    internal static JavaRuntime? GetJavaRuntimeToStart(JavaRuntime? javaRuntime, ArchitectVersion? architectVersion)
    {
        // Defaults to the runtime the resolved version requires; architectVersion must not be null
        // here.
        if (JavaRuntime.UseDefaultFromArchitectVersion == javaRuntime)
            return architectVersion!.RequiredJre;

        if (javaRuntime!.IsDummy)
            throw new ArgumentOutOfRangeException(nameof(JavaRuntime), "Cannot start a favorite with a non existing java version specified");

        return javaRuntime;
    }

    /// <summary>
    /// Updates the specified app server to the one from metadata if existing
    /// </summary>
    /// <param name="original">The original app server.</param>
    /// <returns></returns>
    internal static ApplicationServer? UpdateAfterMetaDataChange(ApplicationServer? original)
    {
        // A round-trip through the name re-resolves the stored object against freshly loaded
        // metadata, replacing stale instances and resolving dummies that are now known.
        var originalAlias = GetApplicationServerAsString(original);
        var updated = GetApplicationServerByAlias(originalAlias);
        if (updated == original)
            return original;

        return updated;
    }

    /// <summary>
    /// Updates the specified model to the one from metadata if existing
    /// </summary>
    /// <param name="original">The original model.</param>
    /// <returns></returns>
    internal static ArchitectVersion? UpdateAfterMetaDataChange(this ArchitectVersion? original)
    {
        var originalName = GetArchitectVersionAsString(original);
        var updated = GetArchitectVersionByName(originalName);
        if (updated == original)
            return original;

        return updated;
    }

    /// <summary>
    /// Updates the specified java runtime to the one from metadata if existing
    /// </summary>
    /// <param name="original">The original java runtime.</param>
    /// <returns></returns>
    internal static JavaRuntime? UpdateAfterMetaDataChange(this JavaRuntime? original)
    {
        var originalName = GetJavaRuntimeAsString(original);
        var updated = GetJavaRuntimeByName(originalName);
        if (updated == original)
            return original;

        return updated;
    }
}
