// NGUI stand-in (not the plug-in): the widgets, list grid, panel and click listener the game's UI scripts
// call. Widgets keep their state (text, colour, values) and draw nothing; a click arrives as the OnClick
// message on the clicked object.
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { Left, Center, Right }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;

	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text = "";

	/// <summary>The printed size in units of the font size: one per character of the longest line by the number of lines, colour tags left out.</summary>
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = Regex.Replace(text, @"\[[0-9A-Fa-f]{6}\]|\[-\]", "").Split('\n');
			int width = 0;
			foreach (string line in lines) width = Mathf.Max(width, line.Length);
			return new Vector2(width, lines.Length);
		}
	}
}

public class UITexture : UIWidget
{
	public Material material;
}

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;
}

public class UICheckbox : MonoBehaviour
{
	public bool isChecked;

	// A click toggles the box; listeners added later to the same object hear the click after it, so they read the new state.
	void OnClick() { isChecked = !isChecked; }
}

public class UIScrollBar : MonoBehaviour
{
}

public class UIDraggablePanel : MonoBehaviour
{
	// Brings dragged content back to its start. Nothing drags a panel here (the host has no drag input), so the content is always there.
	public void ResetPosition() { }
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 100f;

	/// <summary>Lays the children out in one column, in child order, each cellHeight below the one before.</summary>
	public void Reposition()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			t.localPosition = new Vector3(0, -i * cellHeight, t.localPosition.z);
		}
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	// Delegates are not copied by Instantiate, as in the engine; the copy's own Awake sets them again.
	[System.NonSerialized] public VoidDelegate onClick;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
