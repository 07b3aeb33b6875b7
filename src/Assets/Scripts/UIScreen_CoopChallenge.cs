/*
 * Drives the co-op challenge screen. Refresh fills progress, contribution, rank and
 * priority-mission labels from the co-op game data, and the leaderboard view pages between three
 * boards. Each frame, Process handles rewards, shows the progress popup once after Enter, and
 * leaves for the challenge map when the synced time or the challenge is no longer valid. It also
 * refreshes after a modal closes or the challenge state changes, treats a tap that hits nothing as
 * Back, and toggles the rewards button. Awake must run before Refresh, and Init before Process.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_CoopChallenge : UIScreen
{
	public PTLeaderboardView m_LeaderboardView;
	public UILabel m_LeaderboardTitle;
	public UILabel m_LeaderboardPageDots;

	public GameObject m_ChallengeTimerTitle;
	public UILabel	m_ChallengeTimerLabel;

	// Rewards button
	public GameObject m_RewardsButton;

	// Global Progress
	public UILabel m_GlobalProgress;
	public UILabel m_GlobalProgressNumbers;
	public UISprite m_GlobalProgressBar;

	// Priority Missions
	public UILabel m_CurrentChallengeDesc;
	public UILabel m_PlayerContribution;
	public UILabel m_PlayerRank;
	public UILabel m_RewardTier;
	public UILabel m_NumPriorityMissions;
	public GameObject m_PlayPriorityMissionButton;
	public GameObject m_MorePriorityMissionsButton;

	/// <summary>
	/// Looked up by name in Enter the first time only, then reused for the tap raycast.
	/// </summary>
	Camera	m_2DCam;
	/// <summary>
	/// Built in Init from the first 16 layers minus the scrolling challenge-map layer, so taps on
	/// that layer count as misses.
	/// </summary>
	int		m_iRaycastMask;

	/// <summary>
	/// Full width of the progress bar, captured in Awake before Refresh narrows it; every Refresh
	/// scales from this value rather than from the current width.
	/// </summary>
	float	m_fBarWidth;

	/// <summary>
	/// Ranges from -2 to 0: 0 is the current challenge board, -1 the previous challenge board, and
	/// -2 the priority-missions board.
	/// </summary>
	int m_iLeaderboardPage;

	/// <summary>
	/// Set while a modal dialog is open so that the screen refreshes once after the dialog closes.
	/// </summary>
	bool m_bNeedsRefresh = false;
	/// <summary>
	/// Armed by Enter so the popup appears on the first Process call while the screen is Active,
	/// then cleared.
	/// </summary>
	bool m_bDisplayProgressPopup = false;

	static UIScreen_CoopChallenge s_Instance = null;
	public void Awake( )
	{
		m_fBarWidth = m_GlobalProgressBar.width;
	}

	public void Refresh( )
	{
		GameDataCoopChallenge kGameDataCoopChallenge = GameData.GetInstance().GetCoopData();
		GameDataCoopChallengeState kGameDataCoopChallengeState = kGameDataCoopChallenge.GetChallengeState();

		// Global Progress
		m_GlobalProgress.text = kGameDataCoopChallenge.GetGlobalProgressString();
		m_GlobalProgressNumbers.text = kGameDataCoopChallenge.GetGlobalProgressNumbersString();
		// Lerp clamps the fill to 0..1 and never goes below 10. With a full width of 200, a fill
		// of 0.5 gives 105 and a fill of 0 gives 10.
		float fWidth = Mathf.Lerp( 10.0f, m_fBarWidth, kGameDataCoopChallenge.GetGlobalProgressBarFill( ) );
        m_GlobalProgressBar.width = (int) fWidth;

		// Priority Missions
		m_PlayerContribution.text = string.Format( "{0:#,0}", kGameDataCoopChallengeState.iPlayerScore );
		m_PlayerRank.text = kGameDataCoopChallenge.GetRankString();
		m_RewardTier.text = GameData.GetInstance().GetRewards().GetCoopChallengeTierString();
		m_CurrentChallengeDesc.text = kGameDataCoopChallenge.GetChallengeDescriptionString();
		int iNumPriorityMissions = kGameDataCoopChallenge.GetNumPriorityMissions();
		// With no priority missions, the play button is swapped for the button that opens the
		// ScanForPriorityMissions dialog.
		if (iNumPriorityMissions == 0) {
			NGUITools.SetActive( m_PlayPriorityMissionButton, false );
			NGUITools.SetActive( m_MorePriorityMissionsButton, true );
			m_NumPriorityMissions.text = Text.Get("STR_COOP_PRIORITYMISSIONS_NONE");
		} else {
			NGUITools.SetActive( m_PlayPriorityMissionButton, true );
			NGUITools.SetActive( m_MorePriorityMissionsButton, false );
			m_NumPriorityMissions.text = string.Format(Text.Get("STR_COOP_PRIORITYMISSIONS_AVAILABLE"), iNumPriorityMissions);
		}
	}

	void RefreshLeaderboard()
	{
		// Adding 2 maps the page range -2..0 onto 0..2 for the three dots.
		m_LeaderboardPageDots.text = Text.GetPageDots(m_iLeaderboardPage+2,3);
		if (m_iLeaderboardPage == 0 || m_iLeaderboardPage == -1) {
			// Update the labels
			if ( m_iLeaderboardPage == 0 )
			{
				m_LeaderboardTitle.text = Text.Get("STR_COOP_CURRENTLEADERBOARD");
			}
			else
			{
				m_LeaderboardTitle.text = Text.Get("STR_COOP_PREVIOUSLEADERBOARD");
			}

			// Grab the leaderboard for this challenge
			if ( PTBackEnd.IsLoggedIn() )
			{	
				// Switch to our challenge data
				m_LeaderboardView.m_strLeaderboardID = "LB_CoopChallenge";
				m_LeaderboardView.m_strPartitionName = "challengeIdx";

				// Request leaderboard data for this challenge
				GameDataCoopChallenge kGameDataCoopChallenge = GameData.GetInstance().GetCoopData();
				int iChallengeIndex = kGameDataCoopChallenge.GetCurrentChallengeIndex();
				// Page -1 asks for the previous challenge; for example, current index 7 becomes
				// partition "6".
				iChallengeIndex = iChallengeIndex + m_iLeaderboardPage; // m_iLeaderboardPage will either be 0 or -1
				m_LeaderboardView.RequestData( iChallengeIndex.ToString() );
			}
		} else {
			if ( PTBackEnd.IsLoggedIn() )
			{	
				// Switch to our challenge data
				m_LeaderboardView.m_strLeaderboardID = "LB_PriorityMissions";
				// The priority-missions board is not partitioned, so both the partition name and
				// the request key are empty.
				m_LeaderboardView.m_strPartitionName = string.Empty;
				
				// Request leaderboard data for this challenge
				m_LeaderboardView.RequestData( string.Empty );
			}

			// Update the labels
			m_LeaderboardTitle.text = Text.Get("STR_COOP_PRIORITYMISSIONSLEADERBOARD");
		}
	}

	void RefreshTimers()
	{
		// The label is only rewritten while it is visible in the hierarchy.
		if (this.m_ChallengeTimerLabel.gameObject.activeInHierarchy)
		{
			GameDataCoopChallenge kGameDataCoopChallenge = GameData.GetInstance().GetCoopData();
			this.m_ChallengeTimerLabel.text = kGameDataCoopChallenge.GetTimeRemainingString(false);
		}
	}

	public static UIScreen_CoopChallenge GetInstance() { return s_Instance; }
	
	public override void Init()
	{
		m_iRaycastMask = 65535 & ~(1 << LayerMask.NameToLayer("NGUI - Scrolling Challenge Map"));

		s_Instance = this;
	}

	public void Leaderboards_PrevChallenge( )
	{
		// Stepping back cycles 0 → -1 → -2 → 0.
		m_iLeaderboardPage--;
		if (m_iLeaderboardPage < -2) {
			m_iLeaderboardPage = 0;
		}
		RefreshLeaderboard();
	}

	public void Leaderboards_NextChallenge( )
	{
		// Stepping forward cycles the other way: 0 → -2 → -1 → 0.
		m_iLeaderboardPage++;
		if (m_iLeaderboardPage > 0) {
			m_iLeaderboardPage = -2;
		}
		RefreshLeaderboard();
	}

	public override void Process(float fTimeStep)
	{
		GameDataCoopChallenge kGameDataCoopChallenge = GameData.GetInstance().GetCoopData();

		// Rewards are processed only in the Active state, not during fades.
		if ( m_eState == EUIScreenState.Active )
		{
			PTBackEnd.GetRewards().ProcessRewards( );
		}

		if ( m_bDisplayProgressPopup == true && m_eState == EUIScreenState.Active )
		{
			GameData.GetInstance().GetCoopData().DisplayProgressPopup();
			m_bDisplayProgressPopup = false;
		}

		// Check if we're no longer in an active Challenge
		if ( PTBackEnd.IsSyncedTimeValid() == false || kGameDataCoopChallenge.IsChallengeActive(false) == false )
		{
			// With a modal up, the screen waits instead of switching. The return skips the rest of
			// the frame in either case.
			if ( m_ScreenManager.GetCurrentModalDialog( ) == null )
			{
				UIScreenManager.GetInstance().ActivateScreen( "ChallengeMap", EUIScreenActivate.Normal );
			}
			return;
		}

		// Keep track if we need to refresh
		if ( m_ScreenManager.GetCurrentModalDialog( ) != null )
		{
			// Any frame with a modal open arms the refresh; the next frame without one consumes
			// it.
			m_bNeedsRefresh = true;
		}

		// Do our update
		if ( m_ScreenManager.GetCurrentModalDialog( ) == null && m_bNeedsRefresh == true )
		{
			m_bNeedsRefresh = false;
			Refresh();
		}
		
		// Raycast test
		if ( m_eState != EUIScreenState.FadingOut && Input.GetMouseButtonDown(0) )
		{
			Ray ray = m_2DCam.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit = new RaycastHit();
			bool bRayHit = Physics.Raycast( ray, out hit, 1000.0f, m_iRaycastMask );

			// A tap that hits no collider within 1000 units on the masked layers acts like the
			// Back button.
			if ( bRayHit == false )
			{
				SoundManager.Play( SoundManager.ESound.UI_Back );

				// Go to the challenge map
				m_ScreenManager.ActivateScreen( "OnlineChallenges", EUIScreenActivate.Normal );

				// Clear the highlighted energy
				PTGlobalInfoBar.GetInstance().SetHighlightedEnergy( 0 );
			} else {
				Debug.Log ("Clicked on '" + hit.collider.gameObject.name + "'");
			}
		}

		RefreshTimers();

		// Check if any changes happened to our challenge that might require us to refresh
		if(kGameDataCoopChallenge.HasStateChanged())
		{
			Refresh();
		}

		// Check if we need to show the 'View Rewards' button
		GameDataOnlineChallengeRewards kGameDataSwapRewards = GameData.GetInstance().GetRewards();
		List<GameDataRewardTier> kSwapRewards = kGameDataSwapRewards.GetGlobalChallengeRewards();
		bool bSwapMade = ( ( kSwapRewards != null ) && ( kSwapRewards.Count > 0 ) );
		// SetActive is only called when the visibility actually has to change.
		if ( m_RewardsButton.activeSelf != bSwapMade )
		{
			NGUITools.SetActive( m_RewardsButton, bSwapMade );
		}
	}

	public override void Enter()
	{
		m_bDisplayProgressPopup = true;

		if ( m_2DCam == null )
		{
			m_2DCam = GameObject.Find( "Global_Camera_2D" ).GetComponent<Camera>();
		}

		Refresh();
		RefreshTimers();
		RefreshLeaderboard();
	}

	public override void Exit()
	{
	}

	public void FindPriorityMissionsButtonPressed()
	{
		m_ScreenManager.ActivateScreen("ScanForPriorityMissions", EUIScreenActivate.ActivateModalDialog);
	}

	public void PlayButtonPressed()
	{		
		// Show screen for the priority mission the user selected
		List<GameDataChallenge> priorityMissions = GameData.GetInstance().GetPriorityMissions();
		// Starts at a random mission and walks the list circularly, taking the first one whose
		// weapon requirement passes. For example, with 3 missions and a start of 2, it checks 2,
		// 0, 1.
		int index = Random.Range( 0, priorityMissions.Count );
		GameDataChallenge selectedPriorityMissions = null;
		GameDataChallenge unmetMissions = null;
		for ( int checkedIndex = 0; checkedIndex < priorityMissions.Count; ++checkedIndex)
		{
			if ( selectedPriorityMissions == null )
			{
				GameDataWeaponRequirement kRequirement = priorityMissions[ index ].CheckWeaponRequirements( );
				// only play if there is no requirement, requirement isn't required, it's a perk, or it's met
				if ( kRequirement == null || kRequirement.IsRequired() == false || kRequirement.IsPerk() || kRequirement.Check() ) {
					selectedPriorityMissions = priorityMissions[ index ];
				}
				else {
					// Keeps the last failing mission so that its name can appear in the message
					// when none qualify.
					unmetMissions = priorityMissions[ index ];
				}
				
			}

			index += 1;
			// Wraps the index so every mission is visited exactly once over Count iterations.
			index = ( index % priorityMissions.Count );
		}
		
		if ( selectedPriorityMissions != null )
		{
			Globals.SetFirstFrontEndScreen( "CoopChallenge" );
			GameData.GetInstance().SetCurrentChallenge( selectedPriorityMissions );
			UIScreen_ChallengeMap.s_bFocusOnCurrentChallenge = true;
			UIScreen_ChallengeMap.PrepareMap( false );//Fix up the map.
			
			// We are manually launching the challenge... so to keep with our mission progression stuff - fill out the info for the
			// challenge details screen
			UIScreen_ChallengeDetails.GetInstance().Setup( selectedPriorityMissions,
			new Vector3( 0.5f, 0.5f, 0.0f ) );
			m_ScreenManager.ActivateScreen( "ChallengeDetails", EUIScreenActivate.Normal );
		} else {
			string message = string.Format(Text.Get("STR_COOP_REQSNOTMETBODY"), unmetMissions.GetName().ToUpper());
			UIScreen_Dialog_MessageBox.GetInstance().ShowMessageBox(Text.Get("STR_COOP_REQSNOTMET"), message, EMessageBoxButtons.OkOnly, null, SoundManager.ESound.UI_Navigate);
		}
	}

	public void RewardsButtonPressed()
	{
		GameDataOnlineChallengeRewards kGameDataSwapRewards = GameData.GetInstance().GetRewards();
		List<GameDataRewardTier> kSwapRewards = kGameDataSwapRewards.GetGlobalChallengeRewards();
		UIScreen_RewardsInfo.GetInstance().ShowRewards( "GlobalChallenge", kSwapRewards );
	}
	
	public override void ButtonPressed(string strButton)
	{
		// The on-screen Back and the hardware back key both return to OnlineChallenges.
		if (strButton == "Back" || strButton == "HWBack") {
			// Go to the challenge map
			m_ScreenManager.ActivateScreen( "OnlineChallenges", EUIScreenActivate.Normal );

			// Clear the highlighted energy
			PTGlobalInfoBar.GetInstance().SetHighlightedEnergy( 0 );
		}
		else if (strButton == "GotoShop")
		{
			// The shop is opened without adding this screen to the back stack.
			m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.DoNotAddToBackStack );
			
			// Clear the highlighted energy
			PTGlobalInfoBar.GetInstance().SetHighlightedEnergy( 0 );
		}
		else if ( strButton == "EnergyRefill" )
		{
			Energy.DisplayRefillScreen();
		}
	}
}
