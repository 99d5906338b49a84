namespace GooglePlayGames.BasicApi.SavedGame
{
  /// <summary>
  /// Status values for opening a saved game, resolving a conflict or
  /// committing a snapshot.
  /// </summary>
  public enum SavedGameRequestStatus
  {
    /// <summary>
    /// The update succeeded.
    /// </summary>
    Success = 1,

    /// <summary>
    /// The update timed out.
    /// </summary>
    TimeoutError = -1,

    /// <summary>
    /// There was an internal error trying to perform
    /// the update.
    /// </summary>
    InternalError = -2,

    /// <summary>
    /// The client couldn't be authorized to perform
    /// the update.
    /// </summary>
    AuthenticationError = -3,

    /// <summary>
    /// The request was illegitimate.
    /// </summary>
    BadInputError = -4
  }

  /// <summary>
  /// Possible results of saved game UI selection
  /// (<see cref="ISavedGameClient.ShowSelectSavedGameUI"/>)
  /// </summary>
  public enum SelectUIStatus
  {
    /// <summary>
    /// The user selected an existing saved game or made a new saved game.
    /// </summary>
    SavedGameSelected = 1,

    /// <summary>
    /// The user closed the UI.
    /// </summary>
    UserClosedUI = 2,

    /// <summary>
    /// There was an internal error trying to perform
    /// the operation operation.
    /// </summary>
    InternalError = -1,

    /// <summary>
    /// The operation timed out.
    /// </summary>
    TimeoutError = -2,

    /// <summary>
    /// The client couldn't be authorized to display the UI.
    /// </summary>
    AuthenticationError = -3,

    /// <summary>
    /// The request was illegitimate.
    /// </summary>
    BadInputError = -4
  }
}
