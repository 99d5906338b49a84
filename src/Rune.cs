/*
 * Holds a rune's ID, summon time, drop and ghost prefabs, and texture.
 */
using UnityEngine;

public class Rune : MonoBehaviour {


	public int RuneID = 0;
	public float SummonTime = 0;
	public GameObject DropPrefab;
	public GameObject GhostPrefab;
	public Texture RuneTextureHiRes;
}
