using Solrezo.Tools.ArchitectStarter.MetaData.Models;

namespace Solrezo.Tools.ArchitectStarter.Utils;

internal class SolrezoVersionComparer : IComparer<SolrezoVersion>
{
    /// <summary>
    /// Null on either side compares as equal. Equal versions return 1 in both directions, so the
    /// result isn't antisymmetric for equal values.
    /// </summary>
    public int Compare(SolrezoVersion? x, SolrezoVersion? y)
    {
        if (x == null || y == null)
            return 0;

        return x.IsNewerThanOrEquals(y)
            ? 1
            : -1;
    }
}
