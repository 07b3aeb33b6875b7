/*
 * Builds a dialog snippet from an XML node, turning each Content node into a page and reading an
 * optional Trigger and Action. A snippet moves from Locked to Unlocked when CheckForUnlock finds
 * its trigger met and CheckUnlockConditions passes. UnlockAndDisplay then shows it on the
 * Interstitial screen, and DismissedCallback or MarkSnippetAsDisplayed move it to
 * UnlockedAndDisplayed. Save and Load persist that state as an integer under "DialogSnippet." plus
 * the ID, and PerformAction runs the optional button action.
 */
using System.Collections.Generic;

/// <summary>
/// Plain data for one page. Image, icon and audio fields hold the raw XML strings, while title and
/// body go through Text.GetIfSTR.
/// </summary>
public class GameDataDialogSnippetPage
{
    public string m_strCharacterIcon;
    public string m_strBigImage;
    public string m_strAudioClip;
    public string m_strTitle;
    public string m_strBodyText;
    public ESnippetLayout m_eLayout;
}

public class GameDataDialogSnippet
{
	public GameDataDialogSnippet(PTXmlNode xmlDialogSnippet)
	{
		m_strID = XmlUtil.GetString(xmlDialogSnippet, "ID", string.Empty);

		PTXmlNodeList xmlPages = xmlDialogSnippet.SelectNodes("Content");
		foreach(PTXmlNode xmlPage in xmlPages)
		{
			GameDataDialogSnippetPage newPage = new GameDataDialogSnippetPage();
			
			newPage.m_strCharacterIcon = XmlUtil.GetString(xmlPage, "CharacterIcon", string.Empty);
			newPage.m_strBigImage = XmlUtil.GetString(xmlPage, "BigImage", string.Empty);
			newPage.m_strAudioClip = XmlUtil.GetString(xmlPage, "AudioClip", string.Empty);
			newPage.m_strTitle = Text.GetIfSTR( XmlUtil.GetString(xmlPage, "Title", string.Empty) );
			newPage.m_strBodyText = Text.GetIfSTR( XmlUtil.GetString(xmlPage, "BodyText", string.Empty) );
			
			// Turns literal backslash-n pairs from the XML into real newlines.
			newPage.m_strBodyText = newPage.m_strBodyText.Replace("\\n", "\n"); // or could be in XML...
			
			string strLayout = XmlUtil.GetString(xmlPage, "Layout", string.Empty);
			// Layout matching is exact and case-sensitive, and an unrecognised value leaves the
			// enum's default.
			if( strLayout == "StoryL" )
				newPage.m_eLayout = ESnippetLayout.StoryL;
			if( strLayout == "StoryR" )
				newPage.m_eLayout = ESnippetLayout.StoryR;
			if( strLayout == "Feature" )
				newPage.m_eLayout = ESnippetLayout.Feature;

			m_aContent.Add(newPage);
		}
		
		DebugUtil.Assert(m_aContent.Count > 0, "Snippet has no content!");
		
		PTXmlNode xmlTrigger = xmlDialogSnippet.SelectSingleNode("Trigger");
		if(xmlTrigger != null)
		{
			string strTriggerType = XmlUtil.GetString(xmlTrigger, "Type", string.Empty);
			// BeforeUnlockSequence and Condition are read for every trigger type, including ones
			// that set no trigger.
			m_bTriggerBeforeUnlockSequence = XmlUtil.GetBool(xmlTrigger, "BeforeUnlockSequence", false);
			
			if(strTriggerType == "UnlockedAtStart")
				m_eTrigger = ESnippetTrigger.UnlockedAtStart;
			else if(strTriggerType == "ChallengeCompleted")
			{
				m_eTrigger = ESnippetTrigger.ChallengeCompletion;
				string strChallengeID = XmlUtil.GetString(xmlTrigger, "Challenge", string.Empty);
				// The referenced challenge must already be loaded. If it is not found, the assert
				// fires and m_unlockChallenge stays null, so CheckForUnlock never unlocks this
				// snippet.
				m_unlockChallenge = GameData.GetInstance().FindChallengeByID(strChallengeID, false);
				DebugUtil.Assert(m_unlockChallenge != null, "Snippets - can't find trigger challenge '" + strChallengeID + "'");
			}
			
			m_strTriggerCondition = XmlUtil.GetString(xmlTrigger, "Condition", string.Empty);

			// safeguard (special cases will fall through to have no trigger and that's ok)
			if(m_eTrigger == ESnippetTrigger.None && strTriggerType != "SpecialCase")
				UnityEngine.Debug.Log("Warning: Snippet '"+m_strID+"' has no valid trigger!");
		}
		
		PTXmlNode xmlAction = xmlDialogSnippet.SelectSingleNode("Action");
		if(xmlAction != null)
		{
			m_strAction = XmlUtil.GetString(xmlAction, "Type", string.Empty);
			// Without a ButtonText attribute the button uses the STR_INTERSTITIAL_ACTION_SHOWME
			// text.
			m_strActionButtonText = Text.GetIfSTR( XmlUtil.GetString(xmlAction, "ButtonText", "STR_INTERSTITIAL_ACTION_SHOWME") );
		}
	}

