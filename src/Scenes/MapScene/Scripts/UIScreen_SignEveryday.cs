/*
 * Sign-in progress is kept in PlayerPrefs as two values, a running count of days signed and the
 * date of the last sign, and every cell, the button state and the next reward are derived from
 * them and the calendar items. Day n uses items[n], so items[0] is never shown or granted. Init
 * must run before Enter, since Refresh walks the cells it collects. SignButtonPressed checks
 * CanSignToday again before granting, so a press while the button state is out of date gives
 * nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// The daily sign-in calendar: one cell a day (SpriteDayCtrl) from SignEverydayData.xml; signing on a new day
/// of the server's time (NetTimeUtil) gives that day's reward once and shows it (SignRewardMsgBoxCtrl).
/// </summary>
public class UIScreen_SignEveryday : UIScreen
{
	/// <summary>
	/// Counts every day signed across all rounds; this class only increments it, and the position
	/// in the current round is taken modulo the calendar length.
	/// </summary>
	private const string SIGNEDDAYS = "signedDays";
	private const string LASTSIGNEDDATE = "lastSignedDate";

	public UIScreenButton m_SignButton;
	public SignRewardMsgBoxCtrl m_RewardMsgBox;

	private SpriteDayCtrl[] m_Days;

	public override void Init()
	{
		m_Days = GetComponentsInChildren<SpriteDayCtrl>(true);
	}

	// the same test as the announcement's: the server's time is known and its day is not the last signed one
	public static bool CanSignToday()
	{
		bool success = false;
		DateTime currentDate = NetTimeUtil.GetInternetTime(out success);
		// With no stored date this default is parsed, so the first server date read passes the
		// comparison.
		DateTime lastSignDate = DateTime.Parse(PlayerPrefs.GetString(LASTSIGNEDDATE, "01/01/2000 00:00:00"));
		return success && currentDate.CompareTo(lastSignDate) > 0 && currentDate.DayOfYear != lastSignDate.DayOfYear;
	}

	private static int GetTotalDays()
	{
		SignEverydayDataItem[] items = SignEverydayDataStore.Instance().items;
		// Minus one because items[0] is not a day, e.g. 8 items give a 7 day calendar.
		return items == null ? 0 : items.Length - 1;
	}

	// the days of the current round of the calendar already signed
	private static int GetSignedDaysThisRound(bool bCanSign)
	{
		int iSigned = PlayerPrefs.GetInt(SIGNEDDAYS, 0);
		int iTotal = GetTotalDays();
		if (iSigned == 0 || iTotal == 0)
		{
			return 0;
		}
		// With 7 days and 7 signed: if a sign is due this gives 0, so a new round starts with day
		// 1 current; otherwise it gives (6 % 7) + 1 = 7, so the whole finished round stays shown
		// as signed.
		return bCanSign ? iSigned % iTotal : (iSigned - 1) % iTotal + 1;
	}

	public override void Enter()
	{
		NGUITools.SetActive(m_RewardMsgBox.gameObject, false);
		Refresh();
	}

	private void Refresh()
	{
		bool bCanSign = CanSignToday();
		int iSigned = GetSignedDaysThisRound(bCanSign);
		SignEverydayDataItem[] items = SignEverydayDataStore.Instance().items;
		for (int i = 0; i < m_Days.Length; i++)
		{
			int iDay = i + 1;
			// Cells past the last day are hidden, so there may be more cells than days.
			bool bHasItem = items != null && iDay < items.Length && items[iDay] != null;
			NGUITools.SetActive(m_Days[i].gameObject, bHasItem);
			if (!bHasItem)
			{
				continue;
			}
			m_Days[i].setDayIndex(iDay);
			m_Days[i].setSpriteReward(items[iDay].RewardSpriteName);
			m_Days[i].setCount(items[iDay].ItemCount);
			// Days up to the count are signed, and the next day is marked current only while a
			// sign is due.
			if (iDay <= iSigned)
			{
				m_Days[i].setState(SignEverydayState.Signed);
			}
			else if (iDay == iSigned + 1 && bCanSign)
			{
				m_Days[i].setState(SignEverydayState.CurrentDay);
			}
			else
			{
				m_Days[i].setState(SignEverydayState.Normal);
			}
		}
		m_SignButton.isEnabled = bCanSign && GetTotalDays() > 0;
	}

	public void SignButtonPressed()
	{
		if (!CanSignToday() || GetTotalDays() == 0)
		{
			return;
		}
		// The same round position as Refresh used, plus one, e.g. 7 of 7 signed grants day 1 of
		// the next round.
		SignEverydayDataItem item = SignEverydayDataStore.Instance().items[GetSignedDaysThisRound(true) + 1];
		Sky_setting.setGameData(item.ItemID, item.ItemCount);
		// The count is raised and the date stored before Save and Refresh, so the redraw reads the
		// new values.
		PlayerPrefs.SetInt(SIGNEDDAYS, PlayerPrefs.GetInt(SIGNEDDAYS, 0) + 1);
		PlayerPrefs.SetString(LASTSIGNEDDATE, PlayerPrefs.GetString("currentDateTime"));
		GameData.GetInstance().Save();
		Debug.Log("SignEveryday: signed for " + item.ItemCount + " " + item.ItemID);

		NGUITools.SetActive(m_RewardMsgBox.gameObject, true);
		m_RewardMsgBox.setSpriteReward(item.RewardSpriteName);
		m_RewardMsgBox.setCount(item.ItemCount);
		Refresh();
	}

	public void RewardOKButtonPressed()
	{
		NGUITools.SetActive(m_RewardMsgBox.gameObject, false);
	}

	public override void ButtonPressed(string strButton)
	{
		if (strButton == "Back" || strButton == "HWBack")
		{
			m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
		}
	}
}
