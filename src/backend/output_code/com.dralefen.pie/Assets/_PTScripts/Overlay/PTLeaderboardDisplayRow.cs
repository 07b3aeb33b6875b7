/*
 * Fills one leaderboard row from a user record: name, rank and score with digit grouping, level,
 * and an avatar that is hidden when absent. The local player's row gets its own background, a
 * white score and no name gradient. Other rows alternate their background colours and show the
 * score in orange.
 */
using UnityEngine;

public class PTLeaderboardDisplayRow : MonoBehaviour
{
	public UILabel 	m_lblRank;
	public UILabel 	m_lblUser;
	public UILabel	m_lblScore;
	public UILabel	m_lblLevel;
	public UITexture m_texAvatar;
	public UISprite	m_RowBG;
	public Color	m_NormalRowColor;
	public Color	m_AltRowColor;
	public Color	m_PlayerRowColor;

	// =================================================================================

	public void Show( PTLeaderboardUser user, bool bEvenRow )
	{
		m_lblUser.text = string.Format( "{0}", user.strDisplayName );
		// The #,0 format groups thousands and still prints zero as 0, so 1234567 becomes 1,234,567
		// under a culture that groups with commas.
		m_lblScore.text = string.Format( "{0:#,0}", user.iScore );
		m_lblRank.text = string.Format( "#{0:#,0}", user.iRank );
		m_lblLevel.text = string.Format( "{0}", user.iLevel );

		if( user.texAvatar == null )
		{
			NGUITools.SetActive( m_texAvatar.gameObject, false );
		}
		else
		{
			m_texAvatar.mainTexture = user.texAvatar;
			NGUITools.SetActive( m_texAvatar.gameObject, true);
		}
		
		if( user.bIsLocalPlayer == true )
		{
			m_RowBG.color = m_PlayerRowColor;
			m_lblScore.color = Color.white;
			m_lblUser.applyGradient = false;
		}
		else
		{
			m_lblScore.color = Text.ColorOrange;
			m_lblUser.applyGradient = true;
			if( bEvenRow )
			{
				m_RowBG.color = m_AltRowColor;
			}
			else
			{
				m_RowBG.color = m_NormalRowColor;
			}
		}
	}
}
