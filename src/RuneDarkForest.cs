using UnityEngine;
/// <summary>
/// Marker component tying this rune type to an inventory item.
/// </summary>
[RequireComponent (typeof (InventoryItem))]
public class RuneDarkForest : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
}
