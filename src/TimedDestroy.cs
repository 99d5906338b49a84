/*
 * Destroys its GameObject after Delay seconds, or after one frame when Delay is not positive. It
 * can first stop all child particle systems and wait until none is alive. DestroyAfter reuses or
 * adds the component and sets its two fields.
 */
using UnityEngine;
using System.Collections;

public class TimedDestroy : MonoBehaviour
{
	public float Delay = 0;
	public bool WaitForParticles = false;

	void Start()
	{
		StartCoroutine(EndOfLife());
	}
	
	private IEnumerator EndOfLife()
	{
		if (Delay > 0)
		{
			yield return new WaitForSeconds(Delay);
		}
		else
		{
			yield return null;
		}

		if (WaitForParticles)
		{
			var ParticleSystems = GetComponentsInChildren<ParticleSystem>();
			foreach (var PS in ParticleSystems)
			{
				if (PS)
					PS.Stop();
			}

			int NumAlive = 0;
			do
			{
				NumAlive = 0;
				foreach (var PS in ParticleSystems)
				{
					if (PS && PS.IsAlive())
					{
						NumAlive++;
						// The break stops counting at the first live system, so NumAlive acts only
						// as a zero-or-one flag.
						break;
					}
				}

				yield return null;
			}
			while(NumAlive > 0);
		}

		Destroy(gameObject);
	}

	public static void DestroyAfter(GameObject GameObj, float InDelay, bool InWaitForParticles = false)
	{
		if (GameObj)
		{
			var Td = GameObj.GetComponent<TimedDestroy>();
			if (!Td)
				Td = GameObj.AddComponent<TimedDestroy>();
			if (Td)
			{
				Td.Delay = InDelay;
				Td.WaitForParticles = InWaitForParticles;
			}
		}
	}
}
