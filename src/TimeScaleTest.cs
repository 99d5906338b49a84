/*
 * Forces Time.timeScale to TimeScale while enabled and restores the value captured in Awake when
 * disabled.
 */
using UnityEngine;

public class TimeScaleTest : MonoBehaviour
{
	public float TimeScale = 0;
	private float TimeScaleOriginal = 0;

	private void Awake()
	{
		TimeScaleOriginal = Time.timeScale;
	}

	private void OnEnable()
	{
		Time.timeScale = TimeScale;
	}

	private void OnDisable()
	{
		Time.timeScale = TimeScaleOriginal;
	}
}
