// Stand-in for NGUI's UIButton (NGUI replacement for running the game outside Unity).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public override bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			// With no collider this stub reports the button as enabled and never checks a
			// Collider2D; NGUI also checks Collider2D and reports disabled when neither collider
			// is enabled.
			Collider col = collider;
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled != value)
			{
				Collider col = collider;
				if (col != null)
				{
					col.enabled = value;
				}
				else
				{
					enabled = value;
				}
				UpdateColor(value, false);
			}
		}
	}

	protected override void OnEnable()
	{
		if (isEnabled)
		{
			base.OnEnable();
		}
		else
		{
			UpdateColor(false, true);
		}
	}

	public override void OnHover(bool isOver)
	{
		if (isEnabled)
		{
			base.OnHover(isOver);
		}
	}

	public override void OnPress(bool isPressed)
	{
		if (isEnabled)
		{
			base.OnPress(isPressed);
		}
	}

	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		if (!mStarted)
		{
			mStarted = true;
			Init();
		}
		if (tweenTarget == null)
		{
			return;
		}
		Color c = shouldBeEnabled ? defaultColor : disabledColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
		if (tc != null && immediate)
		{
			tc.value = c;
			tc.enabled = false;
		}
	}
}
