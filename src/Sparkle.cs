/*
 * Makes a sprite twinkle on and off. It waits hidden for a random time, then for about two thirds
 * of a second pulses its alpha, size and spin along a sine curve, and hides again.
 */
using System;
using UnityEngine;

public class Sparkle : MonoBehaviour
{
	public UISprite m_Sprite;
	
	Vector3 m_vInitialScale;
	
	public float m_WaitMin = 0.5f;
	public float m_WaitMax = 5.0f;
	public float m_ScaleMin = 0.5f;
	public float m_ScaleMax = 1.0f;
	
	float m_fWaitTimer;
	float m_fSparkleTimer;
	float m_fScale;

	private void Awake()
	{
		m_vInitialScale = transform.localScale;
		m_fSparkleTimer = 1.0f;
		m_fWaitTimer = UnityEngine.Random.Range( m_WaitMin, m_WaitMax );
		m_fScale = UnityEngine.Random.Range( m_ScaleMin, m_ScaleMax );
		// Hidden until the first random wait runs out.
		m_Sprite.enabled = false;
	}

	private void Start()
	{
	}

	private void Update()
	{
		float dt = Time.deltaTime;
		
		if( m_fWaitTimer > 0.0f )
		{
			m_fWaitTimer -= dt;
			if( m_fWaitTimer <= 0.0f )
			{
				m_fSparkleTimer = 1.0f;
				m_fScale = UnityEngine.Random.Range( m_ScaleMin, m_ScaleMax );
				m_Sprite.enabled = true;
			}
			else
			{
				return;
			}
		}

		// The timer starts at 1 and falls 1.5 per second, so each flash lasts about 0.67 s.
		// sin(timer·π) goes 0→1→0 and peaks at timer 0.5.
		m_fSparkleTimer -= dt*1.5f;
		if( m_fSparkleTimer >= 0.0f )
		{
			float s = Mathf.Sin( m_fSparkleTimer * Mathf.PI );
			m_Sprite.alpha = s;
			// Size is relative to the scale captured in Awake, so the peak is m_fScale times that
			// scale.
			transform.localScale = m_vInitialScale * (s*m_fScale);
			transform.rotation = Quaternion.Euler( 0.0f, 0.0f, m_fSparkleTimer*40.0f );
		}
		else
		{
			m_fWaitTimer = UnityEngine.Random.Range( m_WaitMin, m_WaitMax );
			m_Sprite.enabled = false;
		}
	}
}
