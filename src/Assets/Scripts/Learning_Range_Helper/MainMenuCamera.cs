/*
 * Moves the menu camera between start, map and credits viewpoints. SetState either snaps to a
 * viewpoint, skipping any running tween, or starts a TweenTransformByObjects move from the
 * viewpoint currently followed to the new one. While the tween component is disabled, Update turns
 * a TweenTo state into its matching Follow state and copies the followed object's position,
 * rotation and scale onto this camera. Start skips every UITweener on the object so it begins at
 * rest.
 */
using UnityEngine;

public class MainMenuCamera : MonoBehaviour
{
	/// <summary>
	/// Follow states hold the camera on one viewpoint; TweenTo states mark a move in progress
	/// toward the named viewpoint.
	/// </summary>
	public enum EMainMenuCameraState
	{
		Uninitialised,
		FollowStartCamera,
		FollowMapCamera,
		FollowCreditsCamera,
		TweenToStartCamera,
		TweenToCreditsCamera,
		TweenToMapCamera,
		TweenFromCreditsCamera,
	};

	public GameObject m_MapCamera;
	public GameObject m_StartCamera;
	public GameObject m_CreditsCamera;

	private GameObject m_Follow;
	private EMainMenuCameraState m_eState = EMainMenuCameraState.Uninitialised;
	/// <summary>
	/// The state held before the current one. TweenFromCreditsCamera reads it to pick its
	/// destination.
	/// </summary>
	private EMainMenuCameraState m_eLastState = EMainMenuCameraState.Uninitialised;

	// This needs to match the tween time on the buttons.
	public float m_TweenMapStartTime = 1.5f;
	public float m_TweenCreditsTime = 2.5f;

	public EMainMenuCameraState GetState()
	{
		return m_eState;
	}

	public void SetState( EMainMenuCameraState eState )
	{
		// Requesting the current state again does nothing, so a repeated request does not restart
		// a tween.
		if ( eState != m_eState )
		{
			switch( eState )
			{
			case EMainMenuCameraState.Uninitialised:
			case EMainMenuCameraState.FollowStartCamera:
			{
				m_Follow = m_StartCamera;
				TweenSkip();
			}
				break;
			case EMainMenuCameraState.TweenToStartCamera:
			{
				switch( m_eState )
				{
				case EMainMenuCameraState.FollowMapCamera:
				{
					TweenCamera( m_MapCamera, m_StartCamera, m_TweenMapStartTime );
				}
					break;
				case EMainMenuCameraState.FollowCreditsCamera:
				{
					TweenCamera( m_CreditsCamera, m_StartCamera, m_TweenMapStartTime );
				}
					break;
				default:
				{
					// From any other state, the move starts from this camera object's own
					// transform.
					TweenCamera( gameObject, m_StartCamera, m_TweenMapStartTime );
				}
					break;
				}
			}
				break;
			case EMainMenuCameraState.FollowMapCamera:
			{
				m_Follow = m_MapCamera;
				TweenSkip();
			}
				break;
			case EMainMenuCameraState.TweenToMapCamera:
			{
				switch( m_eState )
				{
				case EMainMenuCameraState.FollowStartCamera:
				{
					TweenCamera( m_StartCamera, m_MapCamera, m_TweenMapStartTime );
				}
					break;
				case EMainMenuCameraState.FollowCreditsCamera:
				{
					TweenCamera( m_CreditsCamera, m_MapCamera, m_TweenMapStartTime );
				}
					break;
				default:
				{
					TweenCamera( gameObject, m_MapCamera, m_TweenMapStartTime );
				}
					break;
				}
			}
				break;
			case EMainMenuCameraState.FollowCreditsCamera:
			{
				m_Follow = m_CreditsCamera;
				TweenSkip();
			}
				break;
			case EMainMenuCameraState.TweenToCreditsCamera:
			{
				switch( m_eState )
				{
				case EMainMenuCameraState.FollowMapCamera:
					{
						TweenCamera( m_MapCamera, m_CreditsCamera, m_TweenCreditsTime );
					}
					break;
				case EMainMenuCameraState.FollowStartCamera:
					{
						TweenCamera( m_StartCamera, m_CreditsCamera, m_TweenCreditsTime );
					}
					break;
				default:
					{
						TweenCamera( gameObject, m_CreditsCamera, m_TweenCreditsTime );
					}
					break;
				}
			}
				break;
			case EMainMenuCameraState.TweenFromCreditsCamera:
				{
					// The back button from the map screen maps to immediate return, the back button on the main menu back to the map screen.
					// This needs to mapped onto the credit camera moves which are opposite.
					if( m_eLastState == EMainMenuCameraState.FollowMapCamera )
					{
						TweenCamera( m_CreditsCamera, m_MapCamera, m_TweenCreditsTime );
					}
					else
					{
						TweenCamera( m_CreditsCamera, m_StartCamera, m_TweenCreditsTime );
					}
				}
				break;
			}

			// The previous state is recorded before m_eState is overwritten. Update's
			// TweenTo-to-Follow change leaves m_eLastState untouched.
			m_eLastState = m_eState;
			m_eState = eState;
		}
	}

	private void TweenSkip()
	{
		TweenTransformByObjects tween = GetComponent<TweenTransformByObjects>();
		// Only an enabled tween is skipped; an idle one is left alone.
		if ( tween.enabled )
		{
			tween.Skip();
		}
	}

	private void TweenCamera( GameObject objFrom, GameObject objTo, float fTime )
	{
		TweenTransformByObjects tween = GetComponent<TweenTransformByObjects>();
		tween.SetFrom( objFrom );
		tween.SetTo( objTo );
		tween.SetTime( fTime );
		// The tween is enabled before Reset and Play. m_Follow points at the target at once, but
		// Update only copies it after the tween component is disabled again.
		tween.enabled = true;
		tween.Reset();
		tween.Play( true );

		m_Follow = objTo;
	}

	void Start() 
	{
		UITweener[] tweens = GetComponents<UITweener>();
		foreach( UITweener tween in tweens )
		{
			tween.Skip();
		}
	}

	void Update()
	{
		TweenTransformByObjects tween = GetComponent<TweenTransformByObjects>();
		// While the tween is enabled it drives the transform, so following and the
		// TweenTo-to-Follow state change wait until it is disabled.
		if (!tween.enabled)
		{
			switch ( m_eState )
			{
			case EMainMenuCameraState.Uninitialised:
			case EMainMenuCameraState.FollowStartCamera: // Default state
			case EMainMenuCameraState.FollowMapCamera:
			case EMainMenuCameraState.FollowCreditsCamera:
				{
				}	
				break;
			case EMainMenuCameraState.TweenToCreditsCamera:
				{
					m_eState = EMainMenuCameraState.FollowCreditsCamera;
				}
				break;
			case EMainMenuCameraState.TweenToMapCamera:
				{
					m_eState = EMainMenuCameraState.FollowMapCamera;
				}
				break;
			case EMainMenuCameraState.TweenToStartCamera:
				{
					m_eState = EMainMenuCameraState.FollowStartCamera; 
				}
				break;
			}

			UpdateFromFollow();
		}
	}

	private void UpdateFromFollow()
	{
		if ( m_Follow )
		{
			transform.position = m_Follow.transform.position;
			transform.rotation = m_Follow.transform.rotation;
			transform.localScale = m_Follow.transform.localScale;
		}
	}
}
