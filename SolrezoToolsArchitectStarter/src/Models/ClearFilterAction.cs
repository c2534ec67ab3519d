using System;

namespace Solrezo.Tools.ArchitectStarter.Models
{

  /// <summary>
  /// List of enum values that can be used to clear filters.
  /// Enum values can be used in a combination, because its a Flaggs enumerator
  /// </summary>
  [Flags]
  public enum ClearFilterAction
  {

    /// <summary>
    /// Will clear phyisical version filter.
    /// </summary>
    VERSION = 1,

    /// <summary>
    /// Will clear appserver filter.
    /// </summary>
    APPSERVER = 2,

    /// <summary>
    /// Will clear username filter
    /// </summary>
    USERNAME = 4,

    /// <summary>
    /// A alias group to clear all filters combined
    /// </summary>
    ALL = VERSION | APPSERVER | USERNAME

  }

}
