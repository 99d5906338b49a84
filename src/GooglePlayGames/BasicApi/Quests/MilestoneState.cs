namespace GooglePlayGames.BasicApi.Quests
{
  /// <summary>
  /// The state of a milestone.
  /// </summary>
  public enum MilestoneState
  {
    /// <summary>
    /// Milestone cannot be achieved because quest hasn't been accepted yet.
    /// </summary>
    NotStarted = 1,

    /// <summary>
    /// Milestone not completed and cannot be claimed.
    /// </summary>
    NotCompleted = 2,

    /// <summary>
    /// Milestone completed but not claimed.
    /// </summary>
    CompletedNotClaimed = 3,

    /// <summary>
    /// Milestone completed and claimed.
    /// </summary>
    Claimed = 4
  };
}
