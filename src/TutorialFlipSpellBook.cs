/*
 * When enabled, waits each frame until the active menu page object is named "Spells", then turns
 * it to FlipToSpell's page. Update deactivates this object once the flip is done or the owning
 * tutorial group is completed.
 */
using UnityEngine;
using System.Collections;

public class TutorialFlipSpellBook : MonoBehaviour
{
	public TutorialGroup TutorialGroup;
	public Spell FlipToSpell;
	private string SubPageName = "Spells";
	private bool PagesFlipped = false;
	
	private void OnEnable()
	{
		StartCoroutine(DoPageFlip());
	}
	
	private void Update()
	{
		if(TutorialGroup && TutorialGroup.TutorialCompleted || PagesFlipped)
		{
			gameObject.SetActive(false);
		}
	}
		
	private IEnumerator DoPageFlip()
	{
		var start = Time.realtimeSinceStartup;
		while(Game.Instance == null || Game.Instance.ActiveMenuPageUI == null || Game.Instance.ActiveMenuPageUI.gameObject.name.ToString() != SubPageName)
		   yield return null;
		
		if(Game.Instance && Game.Instance.ActiveMenuPageUI != null)
		{
			Game.Instance.ActiveMenuPageUI.GoToSpellPage(FlipToSpell);
		}
		PagesFlipped = true;
	}
}
