// A widget that shows a value as a row of lit segments (upgrade levels, perk levels, challenge progress).
using UnityEngine;

public class UISegmentedProgressBar : UIWidget
{
	UIAtlas mAtlas;
	string mSpriteName = "";
	int mNumSegments = 8;
	int mFillAmount = 0;
	bool mFocusLastLitSegment = false;
	Color mFocusTint = Color.white;
	Color mLitTint = Color.white;
	Color mUnlitTint = Color.white;

	const int kMaxSegments = 50;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				MarkAsChanged();
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			value = value ?? "";
			if (mSpriteName != value)
			{
				mSpriteName = value;
				MarkAsChanged();
			}
		}
	}

	public override Material material
	{
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
		set { }
	}

	public int numSegments
	{
		get { return mNumSegments; }
		set
		{
			int v = Mathf.Clamp(value, 0, kMaxSegments);
			if (mNumSegments != v)
			{
				mNumSegments = v;
				if (mFillAmount > v)
				{
					mFillAmount = v;
				}
				MarkAsChanged();
			}
		}
	}

	public int fillAmount
	{
		get { return mFillAmount; }
		set
		{
			int v = Mathf.Clamp(value, 0, mNumSegments);
			if (mFillAmount != v)
			{
				mFillAmount = v;
				MarkAsChanged();
			}
		}
	}

	public bool focusLastLitSegment
	{
		get { return mFocusLastLitSegment; }
		set
		{
			if (mFocusLastLitSegment != value)
			{
				mFocusLastLitSegment = value;
				MarkAsChanged();
			}
		}
	}

	public Color focusTint
	{
		get { return mFocusTint; }
		set
		{
			if (mFocusTint != value)
			{
				mFocusTint = value;
				MarkAsChanged();
			}
		}
	}

	public Color litTint
	{
		get { return mLitTint; }
		set
		{
			mLitTint = value;
			MarkAsChanged();
		}
	}

	public Color unlitTint
	{
		get { return mUnlitTint; }
		set
		{
			mUnlitTint = value;
			MarkAsChanged();
		}
	}

	public bool IsSegmentLit(int segment)
	{
		return segment >= 0 && segment < mFillAmount;
	}

	public bool IsSegmentFocused(int segment)
	{
		return mFocusLastLitSegment && mFillAmount > 0 && segment == mFillAmount - 1;
	}
}
