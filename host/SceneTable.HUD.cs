using UnityEngine;

// The HUD's crosshairs as their prefabs hold them (each template carries the crosshair class of its name), and the
// in-game screens as the InGameUI scene lays them out: the pause menu with its buttons, music and sound toggles and
// goal line; the results screens with their score lines in the panels of their game mode, the tween sequences that
// bring the lines in, the star gauges (a full star shows the font's star) and the buttons in their bars; the level-up
// screen with its rewards in their grid and its continue button.
public static partial class SceneTable
{
	static readonly string[] s_ResultsScreens = { "ChallengeResults", "StageResults" };

	static void HUDCrosshairs(GameObject hud)
	{
		foreach (HUDCrosshair crosshair in hud.GetComponentsInChildren<HUDCrosshair>(true))
		{
			GameObject template = crosshair.gameObject;
			Object.DestroyImmediate(crosshair);
			Wire(Add(template, Type(template.name)), 0);
		}
	}

	static void InGameScreensLayout(GameObject root)
	{
		PauseMenuLayout(root.transform.Find("PauseMenu").GetComponent<UIScreen_PauseMenu>());
		foreach (string name in s_ResultsScreens)
		{
			ResultsLayout(root.transform.Find(name).GetComponent<UIScreen_ChallengeResults>());
		}
		LevelUpLayout(root.transform.Find("LevelUp").GetComponent<UIScreen_LevelUp>());
	}

	static void PauseMenuLayout(UIScreen_PauseMenu pause)
	{
		GameObject screen = pause.gameObject;
		MethodButton(screen, "ResumeButton", screen, "ResumeButtonPressed");
		pause.m_RestartButtonLabel.transform.SetParent(MethodButton(screen, "RestartButton", screen, "RestartButtonPressed").transform, false);
		MethodButton(screen, "ExitButton", screen, "ExitButtonPressed");
		OptionsToggle(pause.m_MusicToggle, "MusicToggle", "MuteMusic", "STR_OPTIONS_MUSIC");
		OptionsToggle(pause.m_SoundToggle, "SoundToggle", "MuteSound", "STR_OPTIONS_SOUND");
		ChallengeGoalDisplay goal = (ChallengeGoalDisplay)Add(Child(pause.m_Goals.gameObject, "GoalLine"), typeof(ChallengeGoalDisplay));
		Wire(goal, 0);
		pause.m_Goals.m_aGoalLines = new[] { goal };
	}

	static void ResultsLayout(UIScreen_ChallengeResults results)
	{
		GameObject screen = results.gameObject;
		ResultsScreenScoreLine[] lines =
		{
			results.m_LineMissionScore, results.m_LineAccuracy, results.m_LineTime, results.m_LineTotalScore,
			results.m_LineCoinsCollected, results.m_LineMissionReward, results.m_LineStarsReward, results.m_LineTotalReward,
		};
		ResultsScreenScoreLine[] dailyLines =
		{
			results.m_LineCoinsCollectedDaily, results.m_LineChallengeRewardDaily, results.m_LineStreakBonusDaily,
			results.m_LineTotalRewardDaily, results.m_LineTotalRewardDailyReplayed,
		};
		results.m_MainGameTweenSequencer.m_TweenObjects = ScoreLines(lines, results.m_MainGameModePanels);
		results.m_DailyChallengeTweenSequencer.m_TweenObjects = ScoreLines(dailyLines, results.m_DailyChallengePanels);

		results.m_aStars = new ResultsScreenStar[3];
		for (int i = 0; i < results.m_aStars.Length; i++)
		{
			results.m_aStars[i] = (ResultsScreenStar)Add(Child(results.m_MainGameModePanels, "StarGauge" + (i + 1)), typeof(ResultsScreenStar));
			Wire(results.m_aStars[i], 0);
			results.m_aStars[i].m_FullStar.name = "Star" + (i + 1);
			results.m_aStars[i].m_FullStar.AddComponent<UILabel>().text = ":STAR:";
		}
		results.m_ExtraScoreInfoLeft.transform.SetParent(results.m_ExtraScoreInfoPanel.transform, false);
		results.m_ExtraScoreInfoRight.transform.SetParent(results.m_ExtraScoreInfoPanel.transform, false);

		results.m_ButtonBarContinueOnly.transform.SetParent(results.m_ButtonBarButtons.transform, false);
		results.m_ButtonBarContinueRetry.transform.SetParent(results.m_ButtonBarButtons.transform, false);
		MethodButton(results.m_ButtonBarContinueOnly, "ContinueButton", screen, "ContinueButtonPressed");
		MethodButton(results.m_ButtonBarContinueRetry, "ContinueButton", screen, "ContinueButtonPressed");
		GameObject retry = MethodButton(results.m_ButtonBarContinueRetry, "RetryButton", screen, "RetryButtonPressed");
		results.m_RetryButtonLabel.transform.SetParent(retry.transform, false);
	}

	// the lines of a game mode's panel; each line's value and detail take its name
	static GameObject[] ScoreLines(ResultsScreenScoreLine[] lines, GameObject panel)
	{
		GameObject[] objects = new GameObject[lines.Length];
		for (int i = 0; i < lines.Length; i++)
		{
			lines[i].transform.SetParent(panel.transform, false);
			lines[i].m_Value.name = lines[i].name;
			lines[i].m_Detail.name = lines[i].name + "Detail";
			objects[i] = lines[i].gameObject;
		}
		return objects;
	}

	static void LevelUpLayout(UIScreen_LevelUp levelUp)
	{
		foreach (LevelUpScreenRewardItem item in new[] { levelUp.m_RewardGold, levelUp.m_RewardHealth, levelUp.m_RewardCombo, levelUp.m_RewardMelee, levelUp.m_RewardWeapons })
		{
			item.transform.SetParent(levelUp.m_RewardGrid.transform, false);
			item.m_Value.name = item.name;
		}
		MethodButton(levelUp.gameObject, "ContinueButton", levelUp.gameObject, "ContinueButtonPressed");
	}
}
