/*
 * Adds the online screens' objects and wires their buttons to methods on each screen's own object.
 * OnlineLayout looks up each screen by name under root and skips any screen that root lacks, while
 * the two test objects always go under frontEnd. The daily and co-op screens share
 * LeaderboardDisplay, which adds one view button for each entry of the view list.
 */
using UnityEngine;

// The online and platform parts of the scenes: the announcement and its download, the
// sign-in calendar, the online challenge screens and their buttons, and the platform services' object.
public static partial class SceneTable
{
	/// <summary>
	/// The sign-in calendar's cells, which the loop below names Day1 to Day7.
	/// </summary>
	const int c_iSignEverydayCells = 7;
	/// <summary>
	/// Each view gives a button named with "Button" added and a method named "SetView_" plus the
	/// view, so "Friends" gives FriendsButton calling SetView_Friends; this order is the order of
	/// the display's sprite array.
	/// </summary>
	static readonly string[] s_LeaderboardViews = { "MyScore", "Friends", "TopScores" };

	// the platform services and the network clock, which the boot scene starts and which stay for the whole run
	static void BuildPlatformServices()
	{
		Make("[Platform]", "PTAnalytics", "UmengInit", "adviewInit", "PTRating", "PTMemoryManager", "PTCheatDetection", "PTLeaderboards", "NetTimeUtil");
	}

