using UnityEngine;

// Highlight of the current day in the daily challenge streak box. On the first clear of the day it
// slides over from the previous day to the new streak day; on a replay it sits on today's day.

public class ResultsScreenStreakHighlight : MonoBehaviour
{
	// inspector variables
	public GameObject m_Highlight;			// the highlight frame
	public GameObject[] m_aDays;			// the day boxes of the streak box (day 1 first)
	public UITweener[] m_aTweeners;			// highlight appear tweeners
	public float m_fMoveTime = 0.5f;		// seconds to slide from one day to the next


	// non-inspector variables
	private int m_iFromDay;					// day box the highlight starts on
	private int m_iToDay;					// day box of the current streak
	private float m_fMoveTimer;				// slide timer
	private bool m_bMoving;					// 'sliding' flag


	public void Init( int iStreakCount, bool bFirstClear )
	{
		m_iToDay = GetDayIndex( iStreakCount );
		m_iFromDay = bFirstClear ? GetDayIndex( iStreakCount - 1 ) : m_iToDay;
		m_bMoving = false;
		m_fMoveTimer = 0.0f;

		PlaceOnDay( m_iFromDay );
		NGUITools.SetActive( m_Highlight, false );
	}

	public void Play( bool bImmediate )
	{
		NGUITools.SetActive( m_Highlight, true );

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

		if ( bImmediate || m_iFromDay == m_iToDay )
		{
			m_bMoving = false;
			PlaceOnDay( m_iToDay );
		}
		else
		{
			m_bMoving = true;
			m_fMoveTimer = 0.0f;
			PlaceOnDay( m_iFromDay );
		}

		if ( ! bImmediate && audio )
		{
			audio.Play();
		}
	}

	void Update()
	{
		if ( ! m_bMoving )
		{
			return;
		}

		m_fMoveTimer += RealTime.deltaTime;
		float fT = ( m_fMoveTime > 0.0f ) ? Mathf.Clamp01( m_fMoveTimer / m_fMoveTime ) : 1.0f;

		m_Highlight.transform.position = Vector3.Lerp( m_aDays[m_iFromDay].transform.position, m_aDays[m_iToDay].transform.position, Mathf.SmoothStep( 0.0f, 1.0f, fT ) );

		if ( fT >= 1.0f )
		{
			m_bMoving = false;
		}
	}

	private int GetDayIndex( int iStreakCount )
	{
		if ( m_aDays == null || m_aDays.Length == 0 )
		{
			return -1;
		}

		return Mathf.Clamp( iStreakCount - 1, 0, m_aDays.Length - 1 );
	}

	private void PlaceOnDay( int iDay )
	{
		if ( iDay < 0 )
		{
			return;
		}

		m_Highlight.transform.position = m_aDays[iDay].transform.position;
	}
}
