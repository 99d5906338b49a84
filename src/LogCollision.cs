/*
 * Logs every collision, trigger and character-controller contact on this object to the Unity
 * console, with a separate rich-text colour for each event kind. The other collider is passed as
 * the log context, so clicking the entry highlights it.
 */
using UnityEngine;

public class LogCollision : MonoBehaviour
{
    void OnCollisionEnter(Collision Col)
    {
        Debug.Log(string.Format("<color=red>{0}.OnCollisionEnter: {1}</color>", this, Col.collider), Col.collider);
    }

    void OnCollisionExit(Collision Col)
    {
        Debug.Log(string.Format("<color=blue>{0}.OnCollisionExit: {1}</color>", this, Col.collider), Col.collider);
    }

    void OnTriggerEnter(Collider Other)
    {
        Debug.Log(string.Format("<color=yellow>{0}.OnTriggerEnter: {1}</color>", this, Other), Other);
    }
    void OnTriggerExit(Collider Other)
    {
        Debug.Log(string.Format("<color=cyan>{0}.OnTriggerExit: {1}</color>", this, Other), Other);
    }
    void OnControllerColliderHit(ControllerColliderHit Hit)
    {
        Debug.Log(string.Format("<color=magenta>{0}.OnControllerColliderHit: {1}</color>", this, Hit.collider), Hit.collider);
    }
}
