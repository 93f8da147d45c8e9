using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UIGrid that tells its owner when it has laid its children out (onReposition) and gives them as
/// a list in layout order, as UITable does; TDUIGridContainer recycles its item widgets by it.
/// </summary>
public class TDUIGrid : UIGrid
{
	public delegate void OnReposition();

	public OnReposition onReposition;

	/// <summary>
	/// The child transforms, ordered by name (the container names its items by index).
	/// </summary>
	public List<Transform> children
	{
		get
		{
			List<Transform> list = new List<Transform>();
			Transform trans = transform;
			for (int i = 0; i < trans.childCount; ++i)
			{
				list.Add(trans.GetChild(i));
			}
			list.Sort(delegate(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
			return list;
		}
	}

	public new void Reposition()
	{
		base.Reposition();
		if (onReposition != null) onReposition();
	}

	/// <summary>
	/// Lays out once repositionNow is set, then reports it.
	/// </summary>
	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}
}
