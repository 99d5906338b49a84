/*
 * Relays this object's trigger enter, exit and stay events to Target by calling the method named
 * in the matching field with the collider. An empty name disables that event, and a Target lacking
 * the method is ignored.
 */
using UnityEngine;

public class ForwardTriggerEvents : MonoBehaviour
{
    public GameObject Target;
    public string TriggerEnter = string.Empty;
    public string TriggerExit = string.Empty;
    public string TriggerStay = string.Empty;

    private void OnTriggerEnter(Collider Other) 
    {
        if (Target && TriggerEnter.Length > 0)
        {
            Target.SendMessage(TriggerEnter, Other, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnTriggerExit(Collider Other)
    {
        if (Target && TriggerExit.Length > 0)
        {
            Target.SendMessage(TriggerExit, Other, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnTriggerStay(Collider Other)
    {
        if (Target && TriggerStay.Length > 0)
        {
            Target.SendMessage(TriggerStay, Other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
