// Stand-in for NGUI (Tasharen's UI plug-in): the NGUITools and NGUIMath helpers the game calls.
using UnityEngine;

public static class NGUITools
{
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = 0;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth + 1);
		GameObject child = new GameObject(typeof(T).Name);
		child.layer = go.layer;
		Transform t = child.transform;
		t.parent = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	// Unparents a GameObject first, so grids and tables stop laying it out at once.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		// Always the deferred Object.Destroy, even outside play mode, where NGUI calls
		// DestroyImmediate instead.
		Object.Destroy(obj);
	}

	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
		{
			Camera cam = (Camera)o;
			if ((cam.cullingMask & mask) != 0) return cam;
		}
		return null;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null && go.activeSelf != state) go.SetActive(state);
	}
}

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans);
	}

	// Bounds of the active widgets under child, in root's local space; each widget spans relativeSize * localScale around its pivot.
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		bool first = true;
		foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
		{
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x0 = offset.x * size.x, y1 = offset.y * size.y;
			Vector3[] corners = { new Vector3(x0, y1 - size.y, 0f), new Vector3(x0 + size.x, y1, 0f), new Vector3(x0, y1, 0f), new Vector3(x0 + size.x, y1 - size.y, 0f) };
			foreach (Vector3 c in corners)
			{
				Vector3 p = root.InverseTransformPoint(w.cachedTransform.TransformPoint(c));
				if (first) { b = new Bounds(p, Vector3.zero); first = false; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}
}
