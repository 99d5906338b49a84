/// <summary>
/// Lists the categories of newly unlocked information, with None for none.
/// </summary>
public enum NewInfoType
{
  None,
  Enemy,
  Spell,
  Item,
  Equip,
  Castle,
  Journal
}
