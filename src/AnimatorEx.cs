/*
 * Pulses a named Animator bool by setting it true, then setting it false one frame later in a
 * coroutine on this component. The static overloads find this component on a given object, or add
 * it, before pulsing.
 */
using UnityEngine;
using System.Collections;

public class AnimatorEx : MonoBehaviour
{
	private Animator Anim;

	// Use this for initialization
	void Start()
	{
		Anim = GetComponent<Animator>();
	}

	public void CycleBool( string BoolName )
	{
		// Covers calls that arrive before Start has run, such as on a component just added by the
		// static overload.
		Anim = Anim ?? GetComponent<Animator>();

		StartCoroutine( DoCycleBool( BoolName ) );
	}

	IEnumerator DoCycleBool( string BoolName )
	{
		Anim.SetBool( BoolName, true );
		yield return null;
		Anim.SetBool( BoolName, false );
	}

	public static void CycleBool( GameObject GameObj, string BoolName )
	{
		if( GameObj )
		{
			AnimatorEx AnimEx = GameObj.GetComponent<AnimatorEx>();
			if (!AnimEx) AnimEx = GameObj.AddComponent<AnimatorEx>();
			if( AnimEx )
			{
				AnimEx.CycleBool( BoolName );
			}
		}
	}

	public static void CycleBool( Animator AnimComp, string BoolName )
	{
		if( AnimComp )
		{
			CycleBool( AnimComp.gameObject, BoolName );
		}
	}
}
