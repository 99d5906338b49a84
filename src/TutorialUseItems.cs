using UnityEngine;
using System.Collections;

public class TutorialUseItems : MonoBehaviour
{
	public InventoryItem InventoryItem;
	private InventoryItem InvItem;
	public string SendMessageOnComplete;
	public GameObject MessageReceiver;
	public int CountToUse;
	public bool IsHealth;
	public bool IsMana;
	
	private void Start()
	{
		InvItem = Game.Instance.GetInventoryItem(InventoryItem.UID);
	}
	
	private void OnEnable()
	{
		StartCoroutine(CheckStatus());
	}
	
	private IEnumerator CheckStatus()
	{
		while(!Game.HasInstance) // wait until game is initialised
			yield return null;
		
		// This loop yields each frame, retrying until the item exists.
		while(!InvItem)
		{
			InvItem = Game.Instance.GetInventoryItem(InventoryItem.UID); // wait until items are initialised
			if(!InvItem)
				yield return null;
		}		
		var InvItemStartCount = InvItem.ItemCount;

		yield return null; // stall a frame to avoid false positives
		
		// determine when the user has used the item
		if(IsHealth)
		{
			var Count = 0;
			// Gives up to 100 frames for health to drop below full before looking for item use.
			while(Game.Instance.HealthPct == 1 && Count < 100) // wait until health an't full
			{
				Count++;
				yield return null;
			}
			// Ends once CountToUse items are gone or health is full again; for example 5 owned and
			// CountToUse 2 waits for 3.
			while(InvItem.ItemCount > InvItemStartCount - CountToUse && Game.Instance.HealthPct < 1) // wait until items are used
				yield return null;
		}
		else if(IsMana)
		{
			var Count = 0;
			while(Game.Instance.ManaPct == 1 && Count < 100) // wait until mana an't full
			{
				Count++;
				yield return null;
			}
			while(InvItem.ItemCount > InvItemStartCount - CountToUse && Game.Instance.ManaPct < 1) // wait until items are used
				yield return null;
		}
		else 
		{
			// Neither health nor mana is set, so the step waits for items to be gained instead; 5
			// owned and CountToUse 2 waits for 7.
			while(InvItem.ItemCount < InvItemStartCount + CountToUse) // wait until items are added
				yield return null;
		}
		
		var TutEvent = MessageReceiver.GetComponent<TutorialEvent>();
		if(TutEvent)
		{
			TutEvent.TutorialCompletedMessage(SendMessageOnComplete);
		}
		else
		{
			// Unlike the market step, this SendMessage needs a receiver.
			MessageReceiver.SendMessage(SendMessageOnComplete);
		}
		
		gameObject.SetActive(false);
	}
}
