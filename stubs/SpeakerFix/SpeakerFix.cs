// Stand-in for SpeakerFix (native plug-in that routes audio to the phone's loudspeaker): there is no device, so it only logs.
using UnityEngine;

public static class SpeakerFix
{
	public static void ForceToSpeaker()
	{
		Debug.Log("SpeakerFix: audio routed to speaker");
	}
}
