/*
 * Immutable snapshot of a favorite's settings, set once through the internal constructor and
 * exposed through get-only properties. Unlike Favorite, it holds an AccountInfo rather than an
 * Account and has no Default, LastUsed or change notification.
 */
using Solrezo.Tools.ArchitectStarter.MetaData.Models;

namespace Solrezo.Tools.ArchitectStarter.Models;

class FavoriteInfo
{
    public Guid Uuid { get; }
    internal string Name { get; }
    internal ArchitectVersion ArchitectVersion { get; }
    internal ApplicationServer ApplicationServer { get; }
    internal JavaRuntime JavaRuntime { get; }
    internal string Generator { get; }
    internal bool AutoLogin { get; }
    internal AccountInfo Account { get; }
    internal double MemoryLimit { get; }
    internal bool DebugMode { get; }

    /// <summary>
    /// Each parameter maps one to one onto a property, with no checks or defaults.
    /// </summary>
    internal FavoriteInfo(Guid uuid, string name, ArchitectVersion architectVersion, ApplicationServer applicationServer, 
        JavaRuntime javaRuntime, string generator, bool autoLogin, 
        AccountInfo account, double memoryLimit, bool debugMode)
    {
        Uuid = uuid;
        Name = name;
        ArchitectVersion = architectVersion;
        ApplicationServer = applicationServer;
        JavaRuntime = javaRuntime;
        Generator = generator;
        AutoLogin = autoLogin;
        Account = account;
        MemoryLimit = memoryLimit;
        DebugMode = debugMode;
    }
}
