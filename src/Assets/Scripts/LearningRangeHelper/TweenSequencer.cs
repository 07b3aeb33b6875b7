/*
 * Reveals a list of UI objects one at a time. Play hides and resets them all, waits an initial
 * delay, then activates each in turn at a fixed interval, starting its UITweeners, particle
 * systems and audio. Buttons listed as locked are disabled from Reset until the sequence ends or
 * is skipped. When m_SkipOnTap is set, a tap during the reveal calls Skip, which shows every
 * object with its tweens skipped. Callers poll IsFinished and WasSkipped after Play to learn the
 * outcome.
 */
using UnityEngine;

public class TweenSequencer : MonoBehaviour 
{
	public float			m_Delay = 0.2f;
	public bool				m_SkipOnTap = true;
	public GameObject[]		m_TweenObjects;
	public GameObject[]		m_ButtonsLockedDuringTween;
	public float			m_InitialDelay = 0.35f;

	/// <summary>
	/// Index of the next object to reveal; it equals the array length once all have been started or
	/// the sequence was skipped.
	/// </summary>
	protected int			m_iNext = 0;
	protected bool			m_bActive = false;
	/// <summary>
	/// Seconds until the next reveal. It starts at 0, so the first object appears as soon as the
	/// initial delay runs out.
	/// </summary>
	protected float			m_fTimer = 0;
	protected bool			m_bFinished = false;
	protected bool			m_bSkipped = false;

	protected float			m_fInitialDelay = 0;

	void Start() 
	{
		// Hides everything at scene start, so the objects stay invisible until Play is called.
		Reset();
	}

	void Update()
	{
		if ( m_bActive && m_SkipOnTap && Input.GetMouseButtonDown( 0 ) && IsTweening() )
		{
			// skip over to the end of tweening, this will spawn all tweens and make them visible
			Skip();
			// skip from resetting tween to start conditions
			m_iNext = m_TweenObjects.Length;
		}

		if ( m_bActive )
		{
			if( m_fInitialDelay > 0 )
			{
				// Uses Gameplay's GetUnpausableDeltaTime when a Gameplay instance exists, and
				// Time.deltaTime otherwise.
				m_fInitialDelay -= Gameplay.GetInstance() ? Gameplay.GetInstance().GetUnpausableDeltaTime() : Time.deltaTime;
			}
			else
			{
				if ( m_iNext < m_TweenObjects.Length )
				{
					float fDeltaTime = Time.deltaTime;
					if ( Gameplay.GetInstance() )
					{
						fDeltaTime = Gameplay.GetInstance().GetUnpausableDeltaTime();
					}
					
					m_fTimer = MathUtil.Max( 0, m_fTimer - fDeltaTime );
					if ( m_fTimer <= 0 )
					{
						GameObject obj = m_TweenObjects[ m_iNext ];
						if ( obj != null )
						{
							obj.SetActive( true );
							StartTweenRecursive( obj, false );

							AudioSource audio = obj.GetComponent< AudioSource >();
							if ( audio != null )
							{
								audio.Play();
							}
						}

						m_iNext++;

						// skip tweening for any screen objects that have inactive parents
						while( m_iNext != m_TweenObjects.Length && ( m_TweenObjects[m_iNext].transform.parent.gameObject.activeInHierarchy == false ) )
						{
							m_iNext++;
						}
						
						// With m_Delay 0.2 and three objects, reveals happen at 0, 0.2 and 0.4
						// seconds after the initial delay.
						m_fTimer = m_Delay;
					}
				}

				if ( m_iNext == m_TweenObjects.Length )
				{
					// The sequence ends only when every tween on the last array element and its
					// children has reached factor 1; tweens on earlier objects are not waited on.
					if ( !IsTweeningRecursive( m_TweenObjects[ m_iNext - 1 ] ) )
					{
						// wait for touch up after last tween has set off until launching screen is active
						// also prevents touch ups from shortcutting the tween sequence 
						if( Input.GetMouseButton( 0 ) == false )
						{
							m_bActive = false;

							EnableLockedButtons( true );

							m_bFinished = true;
						}
					}
				}
			}
		}
	}

