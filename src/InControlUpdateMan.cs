/*
 * Sets up InControl's InputManager on start and updates it every frame.
 */
using InControl;
using UnityEngine;

public class InControlUpdateMan : MonoBehaviour
{
	
	void Start ( )
    {
        InputManager.Setup();
    }
    
    void Update ( )
    {
        InputManager.Update();
    }
}
