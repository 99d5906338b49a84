/*
 * Stays alive for three seconds, setting Enraged on every EnemyAI whose collider enters its
 * trigger during that time, then destroys itself.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class EnrageAOE : MonoBehaviour {
	// Use this for initialization
	private void Start () {
		StartCoroutine(SelfDestruct());
	}

	private void OnTriggerEnter(Collider Other){
		if (Other.GetComponent<EnemyAI>()){
			EnemyAI AI = Other.GetComponent<EnemyAI>();
			AI.Enraged = true;
		}
	}

	private IEnumerator SelfDestruct(){
		yield return new WaitForSeconds(3.0f);
		Destroy(gameObject);
	}

}
