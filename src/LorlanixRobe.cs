/*
 * Stores an editable spell slot count on its object, one by default.
 */
using UnityEngine;

public class LorlanixRobe : MonoBehaviour
{
	public int NumSpellSlots = 1;
}
