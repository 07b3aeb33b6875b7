// Stand-in for NGUI's UIButtonColor (NGUI replacement for running the game outside Unity).
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	[System.NonSerialized]
	public GameObject tweenTarget;

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	protected Color mColor = Color.white;
	protected bool mStarted = false;
	protected bool mHighlighted = false;
	protected bool mPressed = false;

	public Color defaultColor
	{
		get
		{
			Start();
			return mColor;
		}
		set
		{
			Start();
			mColor = value;
		}
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	void Start()
	{
		if (!mStarted)
		{
			mStarted = true;
			Init();
		}
	}

	protected void Init()
	{
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null)
		{
			mColor = widget.color;
			return;
		}
		Renderer ren = tweenTarget.GetComponent<Renderer>();
		if (ren != null)
		{
			mColor = ren.material.color;
			return;
		}
		Light lt = tweenTarget.GetComponent<Light>();
		if (lt != null)
		{
			mColor = lt.color;
			return;
		}
		widget = tweenTarget.GetComponentInChildren<UIWidget>();
		if (widget != null)
		{
			mColor = widget.color;
		}
	}

	protected virtual void OnEnable()
	{
		if (mStarted)
		{
			OnHover(UICamera.IsHighlighted(gameObject));
		}
	}

	protected virtual void OnDisable()
	{
		if (mStarted && tweenTarget != null)
		{
			TweenColor tc = tweenTarget.GetComponent<TweenColor>();
			if (tc != null)
			{
				tc.value = mColor;
				tc.enabled = false;
			}
		}
		mHighlighted = false;
		mPressed = false;
	}

	public virtual void OnHover(bool isOver)
	{
		if (enabled)
		{
			if (!mStarted)
			{
				Start();
			}
			if (tweenTarget != null)
			{
				TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
			}
			mHighlighted = isOver;
		}
	}

	public virtual void OnPress(bool isPressed)
	{
		if (enabled)
		{
			if (!mStarted)
			{
				Start();
			}
			mPressed = isPressed;
			if (tweenTarget != null)
			{
				Color target = isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : mColor);
				TweenColor.Begin(tweenTarget, duration, target);
			}
		}
	}
}
