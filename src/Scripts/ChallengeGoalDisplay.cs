/*
 * Fills one goal line with a challenge goal, in one of two layouts chosen on each call.
 */
using UnityEngine;

public class ChallengeGoalDisplay : MonoBehaviour 
{
	public UILabel m_Objective;
	public UILabel m_SimpleDesc;
	public UILabel m_Progress;
	
	public void Setup( ChallengeGoal goal, bool bCentered = false  )
	{
		// The centered layout shows only the long description in m_SimpleDesc. The other layout
		// puts that text in m_Objective, adds the progress string and hides m_SimpleDesc.
		if( bCentered )
		{
			NGUITools.SetActive( m_SimpleDesc.gameObject, true );
			NGUITools.SetActive( m_Objective.gameObject, false );
			NGUITools.SetActive( m_Progress.gameObject, false );
			
			m_SimpleDesc.text = goal.GetLongDescription();
		}
		else
		{
			NGUITools.SetActive( m_SimpleDesc.gameObject, false );
			NGUITools.SetActive( m_Objective.gameObject, true );
			NGUITools.SetActive( m_Progress.gameObject, true );

			m_Objective.text = goal.GetLongDescription();
			m_Progress.text = goal.GetProgressString();
		}
	}

}
