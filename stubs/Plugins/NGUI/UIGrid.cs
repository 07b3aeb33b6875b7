// Stand-in for NGUI's UIGrid (NGUI replacement for running the game outside Unity).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public float cellWidth = 200f;
	public bool hideInactive = true;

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
		return children;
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
		for (int i = 0; i < children.Count; ++i)
		{
			Transform t = children[i];
			// The stub lays out one horizontal row at cellWidth steps. NGUI's UIGrid also offers
			// vertical arrangement, items per line, cell height and sorting.
			t.localPosition = new Vector3(cellWidth * i, 0f, t.localPosition.z);
		}
	}
}