	static void OnlineLayout(GameObject frontEnd, GameObject root)
	{
		Child(frontEnd, "DownloadAssetTest", "DownloadAssetTest");
		Child(frontEnd, "AWSTest", "AWSTest");

		// Transform.Find returns null when root has no child of that name, and the screen's block
		// is then skipped, so a scene without a screen is left unchanged.
		Transform map = root.transform.Find("ChallengeMap");
		if (map != null)
		{
			UIScreen_ChallengeMap mapScreen = map.GetComponent<UIScreen_ChallengeMap>();
			OnClick(mapScreen.m_SignboardButton, map.gameObject, "SignboardButtonPressed");
			// The daily challenge button's component is found by its type's name and wired first,
			// then its click goes to the map screen's OnlineChallengesPressed.
			Wire(Add(mapScreen.m_DailyChallengeButton, Type("OnlineChallengesButton")), 0);
			OnClick(mapScreen.m_DailyChallengeButton, map.gameObject, "OnlineChallengesPressed");
			MethodButton(map.gameObject, "Announcement", frontEnd, "showAnnouncement");
			Child(mapScreen.m_FacebookButton, "FacebookLabel", "UILabel", "FacebookLoginButton");
		}

		Transform announcement = root.transform.Find("Announcement");
		if (announcement != null)
		{
			Child(announcement.gameObject, "AnnouncementImage", "ParseAnnouncementAsset");
			MethodButton(announcement.gameObject, "CloseButton", announcement.gameObject, "CloseAnnouncementPanel");
		}

		Transform sign = root.transform.Find("SignEveryday");
		if (sign != null)
		{
			// Counts from 1 to 7 inclusive, so the names run Day1 to Day7 with no Day0.
			for (int i = 1; i <= c_iSignEverydayCells; i++)
			{
				SpriteDayCtrl cell = Child(sign.gameObject, "Day" + i, "SpriteDayCtrl").GetComponent<SpriteDayCtrl>();
				// Each cell's reward sprite gets an atlas of its own, a child of that cell; the
				// reward box below gets its own the same way.
				cell.Sprite_Reward.atlas = Child(cell.gameObject, "Atlas", "UIAtlas").GetComponent<UIAtlas>();
			}
			UIScreen_SignEveryday signScreen = sign.GetComponent<UIScreen_SignEveryday>();
			signScreen.m_RewardMsgBox.Sprite_Reward.atlas = Child(signScreen.m_RewardMsgBox.gameObject, "Atlas", "UIAtlas").GetComponent<UIAtlas>();
			OnClick(signScreen.m_SignButton.gameObject, sign.gameObject, "SignButtonPressed");
			MethodButton(signScreen.m_RewardMsgBox.gameObject, "OKButton", sign.gameObject, "RewardOKButtonPressed");
			Button(sign.gameObject, "Back", "SignEveryday", "Back");
		}

		Transform online = root.transform.Find("OnlineChallenges");
		if (online != null)
		{
			// Each panel's object carries the component of the same name, and both its text and
			// picture play buttons, found by name, call OnPlayPressed on it.
			foreach (string panel in new[] { "OnlineChallengePanel_DailyChallenge", "OnlineChallengePanel_CoopChallenge" })
			{
				GameObject go = Child(online.gameObject, panel, panel);
				OnClick(go.transform.Find("m_PlayButton").gameObject, go, "OnPlayPressed");
				OnClick(go.transform.Find("m_PlayImageButton").gameObject, go, "OnPlayPressed");
			}
			Child(online.gameObject, "GlobalKillCount", "PTBackEndKillCountDisplay");
		}

		Transform daily = root.transform.Find("DailyChallenge");
		if (daily != null)
		{
			UIScreen_DailyChallenge dailyScreen = daily.GetComponent<UIScreen_DailyChallenge>();
			OnClick(dailyScreen.m_PlayButtonGlowing, daily.gameObject, "PlayButtonPressed");
			OnClick(dailyScreen.m_RewardsButton, daily.gameObject, "RewardsButtonPressed");
			Button(daily.gameObject, "Back", "DailyChallenge", "Back");
			LeaderboardDisplay(dailyScreen.m_LeaderboardPanel, dailyScreen.m_LeaderboardView);
		}

		Transform coop = root.transform.Find("CoopChallenge");
		if (coop != null)
		{
			UIScreen_CoopChallenge coopScreen = coop.GetComponent<UIScreen_CoopChallenge>();
			OnClick(coopScreen.m_PlayPriorityMissionButton, coop.gameObject, "PlayButtonPressed");
			OnClick(coopScreen.m_MorePriorityMissionsButton, coop.gameObject, "FindPriorityMissionsButtonPressed");
			OnClick(coopScreen.m_RewardsButton, coop.gameObject, "RewardsButtonPressed");
			// Unlike the daily screen, whose display goes under its leaderboard panel, the co-op
			// display hangs from the screen itself.
			LeaderboardDisplay(coop.gameObject, coopScreen.m_LeaderboardView);
		}

		Transform scan = root.transform.Find("ScanForPriorityMissions");
		if (scan != null)
		{
			UIScreen_ScanForPriorityMissions scanScreen = scan.GetComponent<UIScreen_ScanForPriorityMissions>();
			OnClick(scanScreen.m_ScanButton, scan.gameObject, "ScanButtonPressed");
			OnClick(scanScreen.m_OKButton, scan.gameObject, "OKButtonPressed");
		}

		Transform rewards = root.transform.Find("RewardsInfo");
		if (rewards != null)
		{
			MethodButton(rewards.gameObject, "OKButton", rewards.gameObject, "OKButtonPressed");
		}
	}

	static void LeaderboardDisplay(GameObject parent, PTLeaderboardView view)
	{
		GameObject go = Child(parent, "LeaderboardDisplay", "PTLeaderboardDisplay");
		PTLeaderboardDisplay display = go.GetComponent<PTLeaderboardDisplay>();
		display.m_LBView = view;
		// Sized from the view list, so sprite i belongs to the button for view i.
		display.m_aViewButtonSprites = new UISprite[s_LeaderboardViews.Length];
		for (int i = 0; i < s_LeaderboardViews.Length; i++)
		{
			// The sprite goes on the button object that MethodButton returns, under the display.
			display.m_aViewButtonSprites[i] = MethodButton(go, s_LeaderboardViews[i] + "Button", go, "SetView_" + s_LeaderboardViews[i]).AddComponent<UISprite>();
		}
	}
}
