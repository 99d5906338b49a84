/*
 * Steps a particle system by hand with real elapsed time while the game is paused, and restarts
 * normal playback once unpaused.
 */
using UnityEngine;

public class PlayParticlesWhilePaused : MonoBehaviour
{
	private ParticleSystem Particle;
	private float LastRealTime;
 
	public void Awake()
	{
		LastRealTime = Time.realtimeSinceStartup;
		Particle = gameObject.GetComponent<ParticleSystem>();
	}

	public void LateUpdate()
	{
		// Real time keeps advancing regardless of Time.timeScale.
		float DeltaTime = Time.realtimeSinceStartup - LastRealTime;
		LastRealTime = Time.realtimeSinceStartup;

		if (Game.Instance.Paused == true)
		{
			Particle.Simulate(DeltaTime, true, false);
		}
		else if (Particle.isPlaying == false)
		{
			Particle.Play();
		}
	}
}
