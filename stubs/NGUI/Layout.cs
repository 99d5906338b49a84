// Stand-in for NGUI (Tasharen's UI plug-in): UIGrid and UITable lay their active children out in a plain grid or column on Reposition.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	// Children per row; 0 puts them all on one row.
	public int maxPerLine;

	// includeHidden: an inactive child that is laid out as if it were shown.
	public void Reposition(GameObject includeHidden = null)
	{
		int i = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf && t.gameObject != includeHidden) continue;
			int x = maxPerLine > 0 ? i % maxPerLine : i;
			int y = maxPerLine > 0 ? i / maxPerLine : 0;
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
			i++;
		}
	}
}

public class UITable : MonoBehaviour
{
	public Vector2 padding = Vector2.zero;

	// Stacks the active children downwards, each below the widgets of the one before.
	public void Reposition()
	{
		float y = 0f;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			t.localPosition = new Vector3(padding.x - b.min.x, y - padding.y - b.max.y, t.localPosition.z);
			y -= b.size.y + padding.y * 2f;
		}
	}
}
