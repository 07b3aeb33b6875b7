// Stand-in for NGUI's UIProgressBar (NGUI replacement for running the game outside Unity).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public enum FillDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom,
	}

	public static UIProgressBar current;

	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	UIWidget mFG;
	UIWidget mBG;
	FillDirection mFill = FillDirection.LeftToRight;
	float mValue = 1f;
	int mFullSize = -1;

	public float value
	{
		get
		{
			if (numberOfSteps > 1)
			{
				return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			}
			return mValue;
		}
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue != val)
			{
				float before = this.value;
				mValue = val;
				if (before != this.value)
				{
					ForceUpdate();
					if (current == null && NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
					{
						current = this;
						try
						{
							EventDelegate.Execute(onChange);
						}
						finally
						{
							current = null;
						}
					}
				}
			}
		}
	}

	void Start()
	{
		// In this stub the foreground and background are not fields set in the inspector. The
		// first widget on a child object becomes the foreground, and this object's own widget
		// becomes the background.
		if (mFG == null)
		{
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			{
				if (w.gameObject != gameObject)
				{
					mFG = w;
					break;
				}
			}
		}
		if (mBG == null)
		{
			mBG = GetComponent<UIWidget>();
		}
		ForceUpdate();
	}

	public virtual void ForceUpdate()
	{
		if (mFG == null)
		{
			return;
		}
		float val = value;
		UIBasicSprite sprite = mFG as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			if (mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft)
			{
				sprite.fillDirection = UIBasicSprite.FillDirection.Horizontal;
			}
			else
			{
				sprite.fillDirection = UIBasicSprite.FillDirection.Vertical;
			}
			sprite.invert = mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom;
			sprite.fillAmount = val;
			return;
		}
		// Other foregrounds are resized: the width or height first seen is scaled by the value, so
		// 200 at 0.25 gives 50. NGUI instead narrows the foreground's draw region.
		bool horizontal = mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft;
		if (mFullSize < 0)
		{
			mFullSize = horizontal ? mFG.width : mFG.height;
		}
		int size = Mathf.RoundToInt(mFullSize * val);
		if (horizontal)
		{
			mFG.width = size;
		}
		else
		{
			mFG.height = size;
		}
		mFG.enabled = val > 0.001f;
	}
}
