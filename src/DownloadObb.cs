using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#if UNITY_ANDROID
public class DownloadObb : MonoBehaviour
{
	IEnumerator Start()
	{
		if (GooglePlayDownloader.RunningOnAndroid())
		{
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			
			// Do nothing and exit...
			if (expPath == null)
			{
				Debug.Log("External storage is not available!");
				yield break;
			}
			
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			if (mainPath == null)
			{
				yield return StartCoroutine(GooglePlayDownloader.FetchOBBSync());
			}
		}
		
		yield return null;
		
		Application.LoadLevel("IntroMain");
	}
}
#else
public class DownloadObb : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return null;
		
		Application.LoadLevel("IntroMain");
	}
}
#endif
