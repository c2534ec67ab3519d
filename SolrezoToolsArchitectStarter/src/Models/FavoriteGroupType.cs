namespace Solrezo.Tools.ArchitectStarter.Models
{

  /// <summary>
  /// Enum values of the favorite account group type
  /// </summary>
  public enum FavoriteGroupType
  {

    /// <summary>
    /// Indicates that the group is not a favorite group
    /// </summary>
    Default = 0,

    /// <summary>
    /// Indicates that the group includes all available favorite accounts that are not curently used by the search filter.
    /// </summary>
    OtherAvailable = 1,

    /// <summary>
    /// Indicates that the group includes all favorite account that are no longer available by filter, e.g. the local progress repository does not have user entry.
    /// </summary>
    NoLongerAvailable = 2

  }


}
