namespace AnimationOrTween
{
  /// <summary>
  /// What to do when the UITweener finishes.
  /// </summary>

  public enum DisableCondition
  {
    /// <summary>
    /// Signs match Direction, picking which finished direction disables the object.
    /// </summary>
    DisableAfterReverse = -1,
    DoNotDisable = 0,
    DisableAfterForward = 1,
  }
}
