// Stand-in for NGUI (Tasharen's UI plug-in): panels keep alpha and clipping, the root keeps its height, SpringPanel eases a panel to a position.
using UnityEngine;

public class UIDrawCall
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	public Vector4 clipRange;

	// Visible when the widget's centre lies inside the clip range (centre x,y, size z,w) in this panel's space.
	public bool IsVisible(UIWidget w)
	{
		if (w == null || !w.gameObject.activeInHierarchy) return false;
		if (clipping == UIDrawCall.Clipping.None) return true;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, w.transform);
		return Mathf.Abs(b.center.x - clipRange.x) <= clipRange.z * 0.5f && Mathf.Abs(b.center.y - clipRange.y) <= clipRange.w * 0.5f;
	}

	public void Refresh() { }

	public void LateRefresh() { }
}

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 720;

	public float pixelSizeAdjustment { get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; } }
}

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	float mLastTime = -1f;

	void OnEnable() { mLastTime = -1f; }

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = mLastTime < 0f ? 0f : now - mLastTime;
		mLastTime = now;
		Vector3 pos = Vector3.Lerp(transform.localPosition, target, 1f - Mathf.Exp(-strength * delta));
		if ((pos - target).magnitude < 0.01f)
		{
			pos = target;
			enabled = false;
		}
		transform.localPosition = pos;
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}
