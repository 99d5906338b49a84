using UnityEngine;

public class TutorialSetHealthMana : MonoBehaviour
{
	public float HealthPercent; //% to modify or reset health to, only use if want to reset HP
	public float ManaPercent; //% to modify or reset mana to, only use if want to reset mana
	
	public float SubtractHealthAmount; //Amt to modify or reset health to, only use if want to reset HP
	public float SubtractManaAmount; //Amt to modify or reset mana to, only use if want to reset mana
	
	private void Start()
	{
		// health percent trumps amount, you can only use one of these, %s or amounts
		if(HealthPercent > 0)
		{
			// This percent is taken away from current health as damage; for example 0.5 of 80
			// health deals 40.
			Game.Instance.PlayerTakeDamage(Game.MakeDamageInfo((int)(Game.Instance.Health * HealthPercent), this, Game.DeathType.Fall), true);
		}
		else if(SubtractHealthAmount > 0)
		{
			Game.Instance.PlayerTakeDamage(Game.MakeDamageInfo((int)SubtractHealthAmount, this, Game.DeathType.Fall), true);
		}
			
		if(ManaPercent > 0)
		{
			// Mana is set to this percent of current mana; for example 0.25 of 40 gives 10.
			Game.Instance.TutorialSetMana((int)(Game.Instance.ManaCur * ManaPercent));
		}
		else if(SubtractManaAmount > 0)
		{
			// No floor is applied, so the result can fall below zero.
			Game.Instance.TutorialSetMana((int)(Game.Instance.ManaCur - SubtractManaAmount));
		}
	}
}
