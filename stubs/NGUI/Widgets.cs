// Stand-in for NGUI (Tasharen's UI plug-in): widgets keep their state (text, sprite, colour, alpha, depth, pivot, fill); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	public Transform cachedTransform { get { return transform; } }

	// Size in units of the transform's scale (NGUI widgets take their pixel size from localScale).
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	// Offset from the pivot to the widget's top-left corner, in units of relativeSize.
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)pivot;
			return new Vector2(-0.5f * (p % 3), 0.5f * (p / 3));
		}
	}

	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont font;
	public int lineWidth;
	public bool shrinkToFit;

	public string processedText { get { return text ?? ""; } }

	// Half a line height per character, one line height per line.
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = processedText.Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
			return new Vector2(Mathf.Max(1, longest) * 0.5f, lines.Length);
		}
	}
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	public UIAtlas atlas;
	public string spriteName = "";
	public Type type = Type.Simple;
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour { }

public class UIFont : MonoBehaviour { }
