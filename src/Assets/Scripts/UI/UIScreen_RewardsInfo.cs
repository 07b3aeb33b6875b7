/*
 * Lists a challenge's reward tiers in up to six prebuilt rows and highlights the player's current
 * tier. Init clones the row template six times, once. ShowRewards places, fills and shows one row
 * per tier, hides the rest, and activates the screen. While the screen runs, it returns to the
 * challenge map if the back end is no longer logged in.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_RewardsInfo : UIScreen
{
	private	const	int				c_iMaxRows = 6;
	private	const	float			c_fRowSpacing = 40.0f;

	public	UILabel					m_Title;
	public	UILabel					m_Info;
	public	PTRewardTierRow			m_RowTemplate;

	private	List< PTRewardTierRow >	m_Rows = new List< PTRewardTierRow >();

    private static UIScreen_RewardsInfo s_Instance = null;

    public override void Init()
    {
        s_Instance = this;

		// The clones share the template's parent and position; ShowRewards sets their final y. The
		// pool size caps how many tiers can ever be shown.
		for ( int i = 0; i < c_iMaxRows; ++i )
		{
			GameObject				clonedObject = (GameObject)GameObject.Instantiate( m_RowTemplate.gameObject );
			PTRewardTierRow			comp = clonedObject.GetComponent< PTRewardTierRow >();
			comp.transform.parent = m_RowTemplate.transform.parent;
			comp.transform.localScale = Vector3.one;
			comp.transform.localRotation = Quaternion.identity;
			comp.transform.localPosition = m_RowTemplate.transform.localPosition;
			
			m_Rows.Add( comp );
		}
	}

    public static UIScreen_RewardsInfo GetInstance()
    {
        return s_Instance;
    }

	public	void	ShowRewards( string strChallengeName, List< GameDataRewardTier > tiers )
	{
		// Any name other than DailyChallenge uses the global texts and the co-op tier.
		int				iCurTier = -1;
		if ( strChallengeName == "DailyChallenge" )
		{
			m_Title.text = Text.Get( "STR_REWARDS_DAILYTITLE" );
			m_Info.text = Text.Get( "STR_REWARDS_DAILYINFO" );
			iCurTier = GameData.GetInstance().GetRewards().GetDailyChallengeTier();
		}
		else
		{
			m_Title.text = Text.Get( "STR_REWARDS_GLOBALTITLE" );
			m_Info.text = Text.Get( "STR_REWARDS_GLOBALINFO" );
			iCurTier = GameData.GetInstance().GetRewards().GetCoopChallengeTier();
		}
		
		// Rows are centred on y = 0 in steps of 40. For 3 tiers fStart is 40, which gives y = 40,
		// 0 and -40. Tiers past the sixth are not shown.
		int				max = Mathf.Min( tiers.Count, c_iMaxRows );
		for ( int i = 0; i < max; ++i )
		{
			Vector3		pos = m_RowTemplate.transform.localPosition;
			float fStart = ( max - 1 ) * 0.5f * c_fRowSpacing;
			pos.y = fStart - ( i * c_fRowSpacing );
			// Only the row at the current tier index is highlighted. A tier of -1, or one beyond
			// the shown rows, highlights none.
			bool		active = ( i == iCurTier );

			m_Rows[ i ].transform.localPosition = pos;
			m_Rows[ i ].Show( tiers, i, active );

			NGUITools.SetActive( m_Rows[ i ].gameObject, true );
		}

		for ( int i = max; i < c_iMaxRows; ++i )
		{
			NGUITools.SetActive( m_Rows[ i ].gameObject, false );
		}

		UIScreenManager.GetInstance().ActivateScreen("RewardsInfo", EUIScreenActivate.Normal);
	}

	public override void Process(float fTimeStep)
	{
		// Checked every step, so logging out while this screen is open jumps straight to
		// ChallengeMap.
		if (!PTBackEnd.IsLoggedIn() )
		{
			UIScreenManager.GetInstance().ActivateScreen( "ChallengeMap", EUIScreenActivate.Normal );
			return;
		}
	}

    public override void ButtonPressed(string strButton)
    {
		if ( strButton == "Back" || strButton == "HWBack" )
		{
			m_ScreenManager.Back();
		}
	}

	public override void Enter()
	{
	}

    public override void Exit()
    {
    }

    public void ContinueButtonPressed()
    {
		m_ScreenManager.Back();
    }

    public void OKButtonPressed()
    {
		m_ScreenManager.Back();
    }
}
