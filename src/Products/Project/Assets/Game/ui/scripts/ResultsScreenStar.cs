using UnityEngine;

// A star gauge of the results screen: once triggered it fills up to its share of the stars won,
// and pops (tweens, particles, sound) when it becomes a whole star

public class ResultsScreenStar : MonoBehaviour
{
	// inspector variables
	public UISprite m_FillSprite;			// filled sprite of the gauge
	public GameObject m_FullStar;			// shown once the star is whole
	public UITweener[] m_aTweeners;			// 'star won' tweeners
	public ParticleSystem m_Particles;		// 'star won' particles
	public float m_fFillTime = 0.75f;		// seconds to fill a whole star


	// non-inspector variables
	private float m_fFill;					// current fill (0..1)
	private float m_fTargetFill;			// fill to reach (0..1)
	private bool m_bFilling;				// 'filling' flag
	private bool m_bTriggered;				// 'fill triggered' flag


	public void Init()
	{
		m_fFill = 0.0f;
		m_fTargetFill = 0.0f;
		m_bFilling = false;
		m_bTriggered = false;

		m_FillSprite.fillAmount = 0.0f;
		NGUITools.SetActive( m_FullStar, false );
	}

	// fFilled: share of this star won (anything outside 0..1 is clamped), bImmediate: no animation or sound
	public void Fill( float fFilled, bool bImmediate )
	{
		m_bTriggered = true;
		m_fTargetFill = Mathf.Clamp01( fFilled );

		if ( bImmediate )
		{
			m_fFill = m_fTargetFill;
			m_bFilling = false;
			m_FillSprite.fillAmount = m_fFill;

			if ( m_fFill >= 1.0f )
			{
				ShowFullStar( true );
			}
		}
		else
		{
			m_bFilling = true;
		}
	}

	public bool IsTriggered()
	{
		return m_bTriggered;
	}

	void Update()
	{
		if ( ! m_bFilling )
		{
			return;
		}

		float fRate = ( m_fFillTime > 0.0f ) ? ( RealTime.deltaTime / m_fFillTime ) : 1.0f;
		m_fFill = Mathf.Min( m_fTargetFill, m_fFill + fRate );
		m_FillSprite.fillAmount = m_fFill;

		if ( m_fFill >= m_fTargetFill )
		{
			m_bFilling = false;

			if ( m_fFill >= 1.0f )
			{
				ShowFullStar( false );
			}
		}
	}

	private void ShowFullStar( bool bImmediate )
	{
		NGUITools.SetActive( m_FullStar, true );

		foreach ( UITweener oTweener in m_aTweeners )
		{
			oTweener.Play( true );
			oTweener.Reset();
			oTweener.Play( true );

			if ( bImmediate )
			{
				oTweener.Skip();
			}
		}

		if ( ! bImmediate )
		{
			if ( m_Particles != null )
			{
				m_Particles.Play();
			}
			if ( audio )
			{
				audio.Play();
			}
		}
	}
}
