/*
 * Each frame, unparents its object if anything has given it a parent.
 */
using UnityEngine;

public class DetachFromParent : MonoBehaviour
{
    void Update()
    {
        if ((transform.parent))
        {
            transform.parent = null;
        }
    }
}
