// Stand-in for NGUI's UIWidget (NGUI replacement for running the game outside Unity).
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected Material mMat;
	protected bool mChanged = true;
	protected UIPanel mPanel;

	public UIGeometry geometry = new UIGeometry();

	UIDrawCall mDrawCall;

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				MarkAsChanged();
			}
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a != value)
			{
				mColor.a = value;
				MarkAsChanged();
			}
		}
	}

	public override float finalAlpha
	{
		get
		{
			UIPanel p = mPanel != null ? mPanel : NGUITools.FindInParents<UIPanel>(transform);
			return mColor.a * (p != null ? p.finalAlpha : 1f);
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				MarkAsChanged();
			}
		}
	}

	public Vector2 pivotOffset
	{
		get { return NGUIMath.GetPivotOffset(pivot); }
	}

	public int width
	{
		get { return mWidth; }
		set
		{
			int min = minWidth;
			if (value < min)
			{
				value = min;
			}
			if (mWidth != value)
			{
				mWidth = value;
				MarkAsChanged();
			}
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int min = minHeight;
			if (value < min)
			{
				value = min;
			}
			if (mHeight != value)
			{
				mHeight = value;
				MarkAsChanged();
			}
		}
	}

	public virtual int minWidth
	{
		get { return 2; }
	}

	public virtual int minHeight
	{
		get { return 2; }
	}

	public virtual Vector4 border
	{
		get { return Vector4.zero; }
		set { }
	}

	public Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;
			return new Vector3[]
			{
				new Vector3(x0, y0, 0f),
				new Vector3(x0, y1, 0f),
				new Vector3(x1, y1, 0f),
				new Vector3(x1, y0, 0f),
			};
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			Transform t = transform;
			for (int i = 0; i < 4; ++i)
			{
				corners[i] = t.TransformPoint(corners[i]);
			}
			return corners;
		}
	}

	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				CreatePanel();
			}
			return mPanel;
		}
		set { mPanel = value; }
	}

	public UIDrawCall drawCall
	{
		get
		{
			if (mDrawCall != null && (!mDrawCall.isActive || mDrawCall.baseMaterial != material))
			{
				mDrawCall = null;
			}
			if (mDrawCall == null && material != null && isActiveAndEnabled && mPanel != null)
			{
				mDrawCall = UIDrawCall.Create(mPanel, material, mainTexture, shader);
			}
			return mDrawCall;
		}
	}

	public virtual Material material
	{
		get { return mMat; }
		set
		{
			if (mMat != value)
			{
				mMat = value;
				MarkAsChanged();
			}
		}
	}

	public virtual Texture mainTexture
	{
		get
		{
			Material mat = material;
			return mat != null ? mat.mainTexture : null;
		}
		set { }
	}

	public virtual Shader shader
	{
		get
		{
			Material mat = material;
			return mat != null ? mat.shader : null;
		}
		set { }
	}

	public virtual void MarkAsChanged()
	{
		mChanged = true;
	}

	public void CreatePanel()
	{
		if (mPanel == null)
		{
			mPanel = UIPanel.Find(transform, true);
			if (mPanel != null && isActiveAndEnabled)
			{
				mPanel.AddWidget(this);
			}
		}
	}

	public void RemoveFromPanel()
	{
		if (mPanel != null)
		{
			mPanel.RemoveWidget(this);
			mPanel = null;
		}
		mDrawCall = null;
	}

	public void ParentHasChanged()
	{
		UIPanel p = UIPanel.Find(transform, false);
		if (p != mPanel)
		{
			RemoveFromPanel();
			mPanel = p;
			if (mPanel != null && isActiveAndEnabled)
			{
				mPanel.AddWidget(this);
			}
		}
		MarkAsChanged();
	}

	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}

	public Bounds CalculateBounds(Transform relativeParent)
	{
		Vector3[] corners = relativeParent == null ? localCorners : worldCorners;
		if (relativeParent != null)
		{
			for (int i = 0; i < 4; ++i)
			{
				corners[i] = relativeParent.InverseTransformPoint(corners[i]);
			}
		}
		Bounds b = new Bounds(corners[0], Vector3.zero);
		for (int i = 1; i < 4; ++i)
		{
			b.Encapsulate(corners[i]);
		}
		return b;
	}

	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
	}

	// the panel fills a changed widget's geometry, as NGUI does before it draws
	internal void UpdateGeometry()
	{
		if (mChanged)
		{
			geometry.Clear();
			OnFill(geometry.verts, geometry.uvs, geometry.cols);
		}
		mChanged = false;
	}

	protected virtual void OnEnable()
	{
		if (mPanel == null)
		{
			mPanel = UIPanel.Find(transform, false);
		}
		if (mPanel != null)
		{
			mPanel.AddWidget(this);
		}
		MarkAsChanged();
	}

	protected virtual void OnDisable()
	{
		RemoveFromPanel();
	}

	protected virtual void OnDestroy()
	{
		RemoveFromPanel();
	}

	public virtual void Update()
	{
		if (mPanel != null && !transform.IsChildOf(mPanel.transform))
		{
			ParentHasChanged();
		}
		if (mPanel == null)
		{
			mPanel = UIPanel.Find(transform, false);
			if (mPanel != null)
			{
				mPanel.AddWidget(this);
			}
		}
	}
}
