/*
 * A component that only holds a Texture reference on its object.
 */
using UnityEngine;

public class TextureRef : MonoBehaviour
{
	public Texture Tex;
}
