using System;

namespace GooglePlayGames.BasicApi.SavedGame
{

  /// <summary>
  /// Meta data describing a snapshot.  This meta data includes information about
  /// the <br/>
  /// user that recorded the snapshot and can be used to determine which
  /// snapshot is most recent.  It also includes the cover image that
  /// should be used to describe the snapshot
  /// to the user.  Cloud Save does not guarantee total ordering over
  /// all snapshots, so if two devices are synchronizing
  /// the events may be received in any order.
  /// </summary>
  public interface ISavedGameMetadata
  {
    /// <summary>
    /// True while the snapshot is open and not yet committed or closed.
    /// </summary>
    bool IsOpen { get; }
    string Filename { get; }
    string Description { get; }
    string CoverImageURL { get; }
    /// <summary>
    /// The value the UseLongestPlaytime strategy compares when resolving conflicts.
    /// </summary>
    TimeSpan TotalTimePlayed { get; }
    DateTime LastModifiedTimestamp { get; }
  };
}
