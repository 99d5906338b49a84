namespace AnimationOrTween
{
  /// <summary>
  /// What to do when the UITweener is activated.
  /// </summary>

  public enum EnableCondition
  {
    /// <summary>
    /// EnableThenPlay activates the object first; DoNothing leaves it unchanged.
    /// </summary>
    DoNothing = 0,
    EnableThenPlay = 1,
  }
}
