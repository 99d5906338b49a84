// Stand-in for Audio Toolkit (ClockStone audio plug-in): plays nothing; keeps category volumes; each sound is an
// AudioObject that reports itself playing for DefaultLength seconds of real engine time (there are no clips).
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	public const float DefaultLength = 1.0f;

	static Dictionary<string, float> CategoryVolumes = new Dictionary<string, float>();
	static AudioObject Music;

	public static AudioObject Play(string AudioID)
	{
		return Play(AudioID, null);
	}

	public static AudioObject Play(string AudioID, Transform Parent)
	{
		GameObject Obj = new GameObject(AudioID);
		if (Parent)
		{
			Obj.transform.parent = Parent;
			Obj.transform.localPosition = Vector3.zero;
		}
		AudioObject Audio = Obj.AddComponent<AudioObject>();
		Audio.AudioID = AudioID;
		Audio.EndTime = Time.realtimeSinceStartup + DefaultLength;
		return Audio;
	}

	public static AudioObject PlayMusic(string AudioID)
	{
		if (Music)
		{
			Music.Stop();
		}
		Music = Play(AudioID);
		return Music;
	}

	public static bool IsPlaying(string AudioID)
	{
		foreach (AudioObject Audio in FindObjectsOfType(typeof(AudioObject)))
		{
			if (Audio.AudioID == AudioID && Audio.IsPlaying())
			{
				return true;
			}
		}
		return false;
	}

	public static void Stop(string AudioID)
	{
		foreach (AudioObject Audio in FindObjectsOfType(typeof(AudioObject)))
		{
			if (Audio.AudioID == AudioID)
			{
				Audio.Stop();
			}
		}
	}

	public static float GetCategoryVolume(string Category)
	{
		float Volume;
		return CategoryVolumes.TryGetValue(Category, out Volume) ? Volume : 1.0f;
	}

	public static void SetCategoryVolume(string Category, float Volume)
	{
		CategoryVolumes[Category] = Volume;
	}
}
