/*
 * On enable, it shows MenuObj when the loaded scene is "MainMenu" and shows GameObj otherwise;
 * either reference may be unset.
 */
using UnityEngine;

public class OptionsUI : MonoBehaviour
{	
	public GameObject MenuObj = null;
	
	public GameObject GameObj = null;
	
	void OnEnable()
	{
		bool IsPaused = Application.loadedLevelName == "MainMenu";
        if (MenuObj)
        {
            MenuObj.SetActive(IsPaused);
        }
        if (GameObj)
        {
            GameObj.SetActive(!IsPaused);
        }
	}
}
