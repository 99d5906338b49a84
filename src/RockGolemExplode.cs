/*
 * Breaks a rock golem into loose physics pieces. Start registers this component as the EnemyAI's
 * attack component. Explode detaches each listed piece, gives it a gravity rigidbody and its
 * sphere collider, and moves it to the Drops layer. It then hands every piece a FadeObjectOut when
 * FadeMat is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(EnemyAI))]
public class RockGolemExplode : MonoBehaviour { 


	private EnemyAI Enemy;
	public List<GameObject> RockPieces;
	public LayerMask RockLayerMask;

	public Material FadeMat;
	public float FadeOutAfter = 3.0f;
	public float FadeOutDuration = 3.0f;
	// Use this for initialization
	void Start () 
	{
		Enemy = GetComponent<EnemyAI>();
		if(Enemy)
		{
				//Set melee's attack callback to this component
				Enemy.AttackComponent = this;	
		}
	
	}

	
	// Update is called once per frame
	void Update () {
	
	}

	public void Explode()
	{
		foreach(GameObject Piece in RockPieces)
		{
			// Unparenting first lets each piece fall on its own instead of following the golem's
			// transform.
			Piece.transform.parent = null;
			
			// AddComponent expects the piece to have no rigidbody yet, and the next lines expect
			// each piece to carry a SphereCollider.
			Rigidbody PieceRigidBody = Piece.AddComponent<Rigidbody>();
			PieceRigidBody.useGravity = true;
			PieceRigidBody.isKinematic = false;
			PieceRigidBody.drag = 0.01f;
			PieceRigidBody.angularDrag = 0.25f;
			PieceRigidBody.mass = 5.0f;

			Piece.GetComponent<SphereCollider>().enabled = true;
			Piece.layer = LayerMask.NameToLayer("Drops");
		}
		StartCoroutine(FadeObjectsOut());
	}
	IEnumerator FadeObjectsOut()
	{
		if(FadeMat)
		{
			foreach(GameObject GObj in RockPieces )
			{
				// Each piece gets its own fade component, which receives only the material. The
				// coroutine does all of this in its first frame and then yields once.
				FadeObjectOut Fade = GObj.AddComponent<FadeObjectOut>();
				Fade.FadeOut(FadeMat);
			}
		}
		yield return 0;
	}
}
