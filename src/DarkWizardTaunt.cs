using UnityEngine;
using System.Collections;

/// <summary>
/// Shows Message on the HUD Delay seconds after every enable; an empty Message shows nothing.
/// </summary>
public class DarkWizardTaunt : MonoBehaviour
{
    // Can be empty, but you should still have this added to your dark wizard tempest,
    // ice nova, fire pillar, etc., so the dark wizard will say something about it
    public string Message;

    public float Delay;
    public float Duration;

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(Message))
        {
            StartCoroutine(ShowMessage());
        }
    }

    IEnumerator ShowMessage()
    {
        yield return new WaitForSeconds(Delay);
        Game.Instance.Hud.ShowDarkWizardMessage(Message, Duration);
    }
}
