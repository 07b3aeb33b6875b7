// Stand-in for NGUI's UIBasicSprite, the base of UISprite and UITexture (NGUI replacement for running the game outside Unity).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	protected Type mType = Type.Simple;
	protected FillDirection mFillDirection = FillDirection.Radial360;
	protected float mFillAmount = 1f;
	protected bool mInvert = false;

	public virtual Type type
	{
		get { return mType; }
		set
		{
			if (mType != value)
			{
				mType = value;
				MarkAsChanged();
			}
		}
	}

	public FillDirection fillDirection
	{
		get { return mFillDirection; }
		set
		{
			if (mFillDirection != value)
			{
				mFillDirection = value;
				MarkAsChanged();
			}
		}
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mFillAmount != val)
			{
				mFillAmount = val;
				MarkAsChanged();
			}
		}
	}

	public bool invert
	{
		get { return mInvert; }
		set
		{
			if (mInvert != value)
			{
				mInvert = value;
				MarkAsChanged();
			}
		}
	}

	public virtual float pixelSize
	{
		get { return 1f; }
	}

	public override int minWidth
	{
		get
		{
			Type t = type;
			if (t == Type.Sliced || t == Type.Advanced)
			{
				Vector4 b = border * pixelSize;
				int min = Mathf.RoundToInt(b.x + b.z);
				return Mathf.Max(base.minWidth, ((min & 1) == 1) ? min + 1 : min);
			}
			return base.minWidth;
		}
	}

	public override int minHeight
	{
		get
		{
			Type t = type;
			if (t == Type.Sliced || t == Type.Advanced)
			{
				Vector4 b = border * pixelSize;
				int min = Mathf.RoundToInt(b.y + b.w);
				return Mathf.Max(base.minHeight, ((min & 1) == 1) ? min + 1 : min);
			}
			return base.minHeight;
		}
	}
}
