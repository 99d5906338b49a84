using UnityEngine;

/// <summary>
/// Helper script that helps keep a widget within the view by adding margins around it.
/// </summary>

public class UIMargin : MonoBehaviour
{
	/// <summary>
	/// Camera used to calculate the bounds. It's usually going to be the UI camera that the object is a part of.
	/// </summary>

	public Camera uiCamera;

	/// <summary>
	/// Widget container can be used instead by the margin. The widget's rectangle will be calculated and returned.
	/// </summary>

	public UIWidget widgetContainer;

	/// <summary>
	/// Panel container used by the margin.
	/// </summary>

	public UIPanel panelContainer;

	/// <summary>
	/// Margins to add to the sides.
	/// </summary>

	public int Top, Left, Right, Bottom;

	Transform mTrans;
	UIRoot mRoot;
	Animation mAnim;
	Rect mRect;

	void Awake ()
	{
		mAnim = GetComponent<Animation>();
		mRect = new Rect();
		mTrans = transform;
	}

	void Start ()
	{
		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
	}
  
	void Update ()
	{
		// There is some animation involved
		if (mAnim != null && mAnim.isPlaying) return;

		// Over 1 means it's an active object, so we want full size
		float s = 1f;

		if (panelContainer != null)
		{
			if (panelContainer.clipping == UIDrawCall.Clipping.None)
			{
				// Unclipped panels use the whole screen centred on the origin.
				mRect.xMin = -Screen.width  * 0.5f;
				mRect.yMin = -Screen.height * 0.5f;
				mRect.xMax = -mRect.xMin;
				mRect.yMax = -mRect.yMin;
			}
			else
			{
				Vector4 v = panelContainer.clipRange;
				// clipRange holds centre x,y and size z,w; a range of (0,0,200,100) gives x -100,
				// y -50.
				mRect.x		 = v.x - v.z * 0.5f;
				mRect.y		 = v.y - v.w * 0.5f;
				mRect.width  = v.z;
				mRect.height = v.w;
			}
  		}
		else if (widgetContainer != null)
		{
			Transform t = widgetContainer.cachedTransform;
			Vector3 scale = t.localScale;
			Vector3 pos = t.localPosition;
			Vector3 size = widgetContainer.relativeSize;
			Vector3 offset = widgetContainer.pivotOffset;

			// Shifts the pivot down one size so offset points at the bottom edge.
			offset.y--;
			offset.x *= widgetContainer.relativeSize.x * scale.x;
			offset.y *= widgetContainer.relativeSize.y * scale.y;

			mRect.x = pos.x + offset.x;
			mRect.y = pos.y + offset.y;
			mRect.width  = size.x * scale.x;
			mRect.height = size.y * scale.y;
		}
		else if (uiCamera != null)
		{
			mRect = uiCamera.pixelRect;

			// s differs from 1 only here, when the root adjusts pixel size.
			if (mRoot != null) s = mRoot.pixelSizeAdjustment;
		}
		else return;

		mRect.yMin += Top;
		mRect.xMin += Left;
		mRect.xMax -= Right;
		mRect.yMax -= Bottom;

		float rw = mRect.width;
		float rh = mRect.height;

		// Not really an active object? Must scale down
		if (s != 1f && rh > 1f)
		{
			float scale = mRoot.activeHeight / rh;
			rw *= scale;
			rh *= scale;
		}

		// Update the object's scale
		Vector3 ls = mTrans.localScale;
		// Width and height become the object's local scale.
		ls.x = rw;
		ls.y = rh;

		// Assigns only on change.
		if (mTrans.localScale != ls) mTrans.localScale = ls;
	}
}
