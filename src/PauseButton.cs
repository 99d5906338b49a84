/*
 * Toggles the pause menu. A click closes any open HUD menu, or opens the Pause menu when none is
 * open. Update tints the background grey while the game is paused and another colour otherwise.
 * ProcessInControl maps gamepad input to the same click: Start toggles it, Action2 also triggers
 * it while MenuObj is active, and Select quits the application.
 */
using UnityEngine;
using InControl;

public class PauseButton : MonoBehaviour
{	
	public GameObject MenuObj = null;
	public UISprite Background = null;

	void OnClick()
	{
		if(Game.Instance.Hud.IsAnyMenuOpen())
		{
			Game.Instance.Hud.CloseMenu();
		}
		else
		{
        	Game.Instance.Hud.OpenMenu(HudUI.MenuType.Pause);
		}
	}

	void Update()
	{
		if(Background)
		{
			if(Game.Instance.Paused)
			{
				Background.color = new Color(0.5f, 0.5f, 0.5f, 0.75f);				
			}
			else
			{
				Background.color = new Color(0.25f, 0.0f, 0.703125f, 0.75f);				
			}
		}
	}
    
    void ProcessInControl()
    {
        InputDevice ActiveDevice = InputManager.ActiveDevice;
        
        if(MenuObj)
        {
            if (MenuObj.activeSelf)
            {
                // While the menu is showing, either Action2 or Start runs the same toggle, which
                // closes the open menu.
                if(ActiveDevice.Action2.WasPressed || ActiveDevice.GetControl(InputControlType.Start).WasPressed)
                {
                     OnClick();
                }
            }
            else if (ActiveDevice.GetControl(InputControlType.Start).WasPressed)
            {
                OnClick();
            }
        }

        if(ActiveDevice.GetControl(InputControlType.Select).WasPressed)
        {
            Application.Quit();
        }
    }
}
