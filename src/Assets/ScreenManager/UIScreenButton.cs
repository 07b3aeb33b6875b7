/*
 * Button that switches its collider on or off every frame so it only takes input while its own
 * enabled flag is set and the UIScreen above it, or else the manager's current screen, accepts
 * input. Clicks are also ignored while that screen fades; otherwise they play a sound and send a
 * message naming a method to a target object. Changes to the enabled flag tint the tween target
 * through UpdateColor.
 */
using UnityEngine;

/// <summary>
/// Slightly trimmed and altered UIButton that respects the state of its screen.
/// </summary>

[ AddComponentMenu("NGUI/Interaction/Button") ]
public class UIScreenButton : UIButtonColor
{
	public AudioClip	pressedSound			= null;
	public GameObject	onClickTarget			= null;
	public string		onClickFunctionName		= null;
	public Color		disabledColor			= Color.grey;
	public bool			m_bForceEnable			= false;

	protected UIScreen	m_Screen				= null;
	protected bool		m_bIsEnabled			= true;

	public static void Log(string strString = "")
	{
		return;
	}

	protected override void OnEnable()
	{
		Log( name + " collider state " + collider.enabled );
		if (isEnabled)
		{
			base.OnEnable();
		}
		else
		{
			UpdateColor(false, true);
		}
	}

	public void Awake()
	{
		m_Screen = FindScreen( gameObject );

		Log( name + " collider state " + collider.enabled );
		// A collider that starts disabled marks the button disabled, so Update keeps it off.
		if( null != collider && collider.enabled == false )
			m_bIsEnabled = false;
	}

	public override void OnHover (bool isOver)
	{
		if (isEnabled) base.OnHover(isOver);
	}
	
	public override void OnPress (bool isPressed)
	{
		if (isEnabled) base.OnPress(isPressed);
	}

	UIScreen FindScreen( GameObject go )
	{
		UIScreen screen = go.GetComponent<UIScreen>();
		if( screen != null )
			return screen;
		else if( go.transform.parent != null )
			return FindScreen( go.transform.parent.gameObject );
		else
		{
		    return null;
        }
    }

    protected bool CanScreenProcessInput()
    {
		if( m_Screen == null )
			m_Screen = FindScreen( gameObject );

        UIScreen currentScreen = (m_Screen == null) ? UIScreenManager.GetInstance().GetCurrentScreen() : m_Screen;
		// With no screen found at all, input is allowed.
		if (currentScreen == null)
			return true;

        return currentScreen.CanProcessInput();
    }

	public virtual void Update()
	{
		Collider col = collider;
		if (col)
		{
			// Outside play mode the screen state is ignored, so only m_bIsEnabled counts.
			bool enabled = m_bIsEnabled && (CanScreenProcessInput() || false == Application.isPlaying); 

			// m_bForceEnable turns the collider on for a single frame, as it is cleared here; the
			// next Update recomputes from the normal rule.
			if (m_bForceEnable)
			{
				enabled = true;
				m_bForceEnable = false;
			}

			if ( enabled != col.enabled)
			{
				Log("UIScreenButton " + gameObject.name + " setting collider to " + enabled + " m_bIsEnabled " + m_bIsEnabled + " canprocess " + CanScreenProcessInput());
				col.enabled = enabled;
			}
		}
	}

	public bool isEnabled
	{
		get
		{
			return m_bIsEnabled;
		}
		set
		{
			// The colour only changes when the value actually changes.
			if ( m_bIsEnabled != value )
			{
				m_bIsEnabled = value;
				UpdateColor(value, false);
			}
		}
	}

	public virtual void OnClick()
	{
		if( m_Screen != null && m_Screen.IsFading() )
			return;

		if( CanScreenProcessInput() == false )
		{
			Log( "Button '" + name + "' disabled due to screen state" );
			return;
		}

		Log( "Button '" + name + "' active, calling '" + onClickFunctionName + "'" );
		if(pressedSound != null)
			NGUITools.PlaySound(pressedSound, 1.0f, 1.0f );

		if (string.IsNullOrEmpty(onClickFunctionName))
			return;

		if (onClickTarget == null)
			onClickTarget = this.gameObject;

		// The target is passed as the message argument; DontRequireReceiver means a missing method
		// raises no error.
		onClickTarget.SendMessage( onClickFunctionName, onClickTarget, SendMessageOptions.DontRequireReceiver );
	}

	public void UpdateColor (bool shouldBeEnabled, bool immediate)
	{
		if (tweenTarget)
		{
			Log( "gameObject " + gameObject.name + " shouldBeEnabled " + shouldBeEnabled + " immediate " + immediate + " tweentarget " + tweenTarget.name );
			Color c = shouldBeEnabled ? defaultColor : disabledColor;
			// Immediate snaps to the end colour and stops the tween instead of fading over 0.15
			// seconds.
			TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
			if (immediate && tc != null)
			{
				tc.color = c;
				tc.enabled = false;
			}
		}
	}
}
