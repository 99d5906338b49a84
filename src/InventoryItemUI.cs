/*
 * A slot that shows an inventory item's icon, its count and a cooldown fill. It listens to the
 * game's item-used and item-pickup events and refreshes only when the event's item is the one
 * shown here. A coroutine copies CooldownPct into Cooldown.fillAmount each frame until the
 * cooldown ends, then clears the fill.
 */
using UnityEngine;
using System;
using System.Collections;

public class InventoryItemUI : MonoBehaviour
{
	public UISprite Cooldown;
	public UISprite Icon;
	public UILabel Label;

	public InventoryItem InvItem { get; private set; }
	private void Start()
	{
		Game.Instance.OnItemUsed += new Action<InventoryItem>(OnItemUsed);
		Game.Instance.OnItemPickup += new Action<InventoryItem>(OnItemPickup);
		
		StartCoroutine(UpdateCooldown());
    }

	private void OnDestroy()
	{
		if ( Game.Instance != null )
		{
			// A new delegate for the same method and target compares equal to the one added in
			// Start, so this removes that subscription.
			Game.Instance.OnItemUsed -= new Action<InventoryItem>(OnItemUsed);
			Game.Instance.OnItemPickup -= new Action<InventoryItem>(OnItemPickup);
		}
	}

	private void OnItemUsed(InventoryItem Item)
	{
		if ( Item == InvItem )
		{
			// Re-setting the same item re-reads the count and restarts the cooldown display.
			SetInvItem(InvItem);
		}
	}

	private void OnItemPickup(InventoryItem Item)
	{
		if ( Item == InvItem )
		{
			SetInvItem(InvItem);
		}
	}

	public void SetInvItem( InventoryItem Item )
	{
		InvItem = Item;

		if ( InvItem )
		{
			Icon.spriteName = InvItem.ItemIcon;
			Icon.MakePixelPerfect();

			Label.text = InvItem.ItemCount.ToString();

			Icon.enabled = true;
			Label.enabled = true;
		}
		else
		{
			Icon.enabled = false;
			Label.enabled = false;
        }

		// Unity cannot start a coroutine on an inactive object, so the cooldown display is only
		// restarted while active.
		if ( gameObject.activeInHierarchy )
		{
			StartCoroutine(UpdateCooldown());
		}
    }

	private IEnumerator UpdateCooldown()
	{
		if ( Cooldown )
		{
			while ( InvItem && InvItem.CooldownActive )
			{
				Cooldown.fillAmount = InvItem.CooldownPct;
				yield return null;
			}
		
			// Reached once the cooldown ends, the item is cleared, or no cooldown was active, so
			// the fill always ends at zero.
			Cooldown.fillAmount = 0.0f;
		}
   }
}
