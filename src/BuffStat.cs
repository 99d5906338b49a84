/// <summary>
/// Lists the stats and effects a buff can change; most entries are percentage modifiers, while
/// others such as Resurrect, SetOnFire and AddLootRoll are effect flags.
/// </summary>
public enum BuffStat
{
  None,
  Health,
  Mana,
  RestoreHealthPct,
  RestoreManaPct,
  RegenManaPct,
  CritChancePct,
  DamagePct,
  DamageCastlePct,
  DamageSpellPct,
  ResistDamageSpellPct,
  LifeStealPct,
  PotionHealthPct,
  ResurrectCostPct,
  SpellCostAllPct,
  SpellCostIcePct,
  SpellCooldownAllPct,
  Resurrect,
  SetOnFire,
  AddLootRoll
}