	/// <summary>
	/// Acts only on Locked snippets, and a None trigger never unlocks here. A failed condition
	/// leaves the state Locked, so later calls retry.
	/// </summary>
	public void CheckForUnlock()
	{
		if(m_eState == ESnippetState.Locked)
		{
			switch(m_eTrigger)
			{
				case ESnippetTrigger.UnlockedAtStart:
				{
					Unlock();
					break;
				}
				
				case ESnippetTrigger.ChallengeCompletion:
				{
					if(m_unlockChallenge != null && m_unlockChallenge.IsCompleted())
						Unlock();
					break;
				}
				default:
					break;
			}
		}
	}
	
	private void Unlock()
	{
		if(CheckUnlockConditions())
		{
			m_eState = ESnippetState.Unlocked;
		}
	}
	
	/// <summary>
	/// The force path skips CheckUnlockConditions and reopens an already displayed snippet. The
	/// method returns true only when the screen is actually shown. On platform mi the state can
	/// become Unlocked without display, and the method returns false.
	/// </summary>
	public bool UnlockAndDisplay(bool bForceEvenIfAlreadyDisplayed)
	{
		if(m_eState != ESnippetState.UnlockedAndDisplayed || bForceEvenIfAlreadyDisplayed)
		{
            // filters (ignore if already unlocked!)
            if(bForceEvenIfAlreadyDisplayed)
                m_eState = ESnippetState.Unlocked;
            else
				Unlock();

			// displaying unlocks breaks our IQ2 screen making it skip after T1 challenges - mi is not allowed content anyway
			if(m_eState == ESnippetState.Unlocked && Sky_setting.pla != PhonePlatform.mi)
			{
				// then display
				UIScreenManager uiMgr = UIScreenManager.GetInstance();
				UIScreen_Interstitial cScreen = uiMgr.FindScreenByName("Interstitial") as UIScreen_Interstitial;
				
				// The screen receives this snippet before activation. It is kept off the back
				// stack, and the back stack is then pointed at ChallengeMap.
				cScreen.Setup(this);
				uiMgr.ActivateScreen("Interstitial", EUIScreenActivate.DoNotAddToBackStack);
				uiMgr.OverrideBackStack("ChallengeMap");
				
				return true;
			}
		}

			return false;
	}
	
	public void MarkSnippetAsDisplayed()
	{
		if(m_eState != ESnippetState.UnlockedAndDisplayed)
		{
			m_eState = ESnippetState.UnlockedAndDisplayed;
		}
	}

	/// <summary>
	/// An unrecognised or empty condition returns true. Each StargateNLocked condition checks the
	/// gate one number lower in EGameLevels, and when that gate is missing the check falls through
	/// to true.
	/// </summary>
	public bool CheckUnlockConditions()
	{
		if(m_strTriggerCondition == "NotSpecialAgent")
		{
			return !GameData.GetInstance().IsSpecialAgent();
		}
		if(m_strTriggerCondition == "T1DealCheck")
		{
			IAPDealItem deal = PTInAppPurchasing.GetAvailableDeal();
			bool bMatchesDeal = deal != null && deal.GameID == "Deal_1";
			
			return bMatchesDeal && !GameData.GetInstance().AnyPremiumWeaponsOwned();
		}
		if(m_strTriggerCondition == "T2DealCheck")
		{
			IAPDealItem deal = PTInAppPurchasing.GetAvailableDeal();
			bool bMatchesDeal = deal != null && deal.GameID == "Deal_2";
			
			return bMatchesDeal && !GameData.GetInstance().AnyT2PremiumWeaponsOwned();
		}
		if(m_strTriggerCondition == "T3DealCheck")
		{
			IAPDealItem deal = PTInAppPurchasing.GetAvailableDeal();
			bool bMatchesDeal = deal != null && deal.GameID == "Deal_3";
			
			return bMatchesDeal && !GameData.GetInstance().AnyT3PremiumWeaponsOwned();
		}
		if(m_strTriggerCondition == "NoPremiumWeapons")
		{
			return !GameData.GetInstance().AnyPremiumWeaponsOwned();
		}
		if(m_strTriggerCondition == "HasMods")
		{
			return GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.ModPoints) > 0;
		}
		if(m_strTriggerCondition == "Stargate2Locked")
		{
			GameDataStarGate gs = GameData.GetInstance().GetStarGate(EGameLevels.Stargate1);
			if(gs != null)
				return !gs.IsUnlockedOrAboutToUnlock();
		}
		if(m_strTriggerCondition == "Stargate3Locked")
		{
			// if we already have seen the SG2 blocker don't show this (regardless of unlock state)
			if(GameData.GetInstance().HasSnippetBeenDisplayed("StarGate2Blocker"))
				return false;
			
			GameDataStarGate gs = GameData.GetInstance().GetStarGate(EGameLevels.Stargate2);
			if(gs != null)
				return !gs.IsUnlockedOrAboutToUnlock();
		}
		if(m_strTriggerCondition == "Stargate4Locked")
		{
			// if we already have seen either of the others don't show this (regardless of unlock state)
			if(GameData.GetInstance().HasSnippetBeenDisplayed("StarGate2Blocker") || GameData.GetInstance().HasSnippetBeenDisplayed("StarGate3Blocker"))
				return false;
			
			GameDataStarGate gs = GameData.GetInstance().GetStarGate(EGameLevels.Stargate3);
			if(gs != null)
				return !gs.IsUnlockedOrAboutToUnlock();
		}

