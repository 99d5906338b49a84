/*
 * Keeps a stack of focused dialogs through the static Current and each instance's Previous link.
 * Enabling pushes this instance and selects its first start-selected button. Disabling pops it and
 * restores the prior selection. Only the top instance gets ProcessInControl each frame.
 */
using UnityEngine;

public class InputFocusStack : MonoBehaviour
{
	public static InputFocusStack Current;

    private InputFocusStack Previous;
    private GameObject PrevSelectedObject;

	void OnEnable()
    {
        PrevSelectedObject = UICamera.selectedObject;
        Previous = Current;
        Current = this;
        
        // Set this dialog's selected object to the first start selected button found, if any.
        UIButtonKeys[] KeyList = GetComponentsInChildren<UIButtonKeys>();
        foreach ( UIButtonKeys Key in KeyList )
        {
            if ( Key && Key.startsSelected )
            {
                UICamera.selectedObject = Key.gameObject;
                break;
            }
        }
	}

	void OnDisable()
    {
        UICamera.selectedObject = PrevSelectedObject;
        // Restores the right dialog only if instances are disabled in the reverse order they were
        // enabled.
        Current = Previous;
	}

    void Update()
    {
        if ( Current == this )
        {
            SendMessage( "ProcessInControl", SendMessageOptions.DontRequireReceiver );
        }
    }
}
