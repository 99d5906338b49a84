/*
 * Connects game logic to the HUD and registers itself as Game.Instance.SpellMan in Start, which
 * other code depends on. It holds the overlay and prefab references, shows the glyph of the spell
 * being cast and restarts its scale and alpha tweens, and hides the glyph again. ShowEnemyInfo
 * waits half a second, shows only the info card for one enemy type and pauses the game. Closing
 * that card resumes play. Buff sprites can also be removed from the buff grid, which is then laid
 * out again.
 */
using UnityEngine;
using System.Collections;


// ================= SpellManager  Interface to UI BEGIN ================= 
public class SpellManager : MonoBehaviour
{
	// Glyph being cast, or displayed glyph
	public UISprite			SpellGlyph;

	// Unlock overlay voice-over glyphs
	public GameObject		UnlockGlyph;
	public GameObject		UnlockGlyphB;
	public GameObject		UnlockGlyphC;
	
	// Unlock overlay view
	public GameObject		UnlockLevel;
 	public GameObject		UnlockSpellSlot;
	public GameObject		UnlockWeapon;
	public GameObject		UnlockKillstreak;
	
	// Object prefabs
	public GameObject		HealthBarUI;
	public GameObject		ManaUsedUI;
	public GameObject		FloatTextUI;
	public GameObject		FloatKillstreakTextUI;
	public GameObject		FloatingNameUI;
	public GameObject		FloatingWizardTextUI;
	public GameObject		FloatCriticalTextUI;
	public GameObject		SpellTextUI;
	public GameObject		PauseUI;
	public GameObject		EnemiesUI;
	public	UIGrid			BuffGrid;
							

	// Use this for initialization
	void Start()
	{
		// MUST HAVE!
		Game.Instance.SpellMan = this;
	}
	
	public void PauseGame()		{ Game.Instance.SetPaused(true, gameObject); }
	public void UnPauseGame()	{ Game.Instance.SetPaused(false, gameObject); }

	public void ShowSpellGlyph(Spell InSpell)
	{ 
		if (InSpell && SpellGlyph)
		{
			//	Sprite comes from Spellbook atlas
			SpellGlyph.spriteName = InSpell.SpellStrokeIcon;

			// The tweens are played, reset and played again so the glyph animation starts over on
			// each call, even if it was still running.
			SpellGlyph.GetComponent<TweenScale>().Play(true);
			SpellGlyph.GetComponent<TweenAlpha>().Play(true);
			SpellGlyph.GetComponent<TweenScale>().Reset ();
			SpellGlyph.GetComponent<TweenAlpha>().Reset ();
			SpellGlyph.GetComponent<TweenScale>().Play(true);
			SpellGlyph.GetComponent<TweenAlpha>().Play(true);
			SpellGlyph.gameObject.SetActive(true);
		}
	}
	
	public void HideSpellGlyph()
	{
		if ( SpellGlyph )
		{
			SpellGlyph.gameObject.SetActive(false);
		}

		// Selection is cleared only when no target is selected, so a picked target survives the
		// glyph being hidden.
		if (Game.Instance.SelectedTarget == null) {
			Game.Instance.ClearSelection();
		}

	}
	
	public void ShowEnemyInfo(EnemyAI.EnemyType Type)
	{
		StartCoroutine(DoEnemyInfo(Type, 0.5f));
	}

	/// <summary>
	/// Runs as a coroutine, so the card appears Delay seconds after the call; the game is paused
	/// whenever EnemiesUI exists, even if no card matches Type.
	/// </summary>
	IEnumerator		DoEnemyInfo(EnemyAI.EnemyType Type, float Delay)
	{
		yield return new WaitForSeconds(Delay);

		if (EnemiesUI)
		{
			// Loop through all children and show only the matching info card
			foreach (Transform ChildTrans in EnemiesUI.transform)
			{
				InfoCardUI Info = ChildTrans.GetComponent<InfoCardUI>();
				if (Info)
				{
					if (Info.EnemyType == Type)
					{
						if (Info.ButtonClose)
						{
							// The handler removes itself on click, so showing the card again does
							// not stack subscriptions.
							UIEventListener.Get(Info.ButtonClose).onClick += OnCloseEnemyInfo;
						}
						Info.gameObject.SetActive(true);
  						EnemiesUI.SetActive(true);
					}
					else
					{
						Info.gameObject.SetActive(false);
					}
				}
			}
			PauseGame();
		}
	}
	
	/// <summary>
	/// GameObj is the clicked close button, which is why it is also the object the handler is
	/// removed from.
	/// </summary>
	void OnCloseEnemyInfo(GameObject GameObj)
	{
		UIEventListener.Get(GameObj).onClick -= OnCloseEnemyInfo;
		if (EnemiesUI)
		{
			EnemiesUI.SetActive(false);
		}
		UnPauseGame();
	}
	
	// Buffs & Debuffs
	
	public UISprite			AddBuffSprite(string SpriteName)
	{
		return null;
	}
	

	public void				RemBuffSprite(UISprite RemSprite)
	{
		// Sprites not parented to BuffGrid are ignored; detaching first keeps Reposition from
		// laying out the sprite, since Destroy takes effect only at the end of the frame.
		if (RemSprite && RemSprite.transform.parent == BuffGrid.transform)
		{
			RemSprite.transform.parent = null;
  			Destroy(RemSprite.gameObject);
			BuffGrid.Reposition();
		}
	}	
}
