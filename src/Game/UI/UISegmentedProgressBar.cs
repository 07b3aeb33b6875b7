// A widget that shows a value as a row of lit segments (upgrade levels, perk levels, challenge progress).
using UnityEngine;

public class UISegmentedProgressBar : UIWidget
{
	UIAtlas mAtlas;
	/// <summary>
	/// Invariant kept by both setters: 0 &lt;= mFillAmount &lt;= mNumSegments &lt;= kMaxSegments.
	/// </summary>
	int mNumSegments = 8;
	int mFillAmount = 0;
	bool mFocusLastLitSegment = false;
	Color mFocusTint = Color.white;

	const int kMaxSegments = 50;

	public override Material material
	{
		// The material comes only from the atlas, so assigning material has no effect.
		get { return mAtlas != null ? mAtlas.spriteMaterial : null; }
		set { }
	}

	public int numSegments
	{
		get { return mNumSegments; }
		set
		{
			// Example: setting 80 gives 50 segments. Shrinking from 8 to 5 segments with 7 lit
			// drops the fill to 5 before MarkAsChanged.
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
			// The fill is clamped against the current segment count, so set numSegments first.
			// Setting 10 with 8 segments stores 8, and raising the segment count later does not
			// restore the lost 2.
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
			// Like the other setters, this marks the widget changed only when the value really
			// differs.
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
}
