using Solrezo.Tools.ArchitectStarter.MetaData.Models;

namespace Solrezo.Tools.ArchitectStarter.Utils;

internal class SolrezoVersionComparer : IComparer<SolrezoVersion>
{
    /// <summary>
    /// Null on either side compares as equal, as do versions that are each at least the other.
    /// </summary>
    public int Compare(SolrezoVersion? x, SolrezoVersion? y)
    {
        if (x == null || y == null)
            return 0;

        return x.IsNewerThanOrEquals(y)
            ? y.IsNewerThanOrEquals(x) ? 0 : 1
            : -1;
    }
}
