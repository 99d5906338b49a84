/// <summary>
/// Lists the stats a buff condition can compare, measured as percentages.
/// </summary>
public enum BuffConditionStat
{
  None,
  HealthPct,
  ManaPct
}
