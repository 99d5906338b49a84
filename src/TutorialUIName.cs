/*
 * Holds only an editable name string on this object, with no behaviour.
 */
using UnityEngine;

public class TutorialUIName : MonoBehaviour 
{
	public string IdentifyingName;
}
