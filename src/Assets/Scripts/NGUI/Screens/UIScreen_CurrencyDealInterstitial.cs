/*
 * Shows a currency-pack offer, records analytics about it, and returns to the challenge map once
 * the pack is owned or the player skips twice. Setup fills the labels from a CurrencyDealDetails
 * and snapshots player state into DealAnalytics. ActionButtonPressed starts the platform purchase,
 * and while no modal dialog is open Process polls whether the pack is now owned. The first ignore
 * switches to a confirmation view and the second marks the deal unavailable; both exits store an
 * "Outcome" entry. Exit adds the display duration, sends the event and clears the dictionary, so
 * Setup must be called before any other entry point.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_CurrencyDealInterstitial : UIScreen
{
	public UILabel	m_DealInfo_Title = null;
	public UILabel	m_DealInfo_BodyText = null;
	public UILabel	m_DealInfo_SavingText = null;

	public UILabel	m_CancelInfo_Title = null;
	public UILabel	m_CancelInfo_BodyText = null;

	public UILabel	m_CoinValue = null;
	public UILabel	m_GoldValue = null;

	public GameObject[] m_ShowOfferElements;
	public GameObject[] m_ConfirmSkipElements;

	/// <summary>
	/// Null until Setup. UpdateInterstitialState skips while it is null, but the button handlers
	/// and AnalyticsSetup dereference it directly.
	/// </summary>
	CurrencyDealDetails m_dealDetails = null;

	enum EScreenView
	{
		ShowOffer,
		ConfirmSkip
	};

	EScreenView m_eView;
	/// <summary>
	/// Set once the purchase is detected so Process stops polling during the screen change; Setup
	/// clears it for the next display.
	/// </summary>
	bool		m_exitingIntersitial = false;

	/// <summary>
	/// Filled by AnalyticsSetup and emptied by LogInterstitialAnalyticsEvent. Because entries are
	/// added with Add, Exit must run between two Setup calls, or the repeated keys throw.
	/// </summary>
	Dictionary<string, string>	DealAnalytics = new Dictionary<string, string>();
	DateTime					m_InterstitialDisplayStart = DateTime.UtcNow;

	void UpdateInterstitialState()
	{
		// Ownership is checked only in the offer view; while the confirm-skip view is shown,
		// nothing is polled.
		if( m_eView == EScreenView.ShowOffer && m_dealDetails != null )
		{		
			IAPCurrencyPackItem purchaseItem = PTInAppPurchasing.GetIAPItem( m_dealDetails.m_gameID ) as IAPCurrencyPackItem;
			if ( purchaseItem.IsOwned() )
			{	
				// Same availability call as the ignore path, so both outcomes clear the deal
				// before returning to the map.
				GameData.GetInstance().GetPlayerData().SetCurrencyDealAvailable( m_dealDetails.m_gameID, false );
				m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
				m_exitingIntersitial = true;
				// Recorded here and read when Exit logs the event.
				SetInterstitialOutcome("Purchased");
				GameData.GetInstance().Save();
			}
		}
	}

	public override void Process( float fTimeStep )
	{
		// Polling pauses while any modal dialog is active and after the purchase has already been
		// handled.
		bool modalIsActive = UIScreenManager.GetInstance().IsModalDialogActive();
		if( !modalIsActive && !m_exitingIntersitial )
		{
			UpdateInterstitialState();
		}
	}

	public void Setup( CurrencyDealDetails dealDetails )
	{
		m_dealDetails = dealDetails;
		m_exitingIntersitial = false;
		SetScreenView( EScreenView.ShowOffer );

		m_DealInfo_Title.text = m_dealDetails.m_title.ToUpper();
		m_DealInfo_BodyText.text = m_dealDetails.m_bodyText;
		m_DealInfo_SavingText.text = m_dealDetails.m_savingText;

		m_CoinValue.text = ":COIN:" + m_dealDetails.m_coinValueText;
		m_GoldValue.text = ":GOLD:" + m_dealDetails.m_goldValueText;

		m_CancelInfo_Title.text = Text.Get( "STR_UJ_DEAL_YOUSURE_TITLE" ).ToUpper();
		m_CancelInfo_BodyText.text = Text.Get( "STR_UJ_DEAL_YOUSURE" );

		AnalyticsSetup();
		
		GameData.GetInstance().Save();
	}

	void AnalyticsSetup()
	{
		Debug.Log("*** Starting Currency Deal Analytics Tracking");

		// Kept in UTC so LogInterstitialAnalyticsEvent can subtract it. A start 100 s into a
		// session and an exit at 107.5 s give DisplayedSeconds "7.5".
		m_InterstitialDisplayStart = DateTime.UtcNow;

		DealAnalytics.Add( "Coins", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash).ToString() );
		DealAnalytics.Add( "Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString() );
		DealAnalytics.Add( "Time", m_InterstitialDisplayStart.ToString() );
		DealAnalytics.Add( "Cheater", PTCheatDetection.HasEverBeenFlaggedACheat() ? "1" : "0" );
		DealAnalytics.Add( "Stars", GameData.GetInstance().GetTotalCurrentStars().ToString() );
		DealAnalytics.Add( "DealType", m_dealDetails.m_shortCode);
	}


	void SetScreenView( EScreenView eView )
	{
		m_eView = eView;

		// Show or hide elements based on the view
		foreach( GameObject element in m_ConfirmSkipElements )
		{
			NGUITools.SetActive( element, m_eView == EScreenView.ConfirmSkip );
		}

		foreach( GameObject element in m_ShowOfferElements )
		{			
			NGUITools.SetActive( element, m_eView == EScreenView.ShowOffer );
		}
	}

	public void ActionButtonPressed()
	{
		// Starting the purchase does not close the screen. Completion is picked up later when
		// UpdateInterstitialState sees IsOwned return true.
		AndroidInterface.Instance.AndroiaStartPurchase(m_dealDetails.m_gameID );
		Sky_setting.iapItem = PTInAppPurchasing.GetIAPItem( m_dealDetails.m_gameID ) as IAPCurrencyPackItem;
	}

	public void IgnoreButtonPressed()
	{
		// Skipping takes two presses: the first only swaps the visible elements to the
		// confirmation group.
		if( m_eView == EScreenView.ShowOffer )
		{
			// ask again if user really wants to skip
			SetScreenView( EScreenView.ConfirmSkip );
		} 
		else
		{
			IgnoreAgainButtonPressed();
		}
	}

	public void IgnoreAgainButtonPressed()
	{
		// Set it off cooldown
		GameData.GetInstance().GetPlayerData().SetCurrencyDealAvailable(m_dealDetails.m_gameID, false);

		// Go back!
		m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
		SetInterstitialOutcome("Ignored");
		GameData.GetInstance().Save();
	}

	void SetInterstitialOutcome( string outcome )
	{
		// Removed first so that a later outcome replaces an earlier one instead of Add throwing on
		// the key.
		if( DealAnalytics.ContainsKey( "Outcome" ) )
		{
			DealAnalytics.Remove( "Outcome" );
		}
		DealAnalytics.Add( "Outcome", outcome );
	}

	void LogInterstitialAnalyticsEvent()
	{
		DateTime DisplayEnd = DateTime.UtcNow;
		TimeSpan displayDuration = DisplayEnd.Subtract( m_InterstitialDisplayStart );
		double displayDurationSeconds = displayDuration.TotalSeconds;

		DealAnalytics.Add( "DisplayedSeconds", displayDurationSeconds.ToString() );

		PTAnalytics.LogEventWithParameters( "G_CurrencyDealInterstitial", DealAnalytics );
		// Cleared so the next Setup can add the same keys again.
		DealAnalytics.Clear();
	}

	public override void Exit()
	{
		LogInterstitialAnalyticsEvent();
	}
}

public class CurrencyDealDetails
{
	public string m_title;
	public string m_bodyText;
	public string m_savingText;
	public string m_coinValueText;
	public string m_goldValueText;
	public string m_price;
	public string m_packName;
	public string m_gameID;
	public string m_shortCode;
}
