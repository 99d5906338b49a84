using System.Collections;
using UnityEngine;

public class PlaySoundDelayed : MonoBehaviour
{
	public AudioClip Clip = null;
	public string SoundName;
	
	public float Delay = 0.0f;
	public bool IsMusic = false;
	
	private AudioObject AudioObj = null;
	
	private void OnEnable()
	{
		// Every enable starts a fresh delayed play.
		StartCoroutine(PlaySound());
	}
	
	private void OnDestroy()
	{
		//Should we kill our playing sounds?  Nothing is playing behind our menu... but maybe we want that in some menus?
		if (AudioObj != null)
		{
			AudioObj.Stop();
		}
	}
	
	private IEnumerator PlaySound()
	{
		yield return new WaitForSeconds(Delay);
		// SoundName wins, and Clip only supplies its name. Music is not kept in AudioObj, so
		// OnDestroy leaves it playing.
		if (string.IsNullOrEmpty(SoundName) == true && Clip != null)
		{
			SoundName = Clip.name;
		}	
		if (string.IsNullOrEmpty(SoundName) == false)
		{
			if (IsMusic == true)
			{
				AudioController.PlayMusic(SoundName);
			}
			else
			{
				AudioObj = AudioController.Play(SoundName, transform);
			}
		}
	}
}
