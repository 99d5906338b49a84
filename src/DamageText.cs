using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a message for guiTime seconds, then destroys its own object.
/// </summary>
public class DamageText : MonoBehaviour
{
    public GUIText myGUItext;
    public int guiTime = 2;
   
    void Start()
    {
        // Every instance first shows this fixed text, and DisplayDamage restarts the timer when
        // called.
        DisplayDamage("Test Message");
    }

    public void DisplayDamage(string damageMessage)
    {
        Debug.Log("damage message should be " + damageMessage);
          myGUItext.text = damageMessage;

        StartCoroutine(GuiDisplayTimer());
    }

    IEnumerator GuiDisplayTimer()
    {
        yield return new WaitForSeconds(guiTime);
        Destroy(gameObject);

    }

}
