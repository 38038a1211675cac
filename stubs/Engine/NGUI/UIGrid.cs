// Stand-in for NGUI's UIGrid (not the real library): lays its child transforms out in cells, row by row or column by column.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnReposition(GameObject grid);

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>Cells per row (Horizontal) or per column (Vertical); 0 for one line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Whether children are laid out by name rather than by their order.</summary>
	public bool sorted = false;
	/// <summary>Whether inactive children are left out.</summary>
	public bool hideInactive = true;
	/// <summary>Set to lay the grid out on its next Update.</summary>
	public bool repositionNow = false;
	/// <summary>Called after each layout.</summary>
	public OnReposition onReposition;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>The number of active direct children.</summary>
	public int ActiveDirectChildrenCount()
	{
		int count = 0;
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
			if (t.GetChild(i).gameObject.activeSelf) ++count;
		return count;
	}

	/// <summary>Lays the grid out now (immediate) or on its next Update.</summary>
	public void Reposition(bool immediate)
	{
		if (immediate) Reposition();
		else repositionNow = true;
	}

	/// <summary>Places each (active) child in its cell: x by column times cellWidth, y down by row times cellHeight.</summary>
	public void Reposition()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform child = myTrans.GetChild(i);
			if (child != null && (!hideInactive || child.gameObject.activeSelf)) list.Add(child);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0;
		int y = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		if (onReposition != null) onReposition(gameObject);
	}
}
