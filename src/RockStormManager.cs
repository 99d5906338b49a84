/*
 * Drops rocks for Duration seconds. A coroutine spawns one FallingRockPrefab every
 * RandomSpawnDelay seconds at a random point within Radius of this object, then spins it.
 */
using UnityEngine;
using System.Collections;

public class RockStormManager : MonoBehaviour {

	public GameObject FallingRockPrefab;
	public float Radius;
	public float Duration;
	private GameObject Rock;
	public float RandomSpawnDelay;
	// Use this for initialization
	void Start () {
		StartCoroutine(RandomSpawn());
	}

	IEnumerator RandomSpawn()
	{
		// TimeStarted holds the moment the loop stops. With a positive Duration the first rock
		// spawns at once, and a zero Duration spawns none.
		float TimeStarted = Time.time + Duration;
		while(TimeStarted > Time.time)
		{
						SpawnRock();
						yield return new WaitForSeconds(RandomSpawnDelay);
				}
    }
	
	void SpawnRock()
	{
		Vector3 RandomLoc = (Random.insideUnitSphere * Radius);
		// The offset is added to transform.position, so every rock starts 50 units above this
		// object.
		RandomLoc.y = 50;
		Rock = (GameObject)Instantiate(FallingRockPrefab, RandomLoc + transform.position, Quaternion.identity);
		// The rock spins about its own x axis, which requires the prefab to have a rigidbody.
		Rock.rigidbody.AddRelativeTorque(new Vector3(10000000f,0f,0f));
	}
}
