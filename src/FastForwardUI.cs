/*
 * Cycles the game speed on each click of one button, doubling Time.timeScale and showing one more
 * speed sprite each time.
 */
using UnityEngine;


public class FastForwardUI : MonoBehaviour
{
	public GameObject FastForwardButton;
	public GameObject DoubleSprite;
	public GameObject QuadSprite;
	public GameObject OctoSprite;
	
	private float OrigTimeScale;
	private float TimeScale = 1.0f;
	
	
	// Use this for initialization
	void Awake ()
	{
		OrigTimeScale = Time.timeScale;
	}
	
	void Start () 
	{
		UIEventListener.Get( FastForwardButton ).onClick += OnFFClick;
	}
	
	void OnFFClick( GameObject GameObj )
	{
		// With a starting scale of 1 the limit is 5, so clicks give 2, 4 and 8; at 8 the check
		// fails and the next click resets to 1 and hides all three sprites.
		if (Time.timeScale < OrigTimeScale*4 + 1)
	    {
			Time.timeScale += Time.timeScale;
			if (!DoubleSprite.activeSelf)
	        {
				DoubleSprite.SetActive(true);
			}
			else if (!QuadSprite.activeSelf)
	        {
				QuadSprite.SetActive(true);
				
			}
			else if (!OctoSprite.activeSelf)
	        {
				OctoSprite.SetActive(true);
			}
		}
		else
	    {
			Time.timeScale = OrigTimeScale;
			DoubleSprite.SetActive(false);
			QuadSprite.SetActive(false);
			OctoSprite.SetActive(false);
		}
	}
}
