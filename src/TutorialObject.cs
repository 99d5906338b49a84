/*
 * Holds an ID and two object references, and reports whether its renderer's bounds fall inside a
 * camera's frustum.
 */
using UnityEngine;

public class TutorialObject : MonoBehaviour 
{
	public string ID;

    public GameObject ObjectRefA;
    public GameObject ObjectRefB;

    public bool VisibleInCamera(Camera Cam)
    {
        if (Cam && renderer)
        {
            var Planes = GeometryUtility.CalculateFrustumPlanes(Cam);
            return GeometryUtility.TestPlanesAABB(Planes, renderer.bounds);
        }
        return false;
    }
}
