// Stand-in for NGUI's UILabel (NGUI replacement for running the game outside Unity); it keeps its text and estimates its printed size.
using UnityEngine;

public class UILabel : UIWidget
{

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	UIFont mFont;
	Font mTrueTypeFont;
	string mText = "";
	int mFontSize = 16;
	bool mEncoding = true;
	int mMaxLineCount = 0;
	Overflow mOverflow = Overflow.ShrinkContent;
	bool mApplyGradient = false;
	int mSpacingX = 0;
	int mSpacingY = 0;
	Vector2 mPrintedSize = Vector2.zero;
	bool mShouldBeProcessed = true;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null)
			{
				value = "";
			}
			if (mText != value)
			{
				mText = value;
				MarkAsChanged();
				ProcessText();
			}
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set
		{
			if (mFont != value)
			{
				RemoveFromPanel();
				mFont = value;
				mTrueTypeFont = null;
				MarkAsChanged();
				ProcessText();
			}
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);
			if (mFontSize != value)
			{
				mFontSize = value;
				MarkAsChanged();
				ProcessText();
			}
		}
	}

	public int defaultFontSize
	{
		get { return mFont != null ? mFont.defaultSize : 16; }
	}

	public bool applyGradient
	{
		get { return mApplyGradient; }
		set
		{
			if (mApplyGradient != value)
			{
				mApplyGradient = value;
				MarkAsChanged();
			}
		}
	}

	public string processedText
	{
		get { return mEncoding ? NGUIText.StripSymbols(mText) : mText; }
	}

	public Vector2 printedSize
	{
		get
		{
			if (mShouldBeProcessed)
			{
				ProcessText();
			}
			return mPrintedSize;
		}
	}

	public override Material material
	{
		get
		{
			if (mMat != null)
			{
				return mMat;
			}
			return mFont != null ? mFont.material : null;
		}
		set { base.material = value; }
	}

	public override void MarkAsChanged()
	{
		mShouldBeProcessed = true;
		base.MarkAsChanged();
	}

	/// <summary>
	/// Unlike NGUI, which wraps and lays out real glyphs, this stub only estimates the size. A line
	/// wider than the label counts as ceil(width / label width) lines, so a 250-wide line in a
	/// 100-wide label gives 3. The height is the line count times the font size plus spacing, and
	/// ShrinkContent scales width and height together until they fit.
	/// </summary>
	public void ProcessText()
	{
		mShouldBeProcessed = false;
		string s = processedText;
		if (string.IsNullOrEmpty(s))
		{
			mPrintedSize = Vector2.zero;
			return;
		}
		int fs = mFontSize > 0 ? mFontSize : defaultFontSize;
		float limit = (mOverflow == Overflow.ResizeFreely) ? 0f : mWidth;
		string[] lines = s.Split('\n');
		float w = 0f;
		int lineCount = 0;
		for (int i = 0; i < lines.Length; ++i)
		{
			float lw = MeasureLine(lines[i], fs);
			if (limit > 0f && lw > limit)
			{
				lineCount += Mathf.CeilToInt(lw / limit);
				w = Mathf.Max(w, limit);
			}
			else
			{
				lineCount += 1;
				w = Mathf.Max(w, lw);
			}
		}
		if (mMaxLineCount > 0 && lineCount > mMaxLineCount)
		{
			lineCount = mMaxLineCount;
		}
		float h = lineCount * fs + (lineCount - 1) * mSpacingY;
		if (mOverflow == Overflow.ShrinkContent && h > mHeight && h > 0f)
		{
			float scale = mHeight / h;
			w *= scale;
			h *= scale;
		}
		else if (mOverflow == Overflow.ClampContent && h > mHeight)
		{
			h = mHeight;
		}
		mPrintedSize = new Vector2(w, h);
		if (mOverflow == Overflow.ResizeFreely)
		{
			mWidth = Mathf.Max(minWidth, Mathf.RoundToInt(w));
			mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(h));
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			mHeight = Mathf.Max(minHeight, Mathf.RoundToInt(h));
		}
	}

	float MeasureLine(string line, int fs)
	{
		if (mFont != null && mFont.dynamicFont == null)
		{
			Vector2 size = mFont.CalculatePrintedSize(line, false);
			return size.x * fs / Mathf.Max(1, mFont.defaultSize) + Mathf.Max(0, line.Length - 1) * mSpacingX;
		}
		return NGUIText.EstimateLineWidth(line, fs, mSpacingX);
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Overflow was = mOverflow;
		mOverflow = Overflow.ResizeFreely;
		ProcessText();
		mOverflow = was;
	}
}
