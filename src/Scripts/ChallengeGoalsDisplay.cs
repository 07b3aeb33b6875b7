using UnityEngine;
using System.Collections.Generic;

public class ChallengeGoalsDisplay : MonoBehaviour 
{
	public float			m_fSpacing = 36.0f;
	public ChallengeGoalDisplay[] m_aGoalLines;
	
	public void Display( GameDataChallenge chal, bool bShowProgress = true )
	{
		List<ChallengeGoal> aGoals = new List<ChallengeGoal>();
		
		bool bDeterminedIfCentered = false;
		
		// NOTE: These ChallengeGoals are just placeholders, they aren't shared with any other system so trashing them isn't an issue
		for( int iLoop = 0; iLoop < ScoreData.GetInstance().GetNumChallengeGoals(); iLoop++ )
		{
			ChallengeGoal thisGoal = ScoreData.GetInstance().GetChallengeGoal(iLoop);
		
			// Goals past m_aGoalLines.Length are skipped, as each needs its own line object.
			if( aGoals.Count < m_aGoalLines.Length )
			{
				aGoals.Add( thisGoal );
				
				if( ! ( thisGoal is ChallengeGoalDefault ) )
				{
					// Lines are centered only when every goal taken is a ChallengeGoalDefault, or
					// when bShowProgress is false.
					bDeterminedIfCentered = (true && bShowProgress);
				}
			}
		}
		
		int iLine=0;
		
		foreach( ChallengeGoal goal in aGoals )
		{
			m_aGoalLines[iLine].Setup( goal, (bDeterminedIfCentered==false) );
			
			// Space them out (this has a top down bias - the first entry is at the top). This way, if we have multiple bullet points,
			// then the text will expand downwards, keeping the task text in the place of the first entry, even if it is not a multiple
			// of two lines
			Vector3 vLocPos = m_aGoalLines[iLine].transform.localPosition;
			
			// (goals.Count-1) * m_fSpacing = size of whole range
			// * 0.5                        = half that size
			// - m_fSpacing * iLine         = move up half that range, then down spacing units per item seen
			vLocPos.y = (aGoals.Count-1) * m_fSpacing * 0.5f - m_fSpacing * iLine;
			// Example: 3 goals at spacing 36 give y = 36, 0, -36. A single goal sits at 0.
			m_aGoalLines[iLine].transform.localPosition = vLocPos;
			
			// Make sure it's active
			NGUITools.SetActive( m_aGoalLines[iLine].gameObject, true );
			
			iLine++;
		}
		
		// Deactivate the other lines
		for( int iLoop = iLine; iLoop < m_aGoalLines.Length; iLoop++ )
		{
			// With no goals, every line is hidden.
			NGUITools.SetActive( m_aGoalLines[iLoop].gameObject, false );
		}
	}
}
