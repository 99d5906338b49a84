/// <summary>
/// Operations to use in comparisons with variables, constants etc.
/// </summary>
public enum BuffConditionOP
{
  /// <summary>
  /// None is value zero, so unset fields default to it.
  /// </summary>
  None,
  Equal,
  NotEqual,
  LessThan,
  LessThanEqual,
  GreaterThan,
  GreaterThanEqual
}