		return true;
	}
	
	/// <summary>
	/// An unrecognised action does nothing. ShowStore sets the back stack before opening the shop,
	/// while ShowDoomtrumpet opens the weapon preview and then sets the back stack to WeaponSelect.
	/// </summary>
	public void PerformAction()
	{
		UIScreenManager uiMgr = UIScreenManager.GetInstance();

		if(m_strAction == "ShowStore")
		{
			uiMgr.OverrideBackStack("ChallengeMap");
			uiMgr.ActivateScreen("ShopSelect", EUIScreenActivate.DoNotAddToBackStack);
		}
		if(m_strAction == "ShowDoomtrumpet")
		{
			GameDataStoreWeaponItem wpn = GameData.GetInstance().GetStoreData().GetWeapon("PistolTier1Premium_1");
			DebugUtil.Assert(wpn != null, "Unable to locate weapon!");
			
			UIScreen_WeaponDetails.GetInstance().DoPreviewWeapon(wpn, true);
			uiMgr.OverrideBackStack("WeaponSelect");
		}
	}

	public void Save()
	{
		string strSave = "DialogSnippet." + m_strID;
		GameData.SaveInt(strSave, (int)m_eState);
	}
	
	public void Load()
	{
		string strSave = "DialogSnippet." + m_strID;
		// The state round-trips as its integer value, so reordering ESnippetState changes what
		// saved values mean. A missing key loads as Locked.
		m_eState = (ESnippetState)GameData.LoadInt(strSave, (int)ESnippetState.Locked);
	}
	
	public void ResetProgress()
	{
		m_eState = ESnippetState.Locked;
	}
	
	public bool IsUnlocked()
	{
		return m_eState == ESnippetState.Unlocked;
	}
	
	public bool HasBeenDisplayed()
	{
		return m_eState == ESnippetState.UnlockedAndDisplayed;
	}
	
	public void DismissedCallback()
	{
		// The state is set to UnlockedAndDisplayed even when the assert fails.
		DebugUtil.Assert(m_eState == ESnippetState.Unlocked, "GameDataDialogSnippet.DismissedCallback() ERROR unexpected locked state.");
		
		m_eState = ESnippetState.UnlockedAndDisplayed;
	}

	public string GetID()
	{
		return m_strID;
	}
	
	public int GetNumPages()
	{
		return m_aContent.Count;
	}
	
	public GameDataDialogSnippetPage GetPage(int i)
	{
		return m_aContent[i];
	}
	
	public bool HasAction()
	{
		return m_strAction != string.Empty;
	}
	
	public string GetAction()
	{
		return m_strAction;
	}

	public string GetActionButtonText()
	{
		return m_strActionButtonText;
	}
	
	public bool ShouldDisplayBeforeUnlockSequence()
	{
		return m_bTriggerBeforeUnlockSequence;
	}

	
	/// <summary>
	/// Member order fixes the integers that Save and Load use.
	/// </summary>
	enum ESnippetState
	{
		Locked,
		Unlocked,
		UnlockedAndDisplayed
	};
	
	private string m_strID;

	enum ESnippetTrigger
	{
		None,
		UnlockedAtStart,
		ChallengeCompletion
	};

	private ESnippetState m_eState = ESnippetState.Locked;
	
	private ESnippetTrigger m_eTrigger = ESnippetTrigger.None;
	private bool m_bTriggerBeforeUnlockSequence = false;
	private GameDataChallenge m_unlockChallenge;
	private string m_strTriggerCondition = "";
	private string m_strAction = "";
	private string m_strActionButtonText = "";
	
	private List<GameDataDialogSnippetPage> m_aContent = new List<GameDataDialogSnippetPage>();

}
