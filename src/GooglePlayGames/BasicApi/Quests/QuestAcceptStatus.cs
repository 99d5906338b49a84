namespace GooglePlayGames.BasicApi.Quests
{
  /// <summary>
  /// Status codes for when a Quest is accepted.
  /// </summary>
  public enum QuestAcceptStatus
  {
    /// <summary>
    /// The quest was accepted.
    /// </summary>
    Success,
    /// <summary>
    /// The quest wasn't accepted because of bad input to the method.
    /// </summary>
    BadInput,
    /// <summary>
    /// The quest wasn't accepted because of an internal error.
    /// </summary>
    InternalError,
    /// <summary>
    /// The quest wasn't accepted because the application
    ///  is not authorized to accept the quest.
    /// </summary>
    NotAuthorized,
    /// <summary>
    /// The quest wasn't accepted because we couldn't connect to
    /// services.  Note that this is different from the server
    /// not responding to the quest being accepted.  If
    /// the server doesn't respond to a request, that will
    /// be the QuestNoLongerAvailable status.
    /// </summary>
    Timeout,
    /// <summary>
    /// The quest wasn't accepted because it is no longer
    /// available.
    /// </summary>
    QuestNoLongerAvailable,
    /// <summary>
    /// The quest wasn't accepted because it hasn't started.
    /// </summary>
    QuestNotStarted
  };
}
