using UnityEngine;
using System.Collections.Generic;

// One row of the rewards info screen: a reward tier's name, the leaderboard band it covers and what it pays,
// highlighted when it is the player's current tier

public class PTRewardTierRow : MonoBehaviour
{
	public	UILabel					m_TierLabel;
	public	UILabel					m_PercentLabel;
	public	UILabel					m_RewardsLabel;
	public	GameObject				m_ActiveHighlight;

	public	void	Show( List< GameDataRewardTier > tiers, int iTier, bool bActive )
	{
		GameDataRewardTier			tier = tiers[ iTier ];

		m_TierLabel.text = Text.Get( "STR_REWARDS_TIER" + iTier );

		if ( tier.fPercentile >= 100 && iTier > 0 )
		{
			m_PercentLabel.text = string.Format( Text.Get( "STR_REWARDS_BOTTOMNPERCENT" ), (int)( 100.0f - tiers[ iTier - 1 ].fPercentile ) ).ToUpper();
		}
		else
		{
			m_PercentLabel.text = string.Format( Text.Get( "STR_REWARDS_TOPNPERCENT" ), tier.fPercentile ).ToUpper();
		}

		string						rewards = string.Empty;
		if ( tier.iMods > 0 )
		{
			rewards += Text.CurrencyDark( tier.iMods, ECurrencyType.ModPoints );
		}
		if ( tier.iGold > 0 )
		{
			if ( rewards.Length > 0 )
			{
				rewards += "  ";
			}
			rewards += Text.CurrencyDark( tier.iGold, ECurrencyType.Gold );
		}
		if ( tier.iCoins > 0 )
		{
			if ( rewards.Length > 0 )
			{
				rewards += "  ";
			}
			rewards += Text.CurrencyDark( tier.iCoins, ECurrencyType.Cash );
		}
		m_RewardsLabel.text = rewards;

		NGUITools.SetActive( m_ActiveHighlight, bActive );
	}
}
