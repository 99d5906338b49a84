/*
 * Spins the object about its local up axis at RotationSpeed degrees per second. It can start at a
 * random angle and can use real time, which keeps it turning while Time.timeScale is zero.
 */
using UnityEngine;

public class RotationRate : MonoBehaviour {

	public float RotationSpeed = 30;
	public bool UseRealTime; 
	public bool RandomStart;
	private float LastRealTime;
	// Use this for initialization
	void Start () {
		LastRealTime = Time.realtimeSinceStartup;

		if(RandomStart)
		{
			transform.Rotate (Vector3.up * Random.value * 360.0f);
		}
	}
	
	// Update is called once per frame
	void Update () {
		transform.Rotate(Vector3.up * GetDeltaTime() * RotationSpeed);
	}
	float GetDeltaTime()
	{
		if(UseRealTime)
		{
			// Real-time delta is the time between calls, so LastRealTime is reset on each call.
			// Start seeds it so the first delta stays small.
			float Delta =  Time.realtimeSinceStartup - LastRealTime;
			LastRealTime = Time.realtimeSinceStartup;
			return Delta;

		}
		else
		{
			return Time.deltaTime;
		}



	}
}
