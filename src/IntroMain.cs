using UnityEngine;
using System.Collections;

using Wizards;

public class IntroMain : MonoBehaviour
{
    public UITexture SplashTex;
    bool SkipSplash;

	// Use this for initialization
	void Start ()
    {
        Analytics.InitAnalytics();
		
        StartCoroutine(ShowSplash());
	}
    
    void OnClick()
    {
        SkipSplash = true;
    }

    IEnumerator ShowSplash()
    {
        // The splash stays for up to 2 seconds, or less if clicked.
        float SplashExitTime = Time.time + 2f;

        // Show splash while in intro and still not skipping
        while (!SkipSplash && (Time.time < SplashExitTime))
        {
            yield return null;
        }

        // Loads the main menu whether the splash timed out or was skipped.
        Application.LoadLevel("MainMenu");
    }
}
