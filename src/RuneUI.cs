/*
 * Shows rune progress for one map. Child sprites, sorted by name, get the map's rune artwork and
 * are shown for unlocked runes; the first is always visible, and a label shows the count out of
 * seven. Enabling or clicking refreshes the description and starts a coroutine. It fades the text
 * in, holds it for the optional TweenColor's duration, then fades it out. The Pulsing flag stops a
 * second pulse from running alongside.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class RuneUI : MonoBehaviour
{
	public string MapName;

	/// <summary>
	/// Index 0 is the ghost outline and indices 1 to 7 are the rune pieces, matched to children by
	/// sorted order.
	/// </summary>
	private string[] DarkRuneSprites = new string[]{
		"RuneGhostDF",
		"RuneDF1",
		"RuneDF2",
		"RuneDF3",
		"RuneDF4",
		"RuneDF5",
		"RuneDF6",
		"RuneDF7",
	};
	private string[] SnowRuneSprites = new string[]{
		"RuneGhostSF",
		"RuneSF1",
		"RuneSF2",
		"RuneSF3",
		"RuneSF4",
		"RuneSF5",
		"RuneSF6",
		"RuneSF7",
	};
	private System.Collections.Generic.List<UISprite> RuneList;
	public UILabel RuneAmountLabel;
	public UILabel RuneDescription;
	public Color DescriptionGlowColor;
	private bool Pulsing = false;

	void Start()
	{
		// Sorting by name fixes child order, so child i gets sprite i.
		RuneList		= new System.Collections.Generic.List<UISprite>(GetComponentsInChildren<UISprite>());
		RuneList.Sort((A, B) => { return A.name.CompareTo(B.name); });
		
		UpdateRuneStage();
		UpdateDescription();
	}
	
	void OnEnable()
	{
		// RuneList is null until Start, and on first activation OnEnable runs before Start, so
		// Start does the first stage update.
		if (RuneList != null)
			UpdateRuneStage();

		DisplayRuneStatus();
	}
	
	void OnDisable()
	{
		DisableDescriptionPulse();
	}
	
	private void UpdateRuneStage()
	{
		int NumRunes				= GameSave.Instance.GetNumRunes(MapName);
		string[] RuneSprites		= MapName == "SnowForest" ? SnowRuneSprites : DarkRuneSprites;
		
		for (int Index = 0; Index < RuneList.Count; Index++)
		{
			RuneList[Index].alpha = 1;
			RuneList[Index].spriteName = RuneSprites[Index];
			RuneList[Index].gameObject.SetActive(GameSave.Instance.IsRuneUnlocked(MapName, Index - 1));
			RuneList[Index].MakePixelPerfect();
		}
		
		RuneAmountLabel.text = string.Format("{0}/7", NumRunes);
		RuneList[0].gameObject.SetActive(true);
	}
	
	void OnClick()
	{
		DisplayRuneStatus();
	}
	
	public void DisplayRuneStatus()
	{
		if (RuneDescription)
		{
			UpdateDescription();
			StartCoroutine(PulsateDescription());
		}
	}
	
	private void UpdateDescription()
	{
		if (RuneDescription)
		{
			RuneDescription.text 	= GetRuneDescriptionText();
		}
	}
	
	private IEnumerator PulsateDescription()
	{
		yield return null;
		
		// A pulse already running makes the new one exit, although the text was already updated.
		if (Pulsing)
			yield break;
		
		Pulsing = true;
		RuneDescription.color	= DescriptionGlowColor;
		RuneDescription.alpha	= 0;
		
		while (RuneDescription.alpha < 1)
		{
			// MoveTowards by deltaTime makes each fade take about one second.
			RuneDescription.alpha = Mathf.MoveTowards(RuneDescription.alpha, 1, Time.deltaTime);
			yield return null;
		}
		
		TweenColor Tweeny = RuneDescription.GetComponent<TweenColor>();
		if (Tweeny)
		{
			Tweeny.from				= DescriptionGlowColor;
			Tweeny.Play(true);
			Tweeny.enabled			= true;
			Tweeny.Reset();
			
			// The hold uses real time, so it keeps running while time is scaled or paused.
			float StartTime			= Time.realtimeSinceStartup;
			
			while (Time.realtimeSinceStartup < StartTime + Tweeny.duration)
				yield return null;
		}
		
		while (RuneDescription.alpha > 0)
		{
			RuneDescription.alpha = Mathf.MoveTowards(RuneDescription.alpha, 0, Time.deltaTime);
			yield return null;
		}
		
		Pulsing					= false;
	}
	
	/// <summary>
	/// Resetting Pulsing stops a pulse cut short by deactivation from leaving the flag set and
	/// blocking later pulses.
	/// </summary>
	private void DisableDescriptionPulse()
	{
		if (RuneDescription)
			RuneDescription.alpha	= 0;
		
		Pulsing						= false;
	}
	
	private string GetRuneDescriptionText()
	{
		int NumRunes				= GameSave.Instance.GetNumRunes(MapName);
		int MaxRunes				= 7;
		
		// E.g. 4 runes gives "Collect 3 more…", 6 gives the final-piece text, and 7 or more gives
		// the completion text.
		if (NumRunes < (MaxRunes))
		{
			if ((MaxRunes - NumRunes) > 1)
				return ("Collect " +  (MaxRunes - NumRunes).ToString() + " more rune pieces to unlock Molten Mountains!");
			else
				return ("Collect the final rune piece to unlock Molten Mountains!");
		}
		else
			return ("Rune complete! Molten Mountains unlocked!");
	}
}
