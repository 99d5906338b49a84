/*
 * Links a checkbox to the HUD: checking it opens MenuType, and unchecking closes the open menu
 * only when that menu is MenuType.
 */
using UnityEngine;

public class OpenHudCheckboxUI : MonoBehaviour
{	
	public HudUI.MenuType MenuType = HudUI.MenuType.None;
	
	void OnActivate(bool IsActive)
	{
        HudUI Hud = Game.Instance.Hud;
        if (Hud)
        {
			if(!IsActive && Hud.IsMenuOpen(MenuType))
			{
            	Hud.CloseMenu();
			}
			else if(IsActive)
			{
				Hud.OpenMenu(MenuType);
			}
        }
	}
}
