// Stand-in for NGUI's UIFont, a bitmap font (NGUI replacement for running the game outside Unity); sizes are estimated from character counts.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	Material mMat;
	UIAtlas mAtlas;
	int mDefaultSize = 16;
	float mPixelSize = 1f;
	int mSpacingX = 0;
	int mSpacingY = 0;
	Font mDynamicFont;
	UIFont mReplacement;

	public Material material
	{
		get
		{
			if (mReplacement != null)
			{
				return mReplacement.material;
			}
			if (mAtlas != null)
			{
				return mAtlas.spriteMaterial;
			}
			return mMat;
		}
		set
		{
			if (mReplacement != null)
			{
				mReplacement.material = value;
			}
			else
			{
				mMat = value;
			}
		}
	}

	public float pixelSize
	{
		get
		{
			if (mReplacement != null)
			{
				return mReplacement.pixelSize;
			}
			return mAtlas != null ? mAtlas.pixelSize : mPixelSize;
		}
		set
		{
			if (mReplacement != null)
			{
				mReplacement.pixelSize = value;
			}
			else
			{
				mPixelSize = Mathf.Clamp(value, 0.25f, 4f);
			}
		}
	}

	public int defaultSize
	{
		get { return mReplacement != null ? mReplacement.defaultSize : mDefaultSize; }
		set
		{
			if (mReplacement != null)
			{
				mReplacement.defaultSize = value;
			}
			else
			{
				mDefaultSize = Mathf.Max(1, value);
			}
		}
	}

	public int horizontalSpacing
	{
		get { return mReplacement != null ? mReplacement.horizontalSpacing : mSpacingX; }
		set { mSpacingX = value; }
	}

	public int verticalSpacing
	{
		get { return mReplacement != null ? mReplacement.verticalSpacing : mSpacingY; }
		set { mSpacingY = value; }
	}

	public Font dynamicFont
	{
		get { return mReplacement != null ? mReplacement.dynamicFont : mDynamicFont; }
		set
		{
			if (mReplacement != null)
			{
				mReplacement.dynamicFont = value;
			}
			else
			{
				mDynamicFont = value;
			}
		}
	}

	public Vector2 CalculatePrintedSize(string text)
	{
		return CalculatePrintedSize(text, true);
	}

	public Vector2 CalculatePrintedSize(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text))
		{
			return Vector2.zero;
		}
		if (encoding)
		{
			text = NGUIText.StripSymbols(text);
		}
		// The size comes only from character counts at defaultSize, ignoring glyph data and any
		// dynamic font: "abc" at size 16 with no spacing gives 24 by 16, whereas NGUI measures
		// each glyph.
		return NGUIText.EstimateSize(text, defaultSize, horizontalSpacing, verticalSpacing);
	}
}
