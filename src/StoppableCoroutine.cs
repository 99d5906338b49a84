/*
 * Wraps an IEnumerator so a Unity coroutine can be paused or stopped from outside. Start sets
 * Running and returns a wrapper that steps the inner enumerator, yields null frames while Paused,
 * and ends when Stop clears Running or the inner enumerator finishes. The extension method builds
 * the wrapper and starts it on a MonoBehaviour.
 */
using UnityEngine;
using System.Collections;

public class StoppableCoroutine
{
	public bool Running { get; private set; }
	protected IEnumerator Coroutine;
	public bool Paused = false;
	
	public StoppableCoroutine(IEnumerator Coroutine)
	{
		this.Coroutine = Coroutine;
	}

	public IEnumerator Start()
	{
		if (Coroutine != null)
		{
			Running = true;
			return EnumeratorWrapper();
		}

		return null;
	}

	public void Stop()
	{
		Running = false;
	}

	private IEnumerator EnumeratorWrapper()
	{
		var Enumerator = Coroutine;

		// Running is checked before each step, so Stop takes effect at the next resume, not
		// mid-step.
		while (Running)
		{
			if (Paused)
			{
				yield return null;
			}
			else if ((Enumerator != null) && Enumerator.MoveNext())
			{
				yield return Coroutine.Current;
			}
			else Running = false;
		}
	}
}

public static class StoppableCoroutineExtensions
{
	public static StoppableCoroutine StartStoppableCoroutine(this MonoBehaviour Behaviour, IEnumerator Coroutine)
	{
		if (Behaviour)
		{
			var C = new StoppableCoroutine(Coroutine);
			Behaviour.StartCoroutine(C.Start());
			return C;
		}

		return null;
	}
}
