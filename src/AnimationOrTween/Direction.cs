namespace AnimationOrTween
{
  /// <summary>
  /// Whether the tween is set to being forward (from) or backward (to).
  /// </summary>

  public enum Direction
  {
    /// <summary>
    /// Sign gives the playback direction; zero toggles the current one.
    /// </summary>
    Reverse = -1,
    Toggle = 0,
    Forward = 1,
  }
}
