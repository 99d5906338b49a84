/*
 * Shows a lightning strike on a target and stuns each living enemy within a radius. One bolt runs
 * from a point in the sky down to the target and lasts for the stun duration. The bolts to the
 * stunned enemies are parented under it, so they all vanish together.
 */
using UnityEngine;

public class MiniGameStunLightning : MonoBehaviour 
{
	public Material LightningMat;
	private float BoltDuration;
	public Vector2 BoltTexScale = Vector2.one;
	public float StartWidth = 1.0f;
	public float EndWidth = 1.0f;
	public Color StartColor = Color.white;
	public Color EndColor = Color.white;
	public Vector3 SkyPointOffset = new Vector3(0, 40, 0);

	public void StunEnemiesAOE(Transform Trans, float Radius, float Duration)
	{
		BoltDuration = Duration;
		GameObject SkyEnd = new GameObject("SkyEndPoint");
		SkyEnd.transform.position = Trans.position;
		LightningBolt SkyBolt = SpawnBolt(SkyEnd.transform, Trans, Trans);
		Destroy(SkyBolt.gameObject, BoltDuration);
		SkyEnd.transform.parent = SkyBolt.transform;
		// Set after parenting, so the sky end sits at SkyPointOffset in the bolt's local space (40
		// up by default) and is removed along with the bolt.
		SkyEnd.transform.localPosition = SkyPointOffset;

		// Comparing squared distances avoids a square root; for example, radius 15 checks
		// sqrMagnitude <= 225.
		float RadiusSqr = Radius*Radius;
		foreach (EnemyAI Enemy in EnemyAI.AllEnemies)
		{
			if (Enemy.Health > 0 && (Enemy.transform.position - Trans.position).sqrMagnitude <= RadiusSqr)
			{
				// The target itself gets no bolt, but it is still stunned if it is an enemy.
				if (Enemy.transform != Trans)
				{
					SpawnBolt(Trans, Enemy.transform, SkyBolt.transform);
				}
				Enemy.OnStunned(Duration);
			}
		}
	}
	
	private LightningBolt SpawnBolt(Transform TransFrom, Transform TransTo, Transform ParentTo)
	{
		LightningBolt Bolt = new GameObject("LightningBolt").AddComponent<LightningBolt>();
		Bolt.renderer.material = LightningMat;
		Bolt.TextureScale = BoltTexScale;
		Bolt.LineRend.SetWidth(StartWidth, EndWidth);
		Bolt.LineRend.SetColors(StartColor, EndColor);
		Bolt.SetEndPoints(TransFrom, TransTo);

		if (ParentTo)
		{
			Bolt.transform.parent = ParentTo;
			Bolt.transform.localPosition = Vector3.zero;
		}
		else
		{
			Destroy(Bolt.gameObject, BoltDuration);
		}
		return Bolt;
	}
}
