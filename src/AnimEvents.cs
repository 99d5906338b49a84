/*
 * Holds five scene object references and gives each its own parameterless public method that flips
 * that object's active state. Unset references are ignored.
 */
using UnityEngine;

public class AnimEvents : MonoBehaviour
{
	public GameObject GameObject01;
	public GameObject GameObject02;
	public GameObject GameObject03;
	public GameObject GameObject04;
	public GameObject GameObject05;

	private static void ToggleGameObject( GameObject GameObj )
	{
		if( GameObj )
		{
			// activeInHierarchy is used, so an object hidden only by an inactive parent reads as
			// inactive and gets activated itself.
			GameObj.SetActive( !GameObj.activeInHierarchy );
		}
	}

	public void ToggleGameObject01( )
	{
		ToggleGameObject( GameObject01 );
	}
	public void ToggleGameObject02( )
	{
		ToggleGameObject( GameObject02 );
	}
	public void ToggleGameObject03( )
	{
		ToggleGameObject( GameObject03 );
	}
	public void ToggleGameObject04( )
	{
		ToggleGameObject( GameObject04 );
	}
	public void ToggleGameObject05( )
	{
		ToggleGameObject( GameObject05 );
	}
}
