// Stand-in for NGUI 2.x's NGUITools and NGUIMath helpers that the game calls: finding, adding and
// measuring widgets for real. No sound is played.
using UnityEngine;

static public class NGUITools
{
	/// <summary>
	/// The first T on go or on one of its parents.
	/// </summary>
	static public T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		Transform t = go.transform;
		while (t != null)
		{
			// A search: the components there (a placeholder's answer of a new one would end it at once).
			T[] comps = t.gameObject.GetComponents<T>();
			if (comps.Length > 0) return comps[0];
			t = t.parent;
		}
		return null;
	}

	/// <summary>
	/// A copy of prefab under parent, at its origin with no rotation and unit scale, on parent's layer.
	/// </summary>
	static public GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.Euler(0f, 0f, 0f);
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// Gives go a BoxCollider the size of the widgets under it.
	/// </summary>
	static public BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) box = go.AddComponent<BoxCollider>();
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	static public bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>
	/// The colour written as six hex digits ("RRGGBB") at offset; opaque.
	/// </summary>
	static public Color ParseColor(string text, int offset)
	{
		int r = (HexToDecimal(text[offset]) << 4) | HexToDecimal(text[offset + 1]);
		int g = (HexToDecimal(text[offset + 2]) << 4) | HexToDecimal(text[offset + 3]);
		int b = (HexToDecimal(text[offset + 4]) << 4) | HexToDecimal(text[offset + 5]);
		const float f = 1f / 255f;
		return new Color(f * r, f * g, f * b);
	}

	static int HexToDecimal(char ch)
	{
		if (ch >= '0' && ch <= '9') return ch - '0';
		if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
		if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
		return 0xF;
	}

	/// <summary>
	/// No sound is played here.
	/// </summary>
	static public void PlaySound(AudioClip clip, float volume, float pitch)
	{
	}
}

static public class NGUIMath
{
	/// <summary>
	/// Bounds of every active widget under t (t's own included), in t's space: each widget's rectangle
	/// (relativeSize placed by its pivot) carried through the transforms between it and t.
	/// </summary>
	static public Bounds CalculateRelativeWidgetBounds(Transform t)
	{
		UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);

		bool first = true;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in widgets)
		{
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x0 = offset.x * size.x;
			float x1 = x0 + size.x;
			float y1 = offset.y * size.y;
			float y0 = y1 - size.y;
			Transform wt = w.transform;
			Vector3[] corners =
			{
				new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f),
				new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f),
			};
			foreach (Vector3 corner in corners)
			{
				Vector3 p = corner;
				for (Transform tr = wt; tr != null && tr != t; tr = tr.parent)
				{
					p = tr.localRotation * Vector3.Scale(p, tr.localScale) + tr.localPosition;
				}
				if (first) { b = new Bounds(p, Vector3.zero); first = false; }
				else b.Encapsulate(p);
			}
		}
		return b;
	}
}
