/// <summary>
/// Lists the game occurrences that can trigger (proc) a buff effect.
/// </summary>
public enum BuffProc
{
  None,
  TakeDamage,
  SpellCast,
  Death,
  EnemyTakeDamage,
  UseItem
}
