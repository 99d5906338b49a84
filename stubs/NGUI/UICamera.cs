// Stand-in for NGUI (Tasharen's UI plug-in): UICamera hands messages to objects and runs the custom input hook; no raycasts, the host sends OnClick/OnPress itself.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public delegate void OnCustomInput();

	public static GameObject selectedObject;
	public static OnCustomInput onCustomInput;

	void Update()
	{
		if (onCustomInput != null) onCustomInput();
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null) return;
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

/// <summary>
/// These three are empty: NGUI's UIButton tints on hover and press, UIButtonScale scales, and
/// UIButtonKeys moves selection by keyboard, none of which happens here.
/// </summary>
public class UIButton : MonoBehaviour { }

public class UIButtonScale : MonoBehaviour { }

public class UIButtonKeys : MonoBehaviour
{
	public bool startsSelected;
}
