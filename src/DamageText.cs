using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a message for guiTime seconds, then destroys its own object.
/// </summary>
public class DamageText : MonoBehaviour
{
    public GUIText myGUItext;
    public int guiTime = 2;
    private bool shown;
   
    void Start()
    {
        // An instance shows this fixed text only if DisplayDamage was not already called, and
        // DisplayDamage restarts the timer when called.
        if (!shown)
            DisplayDamage("Test Message");
    }

    public void DisplayDamage(string damageMessage)
    {
        Debug.Log("damage message should be " + damageMessage);
        shown = true;
          myGUItext.text = damageMessage;

        StartCoroutine(GuiDisplayTimer());
    }

    IEnumerator GuiDisplayTimer()
    {
        yield return new WaitForSeconds(guiTime);
        Destroy(gameObject);

    }

}
