/*
 * Mutable application settings plus the saved accounts and favorites. Both lists start empty
 * rather than null and AutoUpdate starts true; the other values start at their type defaults.
 */
using Microsoft.Extensions.Logging;

namespace Solrezo.Tools.ArchitectStarter.Models;

public class RuntimeState
{
    public double MemoryLimit { get; set; }
    public LogLevel LoggingLevel { get; set; }
    public bool BetaChannel { get; set; }
    public ThemeMode Theme { get; set; }
    public List<Account> Accounts { get; set; } = new List<Account>();
    public List<Favorite> Favorites { get; set; } = new List<Favorite>();
    public bool AutoUpdate { get; set; } = true;
    public DateTime LastUpdateCheck { get; set; }
}
