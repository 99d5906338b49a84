/*
 * Saves a mini-game checkpoint whenever a collider that carries a MiniGameCaravan enters this
 * trigger.
 */
using UnityEngine;

public class MiniGameCheckpoint : MonoBehaviour
{
	void OnTriggerEnter(Collider Other)
	{
		MiniGameCaravan Caravan = Other.GetComponent<MiniGameCaravan>();
		if (Caravan)
		{
			MiniGame.Instance.SaveCheckPoint();
		}
	}
}