	public void Play()
	{
		Reset();

		m_fInitialDelay = m_InitialDelay;
		m_iNext = 0;
		m_fTimer = 0;
		m_bActive = true;
		m_bFinished = false;
		m_bSkipped = false;
	}

	public void Skip()
	{
		m_bSkipped = true;
		m_bFinished = true;
		
		// Stop Per Frame Updates
		m_bActive = false;

		EnableLockedButtons( true );

		// Visibly Place all widget and return to original positions
		foreach ( GameObject obj in m_TweenObjects )
		{
			if ( obj != null )
			{
				obj.SetActive( true );
				CancelTweenRecursive( obj, true );				
			}
		}
	}

	public void Reset()
	{
		// Make invisible and reset positions to start position
		foreach ( GameObject obj in m_TweenObjects )
		{
			if ( obj != null )
			{
				CancelTweenRecursive( obj, false );
				obj.SetActive( false );
			}
		}

		EnableLockedButtons( false );
	}

	public void EnableLockedButtons( bool bEnable )
	{
		foreach( GameObject buttonObject in m_ButtonsLockedDuringTween )
		{
			if( buttonObject != null )
			{
				UIButton button = buttonObject.GetComponent< UIButton >();
				if( button != null )
				{
					button.isEnabled = bEnable;
				}
			}
		}
	}

	public bool IsTweening()
	{
		// True only while objects remain to be activated; tweens that have already started may
		// still be running after this turns false.
		if ( m_iNext < m_TweenObjects.Length )
		{
			return true;
		}
		return false;
	}

	public bool IsFinished()
	{
		return m_bFinished;
	}

	public bool WasSkipped()
	{
		return m_bSkipped;
	}

	private void StartTweenRecursive( GameObject obj, bool bReverse )
	{
		// Tween current
		UITweener[] tweens = obj.GetComponents< UITweener >();
		foreach( UITweener tween in tweens )
		{
			// Passing bReverse false plays each tween forward; true would play it backward.
			tween.Play( !bReverse );
		}

		// also tween any particle systems
		ParticleSystem[] particle_systems = obj.GetComponents< ParticleSystem >();
		foreach( ParticleSystem ps in particle_systems )
		{
			ps.Play();
		}

		// Tween children
		int iNumChildren = obj.transform.childCount;
		for ( int i = 0; i < iNumChildren; ++i )
		{
			GameObject child = obj.transform.GetChild( i ).gameObject;
			StartTweenRecursive( child, bReverse );
		}
	}

	private void CancelTweenRecursive( GameObject obj, bool bVisible )
	{
		// Tween current
		UITweener[] tweens = obj.GetComponents< UITweener >();
		foreach( UITweener tween in tweens )
		{
			if ( bVisible )
			{
				tween.Skip();
			}
			else
			{
				tween.Reset();
			}
		}

		// Tween children
		int iNumChildren = obj.transform.childCount;
		for ( int i = 0; i < iNumChildren; ++i )
		{
			GameObject child = obj.transform.GetChild( i ).gameObject;
			CancelTweenRecursive( child, bVisible );
		}
	}

	private bool IsTweeningRecursive( GameObject obj )
	{
		// Tween current
		UITweener[] tweens = obj.GetComponents< UITweener >();
		foreach( UITweener tween in tweens )
		{
			// Any factor below 1 counts as still running, so a tween that has not advanced keeps
			// the sequence waiting.
			if ( tween.tweenFactor < 1.0f )
			{
				return true;
			}
		}

		// Tween children
		int iNumChildren = obj.transform.childCount;
		for ( int i = 0; i < iNumChildren; ++i )
		{
			GameObject child = obj.transform.GetChild( i ).gameObject;
			if ( IsTweeningRecursive( child ) == true )
			{
				return true;
			}
		}
		return false;
	}
}
