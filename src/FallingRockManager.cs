/*
 * Spawns FallingRockPrefab at a random child FallingRockSpawn point with a strong spin. One loop
 * spawns every TeleportSpawnDelay seconds while Game.Instance.TeleportStarted is set, checking
 * each frame otherwise. If RandomSpawning is set, a second loop spawns every RandomSpawnDelay
 * seconds regardless.
 */
using UnityEngine;
using System.Collections;

public class FallingRockManager : MonoBehaviour {
				
				public GameObject FallingRockPrefab;

				public bool RandomSpawning;
				public float RandomSpawnDelay;
				public float TeleportSpawnDelay;

				private FallingRockSpawn[] RockList;

				private GameObject Rock;

				private void Start(){
								RockList = GetComponentsInChildren<FallingRockSpawn>();	
																
								if(RandomSpawning){
												StartCoroutine(RandomSpawn());
								}

								StartCoroutine(TeleportSpawn());														
				}

				private IEnumerator TeleportSpawn(){
								while(true){
												if(Game.Instance.TeleportStarted){
																SpawnRock();
																yield return new WaitForSeconds(TeleportSpawnDelay);
												} else {
																yield return null;
												}
								}
				}

				private IEnumerator RandomSpawn(){
								while(true){									
												SpawnRock();
												yield return new WaitForSeconds(RandomSpawnDelay);
								}
				}

				private void SpawnRock(){
								FallingRockSpawn Spawn;
								// Integer Random.Range excludes its maximum, so the index stays
								// inside RockList.
								int SpawnIndex = Random.Range(0,RockList.Length);
								Spawn = RockList[SpawnIndex];
								Rock = (GameObject)Instantiate(FallingRockPrefab);
								Rock.transform.position = Spawn.transform.position;
								Rock.rigidbody.AddRelativeTorque(new Vector3(10000000, 0, 0));

				}
				
}
