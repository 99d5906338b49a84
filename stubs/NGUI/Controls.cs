// Stand-in for NGUI (Tasharen's UI plug-in): checkbox, text input, slider and scroll bar keep their value and report changes.
using UnityEngine;

/// <summary>
/// Unlike NGUI, nothing is drawn and no drag or typing is handled: input text, slider and scroll
/// values change only when code sets them, and only the checkbox reacts to clicks.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public bool startsChecked;
	// Checkboxes under the same root act as radio buttons: checking one unchecks the others.
	public Transform radioButtonRoot;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	bool mChecked;
	bool mStarted;

	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set { mStarted = true; Set(value); }
	}

	// As NGUI's, the starting state is told to the receivers.
	void Start()
	{
		if (!mStarted)
		{
			mStarted = true;
			mChecked = !startsChecked;
			Set(startsChecked);
		}
	}

	void OnClick()
	{
		if (enabled && (radioButtonRoot == null || !isChecked)) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (mChecked == state) return;
		if (state && radioButtonRoot != null)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
			{
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.isChecked = false;
			}
		}
		mChecked = state;
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName)) receiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
		if (onStateChange != null) onStateChange(state);
	}
}

public class UIInput : MonoBehaviour
{
	public string text = "";
}

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";

	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			value = Mathf.Clamp01(value);
			if (mValue == value) return;
			mValue = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	public OnScrollBarChange onChange;

	float mScroll;

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			value = Mathf.Clamp01(value);
			if (mScroll == value) return;
			mScroll = value;
			if (onChange != null) onChange(this);
		}
	}
}
