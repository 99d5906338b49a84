/*
 * Registers itself as its EnemyAI's attack. After the enemy's damage delay, a surviving enemy
 * either clears the player's most-used spell slot or swaps in a different spell. The swap needs
 * more owned spells than slots in use and a coin flip, and replaces that slot's spell with the
 * least-cast spell that is not in a slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent( typeof( EnemyAI ) )]
public class AttackTornado : MonoBehaviour
{
	private EnemyAI Enemy;
	
	// Use this for initialization
	void Start()
	{
		Enemy = GetComponent<EnemyAI>();
		if( Enemy )
		{
			Enemy.AttackComponent = this;
		}
	}
	
	void OnAttack()
	{
		Enemy.PlayAttackEffects();
		StartCoroutine( SpawnTornado( Game.Instance.PlayerObject ) );
	}
	
	private IEnumerator SpawnTornado( GameObject Target )
	{
		if( Game.Instance.EnragedByDefault || Game.Instance.TeleportStarted || Enemy.Enraged )
		{
			Enemy.StartCoroutine( Enemy.PlayDamageEffects( Enemy.AttackDamageDelay * Enemy.EnrageAnimMult ) );
			yield return new WaitForSeconds( Enemy.AttackDamageDelay * Enemy.EnrageAnimMult );
		}
		else
		{
			Enemy.StartCoroutine( Enemy.PlayDamageEffects( Enemy.AttackDamageDelay ) );
			yield return new WaitForSeconds( Enemy.AttackDamageDelay );
		}

		if( Enemy.Health > 0 )
		{
			bool CanSwap = Game.Instance.Spells.Count > Game.Instance.GetSpellSlotsInUse();
			// Random.Range with int bounds yields 0 to 99, and testing the low bit gives an even
			// split of 50 odd values out of 100.
			bool ShouldSwap = ( Random.Range( 0, 100 ) & 1 ) != 0;
			if( CanSwap && ShouldSwap )
			{
				SwapSpellSlot();
			}
			else
			{
				RemoveSpellSlot();
			}
		}
	}

	private void RemoveSpellSlot()
	{
		Game.Instance.ClearSpellSlot( Game.Instance.GetMostUsedSpellSlotID(), true );
	}

	private void SwapSpellSlot()
	{
		// Figure out the least used spell that's in our inventory...
		List<Spell> SpellList = new List<Spell>( Game.Instance.Spells.Values );
		SpellList.Sort( delegate( Spell a, Spell b ) { return a.CastCount.CompareTo( b.CastCount ); } );
		Spell SpellToSwapIn = null;
		for( int i = 0; i < SpellList.Count; ++i )
		{
			// Only want to swap in spells if they're not currently being used by the player...
			if( SpellList[i] && SpellList[i].SlotID == -1 )
			{
				// The list is already sorted by CastCount, so the first unslotted spell wins. The
				// strict comparison keeps the earliest one on ties.
				if( !SpellToSwapIn || SpellList[i].CastCount < SpellToSwapIn.CastCount )
				{
					SpellToSwapIn = SpellList[i];
				}
			}
		}

		// Clear out this slot, and swap in the new spell...
		int MostUsedID = Game.Instance.GetMostUsedSpellSlotID();
		// Does nothing when no unslotted spell exists or the most-used slot ID comes back as -1.
		if( SpellToSwapIn && MostUsedID != -1 )
		{
			Game.Instance.ClearSpellSlot( MostUsedID, true );
			Game.Instance.TryPlaceSpellInSlot( SpellToSwapIn );
		}
	}
}
