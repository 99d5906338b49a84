/*
 * A selectable marker for one branch spline. Enabled markers are kept in a static list.
 * SetSelected makes this marker the single selected one and hides the previous marker's highlight.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniGamePathSelect : MonoBehaviour 
{
	public static List<MiniGamePathSelect> AllPathSelect = new List<MiniGamePathSelect>();

	/// <summary>
	/// At most one marker is selected at a time. Disabling the selected marker clears this.
	/// </summary>
	static private MiniGamePathSelect SelectedPath;

	public Spline Path;
	public GameObject SelectedObj;

	void Start()
	{
		// The highlight starts hidden until SetSelected is called.
		ShowSelectedObj(false);
	}
	void OnEnable()
	{
		AllPathSelect.Add(this);
	}
	void OnDisable()
	{
		AllPathSelect.Remove(this);
		if (SelectedPath == this)
		{
			SelectedPath = null;
		}
	}

	public void SetSelected()
	{
		if (SelectedPath)
		{
			SelectedPath.ShowSelectedObj(false);
		}

		SelectedPath = this;
		ShowSelectedObj(true);
	}
	void ShowSelectedObj(bool Show)
	{
		if (SelectedObj)
		{
			SelectedObj.SetActive(Show);
		}
	}
}
