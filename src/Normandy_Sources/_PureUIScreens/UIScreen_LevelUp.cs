/*
 * Plays the rank-up screen as a phase machine driven by Process. The old medal slides down while
 * the rank panel fades out, then the new rank text is set and the new medal slides into place
 * while the panel fades in, and particles play. After that, the reward items appear one at a time.
 * Enter works out the rewards from the player's level data, lays them out centred and hides them.
 * Continue or Back grants the bonus gold and returns to the screen given to SetReturnScreen.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_LevelUp : UIScreen
{
	enum ELevelUpPhase
	{
		Init,
		OldMedalOff,
		NewMedalOn,
		ShowRewards,
		Done,
		Idle,
	}

	private int m_iGoldReward;
	
	/// <summary>
	/// Set in the constructor; SetReturnScreen writes through it, so an instance must exist before
	/// that call.
	/// </summary>
	static UIScreen_LevelUp s_Instance = null;


	/// <summary>
	/// Counts the time this screen has been processed; after 2 seconds the theme music is faded
	/// back up from the 0 set in Enter.
	/// </summary>
	private float m_fFadeUpTimer;

    public UIPanel m_RankPanel;
    public UILabel m_RankLabelInfo;
    public UILabel m_RankLabel;
    public UISprite m_RankBox;
    public GameObject m_RankNumberBox;
    public UILabel m_RankNumber;
    public ParticleSystem m_Particles;


	public LevelUpScreenRewardItem m_RewardGold;
	public LevelUpScreenRewardItem m_RewardHealth;
	public LevelUpScreenRewardItem m_RewardCombo;
	public LevelUpScreenRewardItem m_RewardMelee;
	public LevelUpScreenRewardItem m_RewardWeapons;

    public LevelUpScreenMedal m_Medal;

	public UIGrid m_RewardGrid;

	private List<LevelUpScreenRewardItem> m_RewardItems = new List<LevelUpScreenRewardItem>();

	/// <summary>
	/// Enter sets this to Init. Process moves it to OldMedalOff once the screen is active, then
	/// through NewMedalOn, ShowRewards and Done, and leaves it in Idle.
	/// </summary>
	private ELevelUpPhase m_ePhase;
	private float m_fTimer;

	/// <summary>
	/// Index of the next reward to show in m_RewardItems; it is reset when the phase leaves Init.
	/// </summary>
	private int m_iRewardsShown;

    private string m_strPrevScreen = string.Empty;

    public UIScreen_LevelUp()
    {
        s_Instance = this;
    }

    public static void SetReturnScreen(string strScreen)
    {
        s_Instance.m_strPrevScreen = strScreen;
    }

    public override void Init()
    {

    }
    
    // Update is called once per frame
    public override void Process(float fTimeStep)
    {
		// do the fade-up music
		m_fFadeUpTimer += fTimeStep * 1f;
		if( m_fFadeUpTimer > 2.0f )
		{
			ThemeTune.Fade(1f);
		}

		float fMedalPosY = 0;
		
		switch(m_ePhase)
		{
		case ELevelUpPhase.Init:
			if(m_eState == EUIScreenState.Active)
			{
				m_ePhase = ELevelUpPhase.OldMedalOff;
				m_iRewardsShown = 0;
				m_fTimer =  1;
			}
			break;
		case ELevelUpPhase.OldMedalOff:
			// The timer drops from 1 to 0 at 1.25 per second, so each medal phase lasts 0.8
			// seconds. The medal Y is -200 times (1 - EaseIn(timer)).
			m_fTimer = Mathf.Max(0, m_fTimer - fTimeStep * 1.25f);
			fMedalPosY = 1 - MathUtil.EaseIn(m_fTimer);
			SceneUtil.SetY(m_Medal.gameObject, -fMedalPosY * 200);
			m_RankPanel.alpha = m_fTimer;

			if(m_fTimer <= 0)
			{
                // The rank text switches to the new rank only once the old medal is off screen and
                // the panel is transparent.
                SetRankInfo(false);
				m_fTimer = 1;
				m_ePhase = ELevelUpPhase.NewMedalOn;
			}
			break;
		case ELevelUpPhase.NewMedalOn:
			m_fTimer = Mathf.Max(0, m_fTimer - fTimeStep * 1.25f);
			fMedalPosY = MathUtil.EaseIn(1-m_fTimer) - 1;
			SceneUtil.SetY(m_Medal.gameObject, -fMedalPosY * 200);
            m_RankPanel.alpha = 1f - m_fTimer;

			if(m_fTimer <= 0)
			{
				m_Particles.Play();

				m_fTimer = 1;

				m_ePhase = ELevelUpPhase.ShowRewards;
			}
            break;
        case ELevelUpPhase.ShowRewards:
            // At 2 per second from 1, the first reward appears after 0.5 seconds and each later
            // one 0.5 seconds after the one before.
            m_fTimer -= fTimeStep * 2f;
            // Show the rewards one at a time.
            if (m_fTimer < 0)
            {
                // When every reward is shown, or there are none, the machine goes on to Done.
                if (m_iRewardsShown >= m_RewardItems.Count)
                {
                    m_ePhase = ELevelUpPhase.Done;
                }
                else
                {
                    m_RewardItems[m_iRewardsShown].Show(true);
                    m_iRewardsShown++;
                    m_fTimer = 1.0f;
                }
            }
            break;
        case ELevelUpPhase.Done:
            m_ePhase = ELevelUpPhase.Idle;
            break;
        case ELevelUpPhase.Idle:
        default:
            break;
        }
    }

    public override void Enter()
    {
		m_ePhase = ELevelUpPhase.Init;

		ThemeTune.Fade(0f);

        GameDataPlayer PlayerData = GameData.GetInstance().GetPlayerData();

        SetRankInfo(true);

		// Hide the reward panels by default.
		m_iGoldReward = GameData.GetInstance().GetPlayerData().GetBonusLevelUpGold();
		NGUITools.SetActive(m_RewardGold.gameObject, false);
		NGUITools.SetActive(m_RewardHealth.gameObject, false);
		NGUITools.SetActive(m_RewardMelee.gameObject, false);
		NGUITools.SetActive(m_RewardWeapons.gameObject, false);
		NGUITools.SetActive(m_RewardCombo.gameObject, false);

		// Determine which reward panels we need to show.
		int iRewardCount = 0;
		// The rewards come from comparing the current level's data with the level below it,
		// clamped at 0. The list order is gold, combo, health, weapons, melee, and that is the
		// order they are revealed.
		int iNewLevel = PlayerData.GetCurrentLevel();
		PlayerLevel ThisRank = GameDataLevelling.GetPlayerLevel(iNewLevel);
		PlayerLevel PrevRank = GameDataLevelling.GetPlayerLevel(Mathf.Max(0, iNewLevel-1));
		// Gold
		if(m_iGoldReward > 0)
		{
			NGUITools.SetActive(m_RewardGold.gameObject, true);
			iRewardCount++;
			m_RewardGold.Setup(string.Format("+{0}", m_iGoldReward));
			m_RewardItems.Add(m_RewardGold);
		}
		// Combo
		if(ThisRank.m_iMaxCombo > PrevRank.m_iMaxCombo)
		{
			NGUITools.SetActive(m_RewardCombo.gameObject, true);
			iRewardCount++;
			m_RewardCombo.Setup(string.Format(Text.Get("STR_LEVELUP_COMBOINCREASED"), ThisRank.m_iMaxCombo));
			m_RewardItems.Add(m_RewardCombo);
		}
		// Health
		if(ThisRank.m_iMaxHP > PrevRank.m_iMaxHP)
		{
			NGUITools.SetActive(m_RewardHealth.gameObject, true);
			iRewardCount++;
			m_RewardHealth.Setup(string.Format(Text.Get("STR_LEVELUP_HEALTHINCREASED"), 1));
			m_RewardItems.Add(m_RewardHealth);
		}
		// New worn weapons
        if (ThisRank.m_iNewWeaponTier > 0)
		{
			NGUITools.SetActive(m_RewardWeapons.gameObject, true);
			iRewardCount++;
            // The weapon and melee rewards use their text templates with no arguments. Melee is
            // listed whenever melee is not locked out, even if no stat has changed.
            m_RewardWeapons.Setup(string.Format(Text.Get("STR_LEVELUP_NEWWEAPONS"), new object[0]));
			m_RewardItems.Add(m_RewardWeapons);
		}
		// Melee
		if(!GameDataPlayer.IsLockedOut(EPlayerLockouts.Melee))
		{
			NGUITools.SetActive(m_RewardMelee.gameObject, true);
			iRewardCount++;
			m_RewardMelee.Setup(string.Format(Text.Get("STR_LEVELUP_MELEEINCREASED"), new object[0]));
			m_RewardItems.Add(m_RewardMelee);
		}

		// Set up the grid item positions.
		m_RewardGrid.Reposition(true);
		Vector3 Adjust = m_RewardGrid.transform.localPosition;
		// Centres the row on its parent. Example: 3 items with cellWidth 100 gives x = -100,
		// putting the middle item at 0.
		Adjust.x = -(m_RewardItems.Count - 1) * m_RewardGrid.cellWidth * 0.5f;
		m_RewardGrid.transform.localPosition = Adjust;

		// Hide them all so we can bring them up one by one
		foreach(LevelUpScreenRewardItem Item in m_RewardItems)
		{
			// Items are hidden after positioning so the grid keeps their places, and ShowRewards
			// reveals them later.
			Item.Show(false);
		}
        
    }
    
    public override void Exit()
    {
        // Clearing the list stops the next Enter from adding the same reward items twice.
        m_RewardItems.Clear();
    }

    /// <summary>
    /// With bPrev true it shows the player's current level, and with false the level above it. It
    /// also lays out the number box and rank label side by side and resizes the backing box.
    /// Example: a label width of 200 gives a total of 270, the number box at x = -105, the label at
    /// x = 31, and a box width of max(320, 298) = 320.
    /// </summary>
    public void SetRankInfo(bool bPrev)
    {
        GameDataPlayer PlayerData = GameData.GetInstance().GetPlayerData();

        int iNewRank = PlayerData.GetCurrentLevel() + 1;
        int iOldRank = PlayerData.GetCurrentLevel();

        int iRank = bPrev ? iOldRank : iNewRank;

        m_RankLabelInfo.text = bPrev ? Text.Get("STR_LEVELUP_PREVRANK") : Text.Get("STR_LEVELUP_NEWRANK");
        string strRank = PlayerData.GetRankString(iRank);
        m_RankLabel.text = strRank;
        m_RankNumber.text = iRank.ToString();

        float fRankNumLeftPad = 60f;
        float fRankNumRank = 6f;
        float fRankOldRightPad = 4f;
        float fRankLabelWidth = m_RankLabel.printedSize.x;
        float fTotalWidth = fRankLabelWidth + fRankNumRank + fRankNumLeftPad + fRankOldRightPad;

        float fPrevPosX = -(fTotalWidth * 0.5f) + (fRankNumLeftPad * 0.5f);
        SceneUtil.SetX(m_RankNumberBox, fPrevPosX);

        float fRankPosX = (fTotalWidth * 0.5f) - (fRankLabelWidth * 0.5f) - fRankOldRightPad;
        SceneUtil.SetX(m_RankLabel.gameObject, fRankPosX);

        m_RankBox.width = Mathf.Max(320, (int)(fTotalWidth + 28));

        m_Medal.Setup(iRank, !bPrev);
    }

	/// <summary>
	/// Adds the bonus gold read in Enter; it is called on both Continue and Back.
	/// </summary>
	public void CollectRewards()
	{
		GameData.GetInstance().GetPlayerData().AddCurrency(ECurrencyType.Gold, m_iGoldReward, true);
    }

    public void ContinueButtonPressed()
    {
		CollectRewards();
        m_ScreenManager.ActivateScreen(m_strPrevScreen, EUIScreenActivate.Normal);
    }

    public override void ButtonPressed(string strButton)
    {
        if (strButton == "Back" || strButton == "HWBack")
        {
			CollectRewards();
            m_ScreenManager.ActivateScreen(m_strPrevScreen, EUIScreenActivate.Normal);
        }
    }
}
