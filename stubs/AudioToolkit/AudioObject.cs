// Stand-in for Audio Toolkit's AudioObject: one playing sound; it removes itself once it ends.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	internal string AudioID;
	internal float EndTime;

	public float timeUntilEnd { get { return Mathf.Max(0.0f, EndTime - Time.realtimeSinceStartup); } }

	public bool IsPlaying()
	{
		return timeUntilEnd > 0.0f;
	}

	public void Stop()
	{
		Stop(0.0f);
	}

	public void Stop(float FadeOut)
	{
		EndTime = Mathf.Min(EndTime, Time.realtimeSinceStartup + FadeOut);
	}

	void Update()
	{
		if (!IsPlaying())
		{
			Destroy(gameObject);
		}
	}
}
