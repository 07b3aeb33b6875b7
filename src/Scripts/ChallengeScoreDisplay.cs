/*
 * Shows one score row: a name, a grouped number and a star string for zero to three stars.
 */
using UnityEngine;

public class ChallengeScoreDisplay : MonoBehaviour
{
	public UILabel m_NameLabel;
	public UILabel m_StarsLabel;
	public UILabel m_ValueLabel;
	
	public void Setup( string strName, int iNumStars, int iValue )
	{
		m_NameLabel.text = strName;
		// The format "#,0" adds group separators and still prints zero, so 12345 shows as 12,345
		// where the culture groups with commas.
		m_ValueLabel.text = string.Format( "{0:#,0}", iValue );
	
		// Any star count outside 0 to 3 leaves the stars label unchanged.
		if( iNumStars == 0 )
		{
			m_StarsLabel.text = string.Empty;
		}
		if( iNumStars == 1 )
		{
			m_StarsLabel.text = ":STAR::ESTAR::ESTAR:";
		}
		if( iNumStars == 2 )
		{
			m_StarsLabel.text = ":STAR::STAR::ESTAR:";
		}
		if( iNumStars == 3 )
		{
			m_StarsLabel.text = ":STAR::STAR::STAR:";
		}
	}
}
