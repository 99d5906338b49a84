/*
 * Draws a two-point line between two transforms and animates it by stepping its texture.
 * SetEndPoints stores each end's offset to the centre of its collider bounds, so the line joins
 * the middles of the objects. Update redraws both points every frame and steps the texture offset
 * every 0.05 seconds.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LightningBolt : MonoBehaviour
{
	public Transform BoltStart;
	public Transform BoltEnd;
    public GameObject RuneSummonEffect;         // Spawned when this lightning bolt connects to a source.
    public GameObject LorlanixSummonEffect;     // Spawned when this lightning bolt connects to a target. (projector)
	public Vector2 TextureScale = Vector2.one;

	public LineRenderer LineRend;
	private float NextTime;
	private Vector3 OffsetStart;
	private Vector3 OffsetEnd;

	void Awake()
	{
		LineRend = GetComponent<LineRenderer>();
        LineRend.SetVertexCount(2);
		LineRend.castShadows = false;
		LineRend.receiveShadows = false;
		LineRend.gameObject.layer = LayerMask.NameToLayer("TransparentFX");
	}

	// Use this for initialization
	void Start()
	{
		LineRend.SetPosition(0, BoltStart.position);
		LineRend.SetPosition(1, BoltEnd.position);
		NextTime = Time.time;
	}

	public void SetEndPoints(Transform TransFrom, Transform TransTo)
	{
		BoltStart = TransFrom;
		BoltEnd = TransTo;
		// An end without a collider keeps a zero offset, so the line meets that transform's pivot.
		if(BoltStart.gameObject.collider)
			OffsetStart = BoltStart.gameObject.collider.bounds.center - BoltStart.position;
		if(BoltEnd.gameObject.collider)
			OffsetEnd = BoltEnd.gameObject.collider.bounds.center - BoltEnd.position;
	}

	// Update is called once per frame
	void Update()
	{
		if((BoltStart) && (BoltEnd))
		{
			LineRend.SetPosition(0, BoltStart.transform.position + OffsetStart);
			LineRend.SetPosition(1, BoltEnd.transform.position + OffsetEnd);
			renderer.material.mainTextureScale = TextureScale;
			
			// Each step shifts the offset by 0.33 while the scale shows a third of the texture's
			// width, so the visible slice moves one third along per step.
			if(Time.time > NextTime)
			{
				Vector3 Offset = renderer.material.mainTextureOffset;
				Offset.x += 0.33f;
				renderer.material.mainTextureOffset = Offset;
				renderer.material.mainTextureScale = new Vector3(0.33f, 1.0f);
				NextTime = Time.time + 0.05f;
			}
		}
	}
}
