// Stand-in for NGUI's UIGrid (NGUI replacement for running the game outside Unity).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public OnReposition onReposition;
	public System.Comparison<Transform> onCustomSort;

	bool mReposition = false;

	public bool repositionNow
	{
		get { return mReposition; }
		set
		{
			if (value)
			{
				mReposition = true;
				enabled = true;
			}
		}
	}

	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || (t != null && t.gameObject.activeSelf))
			{
				children.Add(t);
			}
		}
		if (sorting != Sorting.None)
		{
			if (sorting == Sorting.Alphabetic)
			{
				StableSort(children, SortByName);
			}
			else if (sorting == Sorting.Horizontal)
			{
				StableSort(children, SortHorizontal);
			}
			else if (sorting == Sorting.Vertical)
			{
				StableSort(children, SortVertical);
			}
			else if (onCustomSort != null)
			{
				StableSort(children, onCustomSort);
			}
		}
		return children;
	}

	static void StableSort(List<Transform> list, System.Comparison<Transform> comparison)
	{
		List<Transform> copy = new List<Transform>(list);
		list.Sort((a, b) =>
		{
			int result = comparison(a, b);
			return result != 0 ? result : copy.IndexOf(a).CompareTo(copy.IndexOf(b));
		});
	}

	public static int SortByName(Transform a, Transform b)
	{
		return string.CompareOrdinal(a.name, b.name);
	}

	public static int SortHorizontal(Transform a, Transform b)
	{
		return a.localPosition.x.CompareTo(b.localPosition.x);
	}

	public static int SortVertical(Transform a, Transform b)
	{
		return b.localPosition.y.CompareTo(a.localPosition.y);
	}

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (mReposition)
		{
			Reposition();
		}
	}

	public void Reposition(bool immediate)
	{
		Reposition();
	}

	public void Reposition()
	{
		mReposition = false;
		List<Transform> children = GetChildList();
		int x = 0;
		int y = 0;
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			float depth = t.localPosition.z;
			Vector3 pos = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);
			t.localPosition = pos;
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (keepWithinPanel)
		{
			UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (sv != null)
			{
				sv.RestrictWithinBounds(true);
				sv.UpdateScrollbars(true);
			}
		}
		if (onReposition != null)
		{
			onReposition();
		}
	}
}
