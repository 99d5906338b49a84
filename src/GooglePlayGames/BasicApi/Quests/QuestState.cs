namespace GooglePlayGames.BasicApi.Quests
{
  /// <summary>
  /// State of a quest.
  /// </summary>
  public enum QuestState
  {
    /// <summary>
    /// The quest has not yet started.
    /// </summary>
    Upcoming = 1,
    /// <summary>
    /// The quest is open for notable progress.
    /// </summary>
    Open = 2,
    /// <summary>
    /// The user has accepted this quest.
    /// </summary>
    Accepted = 3,
    /// <summary>
    /// The quest has been completed.
    /// </summary>
    Completed = 4,
    /// <summary>
    /// The quest has expired.
    /// </summary>
    Expired = 5,
    /// <summary>
    /// The quest request did not succeed.
    /// </summary>
    Failed = 6
  };
}
