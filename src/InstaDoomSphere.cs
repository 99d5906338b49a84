/*
 * Grows a sphere collider's radius and ScaleObj's scale from ScaleFrom to ScaleTo over
 * ScaleDuration each time the object is enabled, then deactivates it. Any EnemyAI it touches,
 * except a DarkWizard, is passed to Game.Instance.KillTarget.
 */
using UnityEngine;

public class InstaDoomSphere : MonoBehaviour
{
   	public float ScaleTo = 1.0f;
   	public float ScaleFrom;
   	public float ScaleDuration = 1.0f;
   	public GameObject ScaleObj;
   	private float ScaleElapsed;
   	
   	private SphereCollider SphereCol;
   	private Vector3 LocalPos;
   	
   	void Awake()
   	{
   		LocalPos.y = 0.1f;
   		SphereCol = GetComponent<SphereCollider> ();
   		SetScale (ScaleFrom);
   		
   		var Body = GetComponent<Rigidbody> ();
   		// A kinematic, gravity-free Rigidbody is added if missing, so trigger callbacks fire
   		// without physics moving the sphere.
   		Body = (Body) ? Body : gameObject.AddComponent<Rigidbody> ();
   		if (Body)
   		{
   			Body.useGravity = false;
   			Body.isKinematic = true;
   		}
   	}
   	
   	void Start()
   	{
   		gameObject.SetActive (false);
   	}
   	
   	void OnEnable()
   	{
   		ScaleElapsed = 0.0f;
   		SetScale (0.0f);
   	}
   	
   	void SetScale(float Scale)
   	{
   		if (SphereCol)
   			SphereCol.radius = Scale;
   		
   		if (ScaleObj)
   			ScaleObj.transform.localScale = (Vector3.one * Scale);
   		
   		// Flipping the sign on every call makes the local y offset alternate between -0.1 and 0.1.
   		LocalPos.y *= -1.0f;
   		transform.localPosition = LocalPos;
   	}

   	void OnTriggerEnter(Collider Other)
	{
		var Enemy = Other.gameObject.GetComponent<EnemyAI> ();
		if (Enemy && !Enemy.GetComponent<DarkWizard>())
			Game.Instance.KillTarget (Enemy.gameObject, this);
	}

	void Update()
	{
		if (ScaleElapsed < ScaleDuration && ScaleDuration != 0.0f)
		{
			// Clamping makes the last frame land exactly on ScaleTo; with a duration of 1, an
			// elapsed time of 0.5 gives the midpoint.
			ScaleElapsed = Mathf.Min (ScaleElapsed + Time.deltaTime, ScaleDuration);
			SetScale (Mathf.Lerp (ScaleFrom, ScaleTo, ScaleElapsed / ScaleDuration));
		}
		else
		{
			SetScale (ScaleFrom);
			gameObject.SetActive (false);
		}
	}
}
