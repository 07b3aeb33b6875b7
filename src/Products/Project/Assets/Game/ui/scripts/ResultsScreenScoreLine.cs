using UnityEngine;

// One line of the results screen: a fixed title (set in the scene), its value, an optional detail
// (accuracy %, time taken, coins picked up) and an optional rating shown as a row of icons

public class ResultsScreenScoreLine : MonoBehaviour
{
	// inspector variables
	public UILabel m_Value;					// value (score, bonus, reward)
	public UILabel m_Detail;				// detail shown beside the title (hidden when empty)
	public GameObject[] m_aRatingIcons;		// rating icons, one lit per rating point


	public void Setup( string strValue, string strDetail, int iRating )
	{
		m_Value.text = strValue;

		if ( m_Detail != null )
		{
			bool bShowDetail = ! string.IsNullOrEmpty( strDetail );

			m_Detail.text = bShowDetail ? strDetail : string.Empty;
			NGUITools.SetActive( m_Detail.gameObject, bShowDetail );
		}

		if ( m_aRatingIcons != null )
		{
			for ( int i = 0 ; i < m_aRatingIcons.Length ; i++ )
			{
				NGUITools.SetActive( m_aRatingIcons[i], i < iRating );
			}
		}
	}
}
