/*
 * Pages through 27 numbered textures shown in one UITexture, using prev/next buttons or the A/D
 * and arrow keys. Each page change loads a TextureRef asset from Resources by its two-digit number
 * and assigns its texture. Enabling restarts at page 1, and disabling clears the UITexture and
 * unloads the texture of the last loaded TextureRef.
 */
using UnityEngine;

public class OrbOfSoulsUI : MonoBehaviour
{
	public UITexture Tex = null;
	public GameObject ButtonPrevPage = null;
	public GameObject ButtonNextPage = null;
	
	int CurIdx = 0;
	int TexIdx = 0;

	TextureRef TexRef = null;
	
	// Use this for initialization
	void Start ()
	{
        if (ButtonNextPage)
        {
            UIEventListener.Get(ButtonNextPage).onClick += OnNextPageClick;
        }
        if (ButtonPrevPage)
        {
            UIEventListener.Get(ButtonPrevPage).onClick += OnPrevPageClick;
        }
	}
	
	void OnEnable ()
	{
		// Pages are numbered from 1, matching the clamp range used by the page buttons.
		TexIdx = 1;
		UpdateTexture();
	}

	void OnDisable()
	{
		if(Tex)
		{
			Tex.mainTexture = null;
		}

		if(TexRef)
		{
			Resources.UnloadAsset(TexRef.Tex);
		}
		TexRef = null;
	}

	void OnNextPageClick(GameObject GameObj)
	{
		// Stops at 27, the last page.
		TexIdx = Mathf.Min(27, TexIdx + 1);
		UpdateTexture();
	}

	void OnPrevPageClick(GameObject GameObj)
	{
		// Stops at 1, the first page.
		TexIdx = Mathf.Max(1, TexIdx - 1);
		UpdateTexture();
	}
	
	void Update()
	{		
		if(CurIdx == TexIdx)
		{
			if(Input.GetKeyUp(KeyCode.A) || Input.GetKeyUp(KeyCode.LeftArrow))
			{
				OnPrevPageClick(ButtonPrevPage);
			}
			else if(Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.RightArrow))
			{
				OnNextPageClick(ButtonNextPage);
			}
		}
	}

	string GetImagePath(int Idx)
	{
		Idx = Mathf.Clamp(Idx, 1, 27);
		string FilePath = string.Format("{0}/Wizards/GUI/TexturesNoAtlas/OrbOfSouls{1:D2}.png", Application.dataPath, Idx);
		System.Uri Uri = new System.Uri(FilePath);
		
		return Uri.AbsoluteUri;
	}

	void UpdateTexture()
	{
		// Clearing the reference first means TexRef stays null when Tex is unset, so OnDisable
		// then has nothing to unload.
		TexRef = null;
		// For example, TexIdx 3 gives "OrbOfSouls/TexRefOrbOfSouls03".
		string TexPath = string.Format("OrbOfSouls/TexRefOrbOfSouls{0:D2}", TexIdx);

		if(Tex)
		{
			TexRef = Resources.Load(TexPath, typeof(TextureRef)) as TextureRef;
			// A missing asset leaves the texture empty instead of failing.
			Tex.mainTexture = TexRef ? TexRef.Tex : null;
		}
	}
}
