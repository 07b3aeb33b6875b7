/*
 * Drives one gate on the challenge map, which opens when the player's total stars reach
 * m_StarsRequired or when gold is paid. Init copies the accessible and unlocked flags from the
 * GameDataStarGate object. CheckForUnlock advances those flags and reports whether anything
 * changed. RefreshState then redraws the gate either instantly or with animation, and Update runs
 * the star count-up and the explosion timers. The unlock-now button leads through a gold
 * confirmation dialog to BuyDialogCallback. ShowSuitablePopup chooses between the push and rating
 * prompts using the last choice stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FrontEndMapStargate : MonoBehaviour 
{
	private enum StarGatePopups
	{
		Review,
		Push
	};
	/// <summary>
	/// Lowest gold price for an early unlock; calcGoldToUnlock never charges less than this.
	/// </summary>
	private const int c_iGoldToUnlock = 5;
	/// <summary>
	/// Gold charged for each star still missing.
	/// </summary>
	private const int numGoldsPerRemainingStarToUnlock = 2;

	//
	public int m_StarsRequired = 0;
	public FrontEndMapLink m_AssociatedLink = null;
	public UILabel m_Label = null;
	public UISprite m_IconFrame = null;
	public GameObject m_UnlockNowButton = null;
	public GameObject m_LockedElements = null;
	public GameObject m_UnlockedElements = null;
	public UISprite m_StarFill = null;
	public GameObject m_ExplodingElements = null;
	public StargateFragment[] m_aFragments = null;
	//
	private GameDataStarGate m_StarGate = null;	// <-- this is what makes it tick
	//
	private int m_iGoldToUnlock = c_iGoldToUnlock;
	private const string c_IconFrameLocked = "Map_Location_Icon_SideMission_greyed";
	private const string c_IconFrameUnlocked = "Map_Location_Icon_SideMission_UnLit";
	private bool m_bAccessible = false;
	private bool m_bUnlocked = false;
	//
	private float m_fFillAnimTimer = 0f;
	private float m_fUnlockAnimTimer = 0f;

	// PlayerPref ids for poup controll
	private string prefID_LastStarGatePopUp = "LastStarGatePopUp";

	/// <summary>
	/// Gates with an index below this never queue the push or rating prompts.
	/// </summary>
	private int StartGateNumberToStartDisplayingPopups = 2;

	/// <summary>
	/// On a null argument the previously held data object is kept, and the flags are read from
	/// whichever object is held.
	/// </summary>
	public void Init(GameDataStarGate sg)
	{
		if(sg != null )
			m_StarGate = sg;
		m_bUnlocked = m_StarGate.IsUnlocked();
		m_bAccessible = m_StarGate.IsAccessible();
	}
	/// <summary>
	/// Moves the gate at most one step per call and returns true when a step happened. A gate that
	/// is not yet accessible can only become accessible, so going from neither to unlocked takes
	/// two calls.
	/// </summary>
	public bool CheckForUnlock()
	{
		bool bRet = false;
		if(m_bAccessible == false)
		{
			// if we haven't got it to be alive, check to see if the
			// associated challenge has been played once (star count>0)
			GameDataChallenge ch = m_AssociatedLink.m_Link.Source.GetChallenge();
			if(ch != null && ch.GetBestStars() > 0)
			{
				m_StarGate.SetAccessible(true);
				m_bAccessible = true;
				bRet = true;
			}
		}
		else if (m_bAccessible && !m_bUnlocked)
		{
			// are there enough stars to unlock it?
			if((GameData.GetInstance().GetTotalCurrentStars() >= m_StarsRequired) ||
			   m_StarGate.IsUnlocked())
			{
				// Also taken when the data object already reports unlocked, so an unlock set on
				// the data side (such as the gold purchase in BuyDialogCallback) is picked up
				// here.
				m_StarGate.SetUnlocked(true);
				m_bUnlocked = true;
				bRet = true;
				// Achievements are only tested on this path, keyed by the gate index.
				TestStargateAchievements();
			}
		}
		return bRet;
	}
	public bool IsUnlocked()
	{
		return m_bUnlocked;
	}
	public bool IsAccessible()
	{
		return m_bAccessible;
	}
	public void RefreshState(bool bWithAnimation = false)
	{
		// Clamped so the display never passes the requirement: 40 stars against 30 required shows
		// 30/30.
		int iMinStars = Mathf.Min(GameData.GetInstance().GetTotalCurrentStars(), m_StarsRequired);

		// With animation, the branch follows the flags that CheckForUnlock just set. Accessible
		// but locked starts the fill count-up, while unlocked plays the unlock and grants rewards.
		// A gate that is neither is left unchanged.
		if (bWithAnimation)
		{
			if (m_bAccessible && !m_bUnlocked)
			{
				// we just unlocked this thing (fresh unlock)
				m_fFillAnimTimer = 1f;
			}
			else if (m_bUnlocked)
			{
				// we have just been unlocked...
				// Animate an imminent explosion
				m_fUnlockAnimTimer = 1f;

				ShowSuitablePopup();

				NGUITools.SetActive(m_LockedElements, false);
				NGUITools.SetActive(m_UnlockedElements, true);
				NGUITools.SetActive(m_ExplodingElements, true);

				// detonate all the sillies
				foreach (StargateFragment fragment in m_aFragments)
				{
					fragment.Explode();
				}

				// tell the play stores they should consider rating us
				if(Sky_setting.levelName == "StablesII")
				   	PTRating.RateGame();

				// give the player a buncha x3s
				GameData.GetInstance().GetEnergy().AddEnergy(3);
				UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup("章节解锁奖励", "恭喜你收到物品:\n\n体力X3", true, false, null, null);

				UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
				ShowUnlockButton(false);
			}
		}
		else
		{
			if (m_bUnlocked)
			{
				// we previously unlocked this thing, so use it now
				NGUITools.SetActive(m_LockedElements, false);
				NGUITools.SetActive(m_UnlockedElements, true);
				NGUITools.SetActive(m_ExplodingElements, false);
				ShowUnlockButton(false);
			}
			else
			{
				// The label and fill are only visible once the gate is accessible, but their
				// values are set either way.
				NGUITools.SetActive(m_Label.gameObject, m_bAccessible);
				m_Label.text = iMinStars.ToString() + "/" + m_StarsRequired.ToString() + ":STAR:";
				
				// just refresh the display
				NGUITools.SetActive(m_LockedElements, true);
				NGUITools.SetActive(m_UnlockedElements, false);
				NGUITools.SetActive(m_ExplodingElements, false);
		
				float f = (float)iMinStars / (float)m_StarsRequired;
				m_StarFill.fillAmount = f;
				
				NGUITools.SetActive(m_StarFill.gameObject, m_bAccessible);
				
				RefreshUnlockButton();
			}
		}
	}

	private void RefreshUnlockButton()
	{
		// if I'm -accessible
		// and the sequence isn't in progress (timer is over)
		// and I don't have the requisite number of stars yet
		// but I do have some...
		// and I'm not yet unlocked
		//...then show the button
		if (m_UnlockNowButton != null)
		{
			int iMinStars = Mathf.Min(GameData.GetInstance().GetTotalCurrentStars(), m_StarsRequired);

			// Hidden while m_fFillAnimTimer is positive. Update calls this again when the timer
			// reaches zero, so the button appears after the count-up finishes.
			bool bShow = m_bAccessible && (m_fFillAnimTimer <= 0f) && (iMinStars < m_StarsRequired);
			bool bReallyShow = bShow && (IsUnlocked() == false);
			ShowUnlockButton(bReallyShow);
		}
	}

	/// <summary>
	/// Also toggles this object's own collider when it has one, so the gate only takes clicks while
	/// the button is shown.
	/// </summary>
	private void ShowUnlockButton(bool bShow)
	{
		NGUITools.SetActive(m_UnlockNowButton, bShow);
		if (collider)
		{
			collider.enabled = bShow;
		}
	}

	private void Update()
	{
		if (m_fFillAnimTimer > 0f)
		{
			// The 0.8 factor stretches the one-second timer to 1.25 seconds of game time.
			m_fFillAnimTimer -= Time.deltaTime * 0.8f;
			if (m_fFillAnimTimer < 0f)
			{
				m_fFillAnimTimer = 0f;
				RefreshUnlockButton();
			}

			// Progress is eased from the timer, and the label and fill both lerp from zero towards
			// their targets. With 20 of 30 stars and f at 0.5, the label reads 10/30.
			float f = Mathf.SmoothStep(0f, 1f, 1f - m_fFillAnimTimer);

			NGUITools.SetActive(m_Label.gameObject, true);
			NGUITools.SetActive(m_StarFill.gameObject, true);

			int iMinStars = Mathf.Min(GameData.GetInstance().GetTotalCurrentStars(), m_StarsRequired);
			int iLabelStars = Mathf.RoundToInt(Mathf.Lerp(0, iMinStars, f));
			m_Label.text = iLabelStars.ToString() + "/" + m_StarsRequired.ToString() + ":STAR:";

			float fStarMeter = (float)iMinStars / (float)m_StarsRequired;
			m_StarFill.fillAmount = Mathf.Lerp(0f, fStarMeter, f);
		}

		if (m_fUnlockAnimTimer > 0f)
		{
			// Uses the same 0.8 factor, so the exploding elements are hidden about 1.25 seconds
			// after the unlock.
			m_fUnlockAnimTimer -= Time.deltaTime * 0.8f;
			if (m_fUnlockAnimTimer < 0f)
			{
				m_fUnlockAnimTimer = 0f;
				NGUITools.SetActive(m_ExplodingElements, false);
			}
		}
	}

	public void UpdateEditorView()
	{
		// Gives a placeholder label for editing, without the star suffix used at runtime.
		m_Label.text = "0/" + m_StarsRequired.ToString();
	}

	public void UnlockNowClicked()
	{
		SoundManager.Play(SoundManager.ESound.UI_Navigate);

		// The price is worked out when the button is clicked and kept, so BuyDialogCallback
		// charges exactly what the message quoted.
		m_iGoldToUnlock = calcGoldToUnlock();
		string strTitle = Text.Get("STR_UNLOCKSTARGATE").ToUpper();
		string strMessage = string.Format(Text.Get("STR_UNLOCKSTARGATE_MESSAGE"), Text.Currency(m_iGoldToUnlock, ECurrencyType.Gold));
		UIScreen_Dialog_MessageBox uimb = UIScreen_Dialog_MessageBox.GetInstance();
		GameDataPlayer data = GameData.GetInstance().GetPlayerData();
		
		SoundManager.ESound popupSound = SoundManager.ESound.UI_Navigate;
		// The spend sound plays only if the player can afford the quoted price at this moment.
		if(data.GetCurrentCurrency(ECurrencyType.Gold)>=m_iGoldToUnlock)
			popupSound = SoundManager.ESound.UI_SpendGold;
		
		uimb.ShowMessageBox(strTitle, strMessage, EMessageBoxButtons.YesNo, BuyDialogCallback, popupSound);
	}

	private int calcGoldToUnlock()
	{
		// With 30 stars required and 24 held, the price is 6 × 2 = 12 gold. With 28 held it would
		// be 4, raised to the minimum of 5. A negative result, when stars exceed the requirement,
		// is also raised to 5.
		int iGoldToUnlock = (m_StarsRequired - GameData.GetInstance().GetTotalCurrentStars()) * numGoldsPerRemainingStarToUnlock;
		if(iGoldToUnlock < c_iGoldToUnlock)
			iGoldToUnlock = c_iGoldToUnlock;

		return iGoldToUnlock;
	}
	
	private void BuyDialogCallback(EMessageBoxResult eRes)
	{
		if(eRes == EMessageBoxResult.Yes)
		{
			// check if the player has enough currency
			GameDataPlayer data = GameData.GetInstance().GetPlayerData();
			// The balance is checked again on confirmation, against the price stored at click
			// time.
			if(data.GetCurrentCurrency(ECurrencyType.Gold)>= m_iGoldToUnlock)
			{
				// Analytics parameters are gathered before the gold is deducted, so Gold logs the
				// balance before the purchase.
				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict.Add("StarsReq", m_StarsRequired.ToString());
				dict.Add("PlayerLevel", GameData.GetInstance().GetPlayerData().GetCurrentLevel().ToString());
				dict.Add("CurrStars", GameData.GetInstance().GetTotalCurrentStars().ToString());
				dict.Add("Coins", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash).ToString());
				dict.Add("Gold", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());
				dict.Add("Cheater", PTCheatDetection.HasEverBeenFlaggedACheat()?"1":"0");
				PTAnalytics.LogEventWithParameters("G_StarGateUnlockPay", dict);

				data.DecrementCurrentCurrency(ECurrencyType.Gold, m_iGoldToUnlock);
				// Only the data object is marked unlocked here. m_bUnlocked stays false until
				// CheckForUnlock sees the change, so RefreshState(false) still draws the locked
				// layout and the map screen's unlock sequence follows.
				m_StarGate.SetUnlocked(true);
				RefreshState(false);				
				
				UIScreen_ChallengeMap screen = UIScreenManager.GetInstance().GetCurrentScreen() as UIScreen_ChallengeMap;
				
				//Start the LINE Sequence!
				if(screen != null)
				{
					screen.BeginUnlockSequence();
				}
			}
			else
			{
				PTPurchaseHelper.NotEnoughPrompt(ECurrencyType.Gold, m_iGoldToUnlock);
			}
		}
	}

	public void ShowSuitablePopup(){

		// Prompts are only considered from gate index 2 onwards.
		if(m_StarGate.GetIndex() >= StartGateNumberToStartDisplayingPopups){
			//Start the rating dialog if we haven't already.
			int shownPopup = GetLastStarGatePopUp();

			// With a stored record, the prompt kind not shown last time is tried first and the
			// same kind is the fallback. With no record (-1), push is tried before rating. Each
			// prompt that is queued is recorded for the next gate.
			if(shownPopup != -1){
				if(shownPopup == (int)StarGatePopups.Review){
					if(PTNotifications.ShouldShowPushPopup()){
						UIScreen_ChallengeMap.SetAskForPush();
						SetLastStarGatePopUp((int)StarGatePopups.Push);
					}else if(PTRating.ShouldShowPromptForRating()){
						UIScreen_ChallengeMap.SetAskForReview();
						SetLastStarGatePopUp((int)StarGatePopups.Review);
					}
				} else if(shownPopup == (int)StarGatePopups.Push){
					if(PTRating.ShouldShowPromptForRating()){
						UIScreen_ChallengeMap.SetAskForReview();
						SetLastStarGatePopUp((int)StarGatePopups.Review);
					}else if(PTNotifications.ShouldShowPushPopup()){
						UIScreen_ChallengeMap.SetAskForPush();
						SetLastStarGatePopUp((int)StarGatePopups.Push);						
					} 
				}
			}else if(PTNotifications.ShouldShowPushPopup()){
				UIScreen_ChallengeMap.SetAskForPush();
				SetLastStarGatePopUp((int)StarGatePopups.Push);
			}else if(PTRating.ShouldShowPromptForRating()){
				UIScreen_ChallengeMap.SetAskForReview();
				SetLastStarGatePopUp((int)StarGatePopups.Review);
			}
		}
	}

	private int GetLastStarGatePopUp(){

		// -1 is returned when the key has never been written.
		int lastPopUp = -1;
		lastPopUp = PlayerPrefs.GetInt(prefID_LastStarGatePopUp, lastPopUp);

		return lastPopUp;
	}

	private void SetLastStarGatePopUp(int value){
		PlayerPrefs.SetInt(prefID_LastStarGatePopUp, value);
	}

	private void TestStargateAchievements()
	{
		// Only indices 1, 4, 9 and 10 award achievements; every other gate index does nothing
		// here.
		switch(m_StarGate.GetIndex())
		{
		case 1://Fully Trained
			(PTAchievements.GetInstance().GetAchievement("Achievement_FullyTrained") as Achievement_Binary).Unlock();
			break;
		case 4://Farm'aged Gone
			(PTAchievements.GetInstance().GetAchievement("Achievement_FarmagedGone") as Achievement_Binary).Unlock();
			break;
		case 9://Dam Busted
			(PTAchievements.GetInstance().GetAchievement("Achievement_DamBusted") as Achievement_Binary).Unlock();
			break;
		case 10://Get to the Chopper
			(PTAchievements.GetInstance().GetAchievement("Achievement_GotToTheChopper") as Achievement_Binary).Unlock();
			break;
		}
	}
}
