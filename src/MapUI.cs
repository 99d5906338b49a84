/*
 * Switches a map screen between two map objects. Start hooks the travel buttons' clicks. OnEnable
 * shows either the working or the disabled dark-forest button from the saved rune count, then
 * opens the map named by the saved main-menu panel. OnToMapClick activates one map and deactivates
 * the other, depending on which button object it receives.
 */
using UnityEngine;

public class MapUI : MonoBehaviour
{
    public UICheckbox CheckboxDark;
    public UICheckbox CheckboxSnow;
    public GameObject DarkMapObj;
    public GameObject SnowMapObj;
    public GameObject ToDarkObj;
    public GameObject ToDarkDisableObj;
    public GameObject ToSnowObj;
    public RuneUI RuneObj;

    void Start()
    {
        if (ToDarkObj != null)
        {
            UIEventListener.Get(ToDarkObj).onClick += OnToMapClick;
        }

        if ( ToDarkDisableObj != null )
        {
            UIEventListener.Get( ToDarkDisableObj ).onClick += DarkForestDisabledWarning;
        }

        if (ToSnowObj != null)
        {
            UIEventListener.Get(ToSnowObj).onClick += OnToMapClick;
        }
    }

    void DarkForestDisabledWarning( GameObject GameObj )
    {
        if ( GameObj == ToDarkDisableObj )
        {
            if ( RuneObj )
                RuneObj.DisplayRuneStatus();
        }
    }
    /// <summary>
    /// Runs each time the screen is shown. The dark forest counts as locked unless exactly 7 runes
    /// are saved for SnowForest, so exactly one of the two dark buttons is active.
    /// </summary>
    void OnEnable()
    {
        // Automatically switch button based on runes found
		bool LockDarkForest = ( GameSave.Instance.GetNumRunes("SnowForest") != 7 );

        if ( ToDarkObj )
            ToDarkObj.SetActive( !LockDarkForest );

        if ( ToDarkDisableObj )
            ToDarkDisableObj.SetActive( LockDarkForest );

        // Fire off event to toggle appropriate map.
        if ( GameSave.Instance.MainMenuPanel == "DarkForest" )
            OnToMapClick( ToDarkObj );
        else
            OnToMapClick( ToSnowObj );
    }

    /// <summary>
    /// Any object other than the two travel buttons, including null, changes nothing.
    /// </summary>
    void OnToMapClick(GameObject GameObj)
    {
        if ( ToDarkObj != null && GameObj == ToDarkObj )
        {
            if (SnowMapObj != null)
            {
                SnowMapObj.SetActive(false);
            }

			if (DarkMapObj != null)
			{
				DarkMapObj.SetActive(true);
			}

        }
        else if ( ToSnowObj != null && GameObj == ToSnowObj )
        {
			if (SnowMapObj != null)
			{
				SnowMapObj.SetActive(true);
			}
			
			if (DarkMapObj != null)
			{
				DarkMapObj.SetActive(false);
			}
        }
    }
}
