/*
 * When OnDeath is invoked, destroys or deactivates this object according to Action.
 */
using UnityEngine;
using System;

public class DeathTrigger : MonoBehaviour
{
    public enum DeathAction
    {
        NoAction,
        DestroyObject,
        DisableObject,
    }

    /// <summary>
    /// Defaults to NoAction, the first value, which leaves the object alone.
    /// </summary>
    public DeathAction Action;

    void OnDeath()
    {
        switch (Action)
        {
            case DeathAction.DestroyObject:
                Destroy(gameObject);
                break;
            case DeathAction.DisableObject:
                gameObject.SetActive(false);
                break;
        }
    }
}
