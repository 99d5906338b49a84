namespace GooglePlayGames.BasicApi.Quests
{
  /// <summary>
  /// Status codes for when a Quest milestone is claimed.
  /// </summary>
  public enum QuestClaimMilestoneStatus
  {
    /// <summary>
    /// The quest milestone is claimed.
    /// </summary>
    Success,
    /// <summary>
    /// The quest milestone wasn't claimed because of bad input to the method.
    /// </summary>
    BadInput,
    /// <summary>
    /// The quest milestone wasn't claimed because of an internal error.
    /// </summary>
    InternalError,
    /// <summary>
    /// The quest milestone wasn't claimed because the application
    ///  is not authorized to claim it.
    /// </summary>
    NotAuthorized,
    /// <summary>
    /// The quest milestone wasn't claimed because we couldn't connect to
    /// services.
    /// </summary>
    Timeout,
    /// <summary>
    /// The quest milestone wasn't claimed because it was already claimed.
    /// </summary>
    MilestoneAlreadyClaimed,
    /// <summary>
    /// The client requested to claim a quest milestone in an illegal
    /// state.
    /// </summary>
    MilestoneClaimFailed
  };
}
