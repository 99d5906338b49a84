/*
 * Waits a tenth of a second, loads the "MiniGame_Master" scene additively, waits again and then
 * enables each tween in TweenList.
 */
using UnityEngine;
using System.Collections;

public class MiniGameLoader : MonoBehaviour 
{
	public TweenAlpha[] TweenList;


	// Use this for initialization
	IEnumerator Start()
	{
		yield return new WaitForSeconds(0.1f);
		Application.LoadLevelAdditive("MiniGame_Master");
		yield return new WaitForSeconds(0.1f);
		foreach (TweenAlpha Tween in TweenList)
		{
			Tween.enabled = true;
		}
	}
}
