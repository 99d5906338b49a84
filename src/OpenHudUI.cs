/*
 * Toggles a HUD menu on click: it closes the menu if that type is open and otherwise opens it.
 */
using UnityEngine;

public class OpenHudUI : MonoBehaviour
{
	public HudUI.MenuType MenuType;
	
	void OnClick()
	{
		if (Game.Instance.Hud)
		{
			if (Game.Instance.Hud.IsMenuOpen(MenuType)) Game.Instance.Hud.CloseMenu();
			else Game.Instance.Hud.OpenMenu(MenuType);
		}
	}
}
