namespace GooglePlayGames.BasicApi.SavedGame
{
  #region Callbacks

  /// <summary>
  /// Callback for resolving conflicts for saved game snapshots.  Conflicts
  /// are caused when updatess happen on the same device that are
  /// incompatible or non-linear.
  /// </summary>
  /// <param name="resolver">The object to use to resolve the conflict.</param>
  /// <param name="original">The conflicting metadata representing
  /// the version of the saved game that has been stored on the server.</param>
  /// <param name="originalData">The data for the conflicting
  /// metadata.</param>
  /// <param name="unmerged">The metadata representing the device local
  /// saved game snapshot.</param>
  /// <param name="unmergedData">The data for the device local
  /// snapshot.</param>
  /// <remarks>When resolving a conflict, pick one of the metadata instances
  /// and pass it to the  <see cref="IConflictResolver.ChooseMetadata"/>
  /// method.
  /// </remarks>
  public delegate void ConflictCallback(IConflictResolver resolver,
    ISavedGameMetadata original,
    byte[] originalData,
    ISavedGameMetadata unmerged,
    byte[] unmergedData);

  /// <summary>
  /// Interface for resolving saved game metadata conflicts.
  /// </summary>
  public interface IConflictResolver
  {
    /// <summary>
    /// When saving a game it is possible for metadata (and thus snapshot data)
    /// to be in conflict with the remote version.  In this case a resolution must be
    /// chosen, which may require merging the data between the two versions (determined
    /// by the client) or simply picking one of the versions.
    /// </summary>
    /// <param name="chosenMetadata">The metadata to use when resolving
    /// the conflict.</param>
    void ChooseMetadata(ISavedGameMetadata chosenMetadata);
  }

  #endregion

  #region Enums
  /// <summary>
  /// Conflict resolution strategies for saved games.
  /// </summary>
  public enum ConflictResolutionStrategy
  {
    /// <summary>
    /// In case of a conflict, always pick the entry with the longest playing
    /// time.
    /// </summary>
    UseLongestPlaytime,

    /// <summary>
    /// In case of a conflict, always use the remote version.
    /// </summary>
    UseOriginal,

    /// <summary>
    /// In case of a conflict, always use the current device version.
    /// </summary>
    UseUnmerged
  }

  #endregion
}
