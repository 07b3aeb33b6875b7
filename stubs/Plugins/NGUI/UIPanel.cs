// Stand-in for NGUI's UIPanel (NGUI replacement for running the game outside Unity).
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public static List<UIPanel> list = new List<UIPanel>();

	public List<UIWidget> widgets = new List<UIWidget>();

	float mAlpha = 1f;
	int mDepth = 0;
	UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	Vector2 mClipSoftness = new Vector2(4f, 4f);
	Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mAlpha != val)
			{
				mAlpha = val;
				SetDirty();
			}
		}
	}

	public override float finalAlpha
	{
		get
		{
			Transform t = transform.parent;
			UIPanel p = t != null ? NGUITools.FindInParents<UIPanel>(t) : null;
			return p != null ? p.finalAlpha * mAlpha : mAlpha;
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				list.Sort(CompareFunc);
			}
		}
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set
		{
			if (mClipping != value)
			{
				mClipping = value;
				SetDirty();
			}
		}
	}

	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set
		{
			if (mClipRange != value)
			{
				mClipRange = value;
				SetDirty();
			}
		}
	}

	public Vector4 clipRange
	{
		get { return baseClipRegion; }
		set { baseClipRegion = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set
		{
			if (mClipOffset != value)
			{
				mClipOffset = value;
				SetDirty();
			}
		}
	}

	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				Vector2 size = GetViewSize();
				return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set
		{
			if (mClipSoftness != value)
			{
				mClipSoftness = value;
				SetDirty();
			}
		}
	}

	public Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None)
		{
			return new Vector2(mClipRange.z, mClipRange.w);
		}
		UIRoot rt = root;
		float h = rt != null ? rt.activeHeight : Screen.height;
		return new Vector2(h * Screen.width / Mathf.Max(1f, (float)Screen.height), h);
	}

	/// <summary>
	/// Equal depths give 0 here, so their order after a sort is not fixed; NGUI breaks such ties by
	/// instance ID.
	/// </summary>
	public static int CompareFunc(UIPanel a, UIPanel b)
	{
		if (a == b)
		{
			return 0;
		}
		if (a == null)
		{
			return -1;
		}
		if (b == null)
		{
			return 1;
		}
		return a.mDepth.CompareTo(b.mDepth);
	}

	public static UIPanel Find(Transform trans)
	{
		return Find(trans, false);
	}

	public static UIPanel Find(Transform trans, bool createIfMissing)
	{
		if (trans == null)
		{
			return null;
		}
		UIPanel panel = NGUITools.FindInParents<UIPanel>(trans);
		if (panel == null && createIfMissing)
		{
			Transform top = trans;
			while (top.parent != null)
			{
				top = top.parent;
			}
			panel = top.gameObject.AddComponent<UIPanel>();
		}
		return panel;
	}

	public void AddWidget(UIWidget w)
	{
		if (w != null && !widgets.Contains(w))
		{
			widgets.Add(w);
			w.MarkAsChanged();
		}
	}

	public void RemoveWidget(UIWidget w)
	{
		widgets.Remove(w);
	}

	public void SetDirty()
	{
		for (int i = 0; i < widgets.Count; ++i)
		{
			if (widgets[i] != null)
			{
				widgets[i].MarkAsChanged();
			}
		}
	}

	public static void RebuildAllDrawCalls(bool sort)
	{
		if (sort)
		{
			list.Sort(CompareFunc);
		}
		for (int i = 0; i < list.Count; ++i)
		{
			list[i].SetDirty();
		}
	}

	public static void RebuildAllDrawCallsNow()
	{
		RebuildAllDrawCalls(true);
		for (int i = 0; i < list.Count; ++i)
		{
			list[i].LateUpdate();
		}
	}

	void OnEnable()
	{
		if (!list.Contains(this))
		{
			list.Add(this);
			list.Sort(CompareFunc);
		}
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			if (w.isActiveAndEnabled && UIPanel.Find(w.transform) == this)
			{
				w.ParentHasChanged();
			}
		}
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void OnDestroy()
	{
		list.Remove(this);
	}

	/// <summary>
	/// Builds no draw calls, unlike NGUI, where the panel fills and submits its draw calls here;
	/// this stub only updates each widget's geometry and drops destroyed widgets from the list.
	/// </summary>
	void LateUpdate()
	{
		for (int i = widgets.Count - 1; i >= 0; --i)
		{
			UIWidget w = widgets[i];
			if (w == null)
			{
				widgets.RemoveAt(i);
			}
			else
			{
				w.UpdateGeometry();
			}
		}
	}
}
