/*
 * Loads a TextureRef resource by name into the UITexture on enable, and clears the texture and
 * unloads it on disable.
 */
using UnityEngine;

public class TextureRefUI : MonoBehaviour {

	public UITexture Texture;
	public string ResourceName;

	TextureRef TexRef = null;

	void OnEnable() 
	{
		TexRef = null;

		if (Texture != null && !string.IsNullOrEmpty(ResourceName))
		{
			TexRef = Resources.Load(ResourceName, typeof(TextureRef)) as TextureRef;
			Texture.mainTexture = TexRef.Tex;
		}
	}

	void OnDisable()
	{
		if (Texture)
			Texture.mainTexture = null;
		if (TexRef)
			Resources.UnloadAsset(TexRef.Tex);
		TexRef = null;
	}
}
