/*
 * Shows a timed notification that tweens in, stays for a set time and tweens out. Activate fills
 * the title, message and style icon, moves the state to animatingForwards and plays the tween
 * forwards. AnimationEnded then starts the on-screen countdown. Update counts it down and plays
 * the tween in reverse. The second AnimationEnded returns to idle, runs the stored callback and
 * hides the object. The states run in order idle, animatingForwards, waiting, animatingBackwards,
 * so Activate should only be called while idle.
 */
using UnityEngine;
using System;

public class Dialog_Achievement : MonoBehaviour
{
	/// <summary>
	/// Phases of one show cycle. AnimationEnded and Update only act in the phases they expect, so a
	/// tween-finished call while idle or waiting changes nothing.
	/// </summary>
	private enum State
	{
		idle,
		animatingForwards,
		waiting,
		animatingBackwards
	}
	
	public enum Style
	{
		Achievement,
		Delivery,
		CoopProgress,
		ScoreBeaten
	}
	
	public UILabel m_title;
	public UILabel m_message;
	public UILabel m_longMessage;
	
	public GameObject[] m_iconImages;
	public UITweener m_Tweener;
	public UIAnchor m_Anchor;
	
	// Private Members
	private float m_fOnScreenDuration = 3.0f;
	private SimpleCallback m_Callback = null;
	private float m_fOnScreenTimer = 0f;
	private Style m_eStyle;
	
	private State m_state = State.idle;
	
	public void Awake()
	{
		m_Tweener.Reset();
		gameObject.SetActive(false);
		m_state = State.idle;
	}
	
	public void Activate(string strTitle, string strMessage, SimpleCallback callback, float secondsActive, Style eStyle, Texture2D texAvatar = null)
	{
		DebugUtil.Assert(m_state == State.idle, "Dialog_Achievement already active!");
		
		string mText = strTitle;
		m_eStyle = eStyle;
		
		// Icons are matched to styles by array position, so m_iconImages must follow the order of
		// Style. For example, CoopProgress (2) enables only the third icon and hides all others.
		for(int i = 0; i < m_iconImages.Length; i++)
		{
			NGUITools.SetActive( m_iconImages[i].gameObject, (i == (int)eStyle) );
		}
			
		if(m_eStyle == Style.ScoreBeaten)
		{
			UITexture avatar = m_iconImages[(int)Style.ScoreBeaten].GetComponent<UITexture>();
			if(avatar != null)
			{
				avatar.mainTexture = texAvatar;
			}	
		}
		
		if(m_eStyle == Style.Achievement)
			mText = Text.Get("STR_ACHIEVEDIALOG_PREFIX") + " " + mText;
	
		NGUITools.SetActive( m_message.gameObject, true );
		NGUITools.SetActive( m_longMessage.gameObject, false );
		
		m_title.text = mText.ToUpper();
		m_message.text = strMessage;
		
		m_fOnScreenDuration = secondsActive;
		m_Callback = callback;
		
		m_state = State.animatingForwards;
		m_Anchor.relativeOffset = Vector2.zero;
		if (m_eStyle == Style.Delivery)
		{
			SoundManager.Play(SoundManager.ESound.UI_DeliveryNotif);
		}
		
		gameObject.SetActive(true);
		m_Tweener.PlayForward();
	}
	
	public void Update()
	{
		switch(m_state)
		{
		case State.waiting:
			{
				// RealTime.deltaTime keeps the countdown running even when game time is scaled
				// down or paused.
				m_fOnScreenTimer -= RealTime.deltaTime;
				if (m_fOnScreenTimer <= 0f)
				{
					m_fOnScreenTimer = 0f;
					m_state = State.animatingBackwards;
					m_Tweener.PlayReverse();
				}
			}
			break;
		}
	}
	
	public void AnimationEnded()
	{
		switch(m_state)
		{
		case State.animatingForwards:
			m_fOnScreenTimer = m_fOnScreenDuration;
			m_state = State.waiting;
			break;
		case State.animatingBackwards:
			// The state is reset to idle before the callback runs, so the callback can call
			// Activate without tripping the assertion.
			m_state = State.idle;
			if (m_Callback != null)
			{
				m_Callback();
			}
			gameObject.SetActive(false);
			break;
		}
	}
}
