using UnityEngine;

public class ChallengeScorePanel : MonoBehaviour
{
	public GameObject m_DailyScores;				// Only shown in daily challenges
	public GameObject m_NormalScores;				// Only shown in normal modes
	[Space(16)]
	public ChallengeScoreDisplay m_TargetScore;		// only visible if we've not got 3 stars
	public ChallengeScoreDisplay m_BestScore;		// only visible if we've got a 1,2,3 star score
	[Space(16)]
	public UILabel m_DailyDate;						// Only shown in daily challenges
	public UILabel m_DailyStreak;					// Only shown in daily challenges
	public UILabel m_DailyAttempts;					// Only shown in daily challenges
	public bool	   m_ShowAttemptsPlusOne;			// Used when actually playing the game and the attempts don't reflect this one
	
	public void Setup( GameDataChallenge chal )
	{
		// Only ShootingGallery uses the normal scores. Every other mode is treated as a daily
		// challenge.
		if( chal.GetGameMode() == EGameMode.ShootingGallery )
		{
			NGUITools.SetActive( m_DailyScores.gameObject, false );
			NGUITools.SetActive( m_NormalScores.gameObject, true );
			
			// 3 stars hides the target, 0 stars hides the best. With 1 or 2 stars both show, at
			// -16 and +16 around the centre.
			bool bNotAll3Stars = chal.GetBestStars() < 3;
			bool bAtLeastOne = chal.GetBestStars() > 0;
			
			// Offset amount to keep it nicely centered
			float fOffsetDist = 16.0f;
			
			NGUITools.SetActive( m_TargetScore.gameObject, bNotAll3Stars );
			NGUITools.SetActive( m_BestScore.gameObject, bAtLeastOne );
			
			if( bNotAll3Stars )
			{
				// Setup
				m_TargetScore.Setup( Text.Get( "STR_PERKSELECT_TARGETSCORE" ), 3, chal.GetScoringData().m_iThreeStarScore  );
				
				// Move this down a bit (if the other one is visible)
				SceneUtil.SetY( m_TargetScore.gameObject, bAtLeastOne ? -fOffsetDist : 0.0f );
			}
			
			if( bAtLeastOne )
			{
				// Setup
				m_BestScore.Setup( Text.Get( "STR_PERKSELECT_BESTSCORE" ), chal.GetBestStars(), chal.GetBestScore() );
				
				// Move it up a bit (if the other one is visible)
				SceneUtil.SetY( m_BestScore.gameObject, bNotAll3Stars ? fOffsetDist : 0.0f );
			}

		}
		else
		{
			NGUITools.SetActive( m_DailyScores.gameObject, true );
			NGUITools.SetActive( m_NormalScores.gameObject, false );
			
			// The attempt format string takes one argument. With m_ShowAttemptsPlusOne, 3 stored
			// attempts display as 4, counting the attempt in progress.
			GameDataDailyChallenge gdd = GameData.GetInstance().GetDailyData();
			
			// Add one so that the total reflects the fact that this is the 2nd, first + this one or whatever
			m_DailyAttempts.text = string.Format( Text.Get( "STR_DAILYCHALLENGE_ATTEMPT" ), m_ShowAttemptsPlusOne? gdd.GetAttemptCount()+1 : gdd.GetAttemptCount() );
			
			// ToUpper follows the current culture's casing rules.
			m_DailyDate.text = gdd.GetLocalisedDateString().ToUpper();
			m_DailyStreak.text = gdd.GetStreakString();
		}
	}	
}
