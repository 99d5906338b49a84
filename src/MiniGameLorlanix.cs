/*
 * Drives a character that registers itself as the mini game's Lorlanix, attaches to the castle
 * once one exists, and turns smoothly on the horizontal plane toward whatever LookToward is given.
 */
using UnityEngine;
using System.Collections;

public class MiniGameLorlanix : MonoBehaviour 
{
	public Quaternion DesiredRotation;
	public float RotSpeed = 90.0f;

	void Start () 
	{
		DesiredRotation = transform.rotation;
		MiniGame.Instance.Lorlanix = this;
		StartCoroutine(PlaceLorlanix());
	}

	/// <summary>
	/// Polls each frame because the castle may not exist yet when Start runs.
	/// </summary>
	private IEnumerator PlaceLorlanix()
	{
		while (!MiniGame.Instance.Castle)
		{
			yield return null;
		}
		transform.parent = MiniGame.Instance.Castle.transform;
		transform.localPosition = new Vector3(0, MiniGame.Instance.Castle.LorlanixOffset, 0);
	}

	void Update () 
	{
		if (transform.rotation != DesiredRotation)
		{
			transform.rotation = Quaternion.RotateTowards(transform.rotation, DesiredRotation, RotSpeed * Time.deltaTime);
		}
	}

	public void LookToward(Transform Trans)
	{
		Vector3 LookVector = (Trans.transform.position - transform.position);
		// Zeroing y keeps the turn to yaw only.
		LookVector.y = 0;
		DesiredRotation = Quaternion.LookRotation(LookVector);
	}
}
