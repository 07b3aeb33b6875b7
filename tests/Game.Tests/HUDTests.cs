/*
 * Plays the first mission through the game's own input and checks what its HUD, pause menu,
 * results screen and level-up screen show, reading them from the text printout that
 * GameHost.Screen returns. Each test runs its body through Fresh.Run inside a TestGame started at
 * the front end. It reaches play through MissionTests.StartFirstMission, so the shooting,
 * zombie-finding and screen-waiting helpers there are shared with these tests. Label values are
 * pulled from the printout's indented "name: value" lines, so the assertions compare strings
 * formatted as the game prints them, with group separators in scores and rewards.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The mission's HUD, pause menu, results and level-up screens, as the player sees them in the screen printout.
public class HUDTests
{
    /// <summary>
    /// Read from the GameData singleton on every access, so it gives whatever player data the
    /// current fresh game holds.
    /// </summary>
    static GameDataPlayer Player
    {
        get { return GameData.GetInstance().GetPlayerData(); }
    }

    // shoots the nearest zombie's head until the score moves
    static void ScoreAHeadShot()
    {
        // Snapshot of the score taken before shooting; the loop ends as soon as the total differs
        // from it, or after eight shots without asserting anything.
        int score = ScoreData.GetInstance().GetTotalScore();
        for (int i = 0; i < 8 && ScoreData.GetInstance().GetTotalScore() == score; i++)
        {
            // The nearest zombie is found again before each shot, since the last target may have
            // died or moved.
            MissionTests.Shoot(MissionTests.WaitForZombie().Head);
        }
    }

    // the text of a label as the screen printout shows it
    static string Shown(string label)
    {
        // The label is put into the pattern unescaped, and the capture runs to the end of the line
        // because "." stops at a newline; only the first match counts.
        Match m = Regex.Match(GameHost.Screen(), "\n  " + label + ": (.*)");
        // Null when no such line is printed, which lets tests check that a label is absent (Star2)
        // or poll until it appears (Star1).
        return m.Success ? m.Groups[1].Value : null;
    }

    [Fact]
    public void TheHUDsLabelsFollowTheScoreHitPointsAndAmmo()
    {
        Fresh.Run(HUDFollowsPlay);
    }

    static void HUDFollowsPlay()
    {
        using (TestGame.AtFrontEnd())
        {
            MissionTests.StartFirstMission();
            // A fresh mission shows score 0, two heart symbols for two hit points and eight loaded
            // rounds, and the pause-only info bar is not printed during play.
            Assert.Equal("0", Shown("Label_ScoreValue"));
            Assert.Equal(":HEART::HEART:", Shown("Label_Health_Symbol"));
            Assert.Equal("8", Shown("Label_Ammo_Loaded"));
            Assert.DoesNotContain("info bar:", GameHost.Screen());

            ScoreAHeadShot();
            // The score label uses "#,0" grouping under the current culture, e.g. 1500 prints as
            // "1,500" where the group separator is a comma.
            Assert.Equal(string.Format("{0:#,0}", ScoreData.GetInstance().GetTotalScore()), Shown("Label_ScoreValue"));
            // A tap at a fixed screen point; the test then expects it to have left a bullet-hole
            // object and spent at least one of the eight rounds.
            GameHost.Touch(new Vector2(100.0f, 620.0f), new Vector2(100.0f, 620.0f), 0);
            Assert.NotEmpty(Object.FindObjectsOfType<HUDCrosshair_BulletHole>());
            int ammo = Gameplay.GetInstance().GetPlayer().GetWeapon().GetLoadedAmmo();
            Assert.True(ammo < 8);
            Assert.Equal(ammo.ToString(), Shown("Label_Ammo_Loaded"));
            GameHost.Wait(1.0f);
            // One second later every bullet-hole object must be gone.
            Assert.Empty(Object.FindObjectsOfType<HUDCrosshair_BulletHole>());

            // Polls for up to 300 × 0.1 s = 30 s of game time until a zombie hurts the player and
            // the hit points leave 2; the extra 0.1 s gives the HUD time to redraw before it is
            // read.
            for (int i = 0; i < 300 && ScoreData.GetInstance().GetHitpoints() == 2; i++)
            {
                GameHost.Wait(0.1f);
            }
            GameHost.Wait(0.1f);
            Assert.Equal(":HEART::EMPHEART:", Shown("Label_Health_Symbol"));
        }
    }

    [Fact]
    public void PauseStopsTheGamesTimeResumeRestartsItRestartAndExitLeaveTheMission()
    {
        Fresh.Run(PauseResumeRestartExit);
    }

    /// <summary>
    /// Read straight from the UILabel component rather than from the printout.
    /// </summary>
    static string TimeLabel()
    {
        return GameHost.FindActive("Label_TimeDigits").GetComponent<UILabel>().text;
    }

    static void Pause()
    {
        GameHost.Key(KeyCode.Escape);
        // Returns only once the pause menu takes input, so the clicks that follow are not dropped.
        MissionTests.WaitForScreen("PauseMenu");
    }

    static void PauseResumeRestartExit()
    {
        using (TestGame.AtFrontEnd())
        {
            MissionTests.StartFirstMission();
            Pause();
            Assert.Contains("info bar:", GameHost.Screen());
            // While paused, three seconds of waiting must leave both the stage timer and the
            // position of the first zombie found unchanged.
            float timer = ScoreData.GetInstance().GetStageTimer();
            string time = TimeLabel();
            Transform zombie = Object.FindObjectOfType<PTShootableWaypointedCharacter>().transform;
            Vector3 position = zombie.position;
            GameHost.Wait(3.0f);
            Assert.Equal(timer, ScoreData.GetInstance().GetStageTimer());
            Assert.Equal(position, zombie.position);

            // The music toggle in the pause menu must mute the tune, drop the music source's
            // volume to 0 and relabel itself.
            Assert.True(GameHost.Click("MusicToggle"));
            Assert.True(SoundManager.TuneMuted());
            Assert.Equal(0.0f, ExtrasTests.Music.volume);
            Assert.Contains("MusicToggleLabel: " + Text.Get("STR_OPTIONS_MUSIC_OFF"), GameHost.Screen());

            Assert.True(GameHost.Click("ResumeButton"));
            GameHost.Wait(2.0f);
            // After resuming no screen is current, and both the time label and the zombie have
            // moved.
            Assert.Null(MissionTests.Current());
            Assert.NotEqual(time, TimeLabel());
            Assert.NotEqual(position, zombie.position);
            Assert.DoesNotContain("info bar:", GameHost.Screen());

            Pause();
            // Restart asks for confirmation; after Yes the level reloads into the perk choice with
            // the score back at 0.
            Assert.True(GameHost.Click("RestartButton"));
            GameHost.Wait(0.5f);
            Assert.True(GameHost.Click("YesButton"));
            GameHost.Wait(4.0f);
            Assert.Equal("Dialog_PerkSelect", MissionTests.Current());
            Assert.Equal(0, ScoreData.GetInstance().GetTotalScore());
            Assert.True(GameHost.Click("LetsGoButton"));
            GameHost.Wait(3.0f);

            Pause();
            // Exit also asks for confirmation, then loads the FrontEnd scene with the challenge
            // map current.
            Assert.True(GameHost.Click("ExitButton"));
            GameHost.Wait(0.5f);
            Assert.True(GameHost.Click("YesButton"));
            GameHost.Wait(6.0f);
            Assert.Equal("FrontEnd", Application.loadedLevelName);
            Assert.Equal("ChallengeMap", MissionTests.Current());
        }
    }

    [Fact]
    public void TheResultsGiveTheStarsAndRewardsOfTheScoreAndCrossingALevelOpensTheLevelUp()
    {
        Fresh.Run(ResultsAndLevelUp);
    }

    static void ResultsAndLevelUp()
    {
        using (TestGame.AtFrontEnd())
        {
            // a few XP short of the second level, which the mission's kills and star give
            Player.AwardXP(0, GameDataLevelling.GetPlayerLevel(1).m_iBaseXP - 5, 0, 0);
            // Levels count from 0 here, so GetPlayerLevel(1) holds the base XP of the second level
            // and the award above lands 5 XP below it.
            Assert.Equal(0, Player.GetCurrentLevel());
            int cash = Player.GetCurrentCurrency(ECurrencyType.Cash);
            MissionTests.StartFirstMission();
            MissionTests.ClearStage(0);
            MissionTests.ClearStage(1);
            MissionTests.WaitForScreen("ChallengeResults");

            ChallengeResultsData results = ScoreData.GetInstance().GetOverallResults();
            GameDataChallengeScoring scoring = GameData.GetInstance().GetCurrentChallenge().GetScoringData();
            // The score stays below the two-star threshold, so exactly one star is given, and by
            // the time the results screen is up the level has already become 1.
            Assert.True(results.m_iTotalScore < scoring.m_iTwoStarScore);
            Assert.Equal(1, results.m_iNumStars);
            Assert.Equal(1, Player.GetCurrentLevel());
            // The stars come in over time, so this polls for up to 20 × 0.5 s until the Star1 line
            // is printed.
            for (int i = 0; i < 20 && Shown("Star1") == null; i++)
            {
                GameHost.Wait(0.5f);
            }
            Assert.Equal(":STAR:", Shown("Star1"));
            Assert.Equal(string.Format("{0:#,0}", results.m_iTotalScore), Shown("m_LineTotalScore"));
            // One star's reward line is a third of the challenge's star reward in integer
            // division, e.g. a star reward of 300 prints as ":COIN: 100".
            Assert.Equal(string.Format(":COIN: {0:#,0}", GameData.GetInstance().GetCurrentChallenge().GetStarReward() / 3), Shown("m_LineStarsReward"));
            Assert.Equal(string.Format(":COIN: {0:#,0}", results.m_iTotalReward), Shown("m_LineTotalReward"));
            Assert.Null(Shown("Star2"));
            // Cash is already credited while the results show, and no ContinueButton exists yet
            // because the level-up screen comes first.
            Assert.Equal(cash + results.m_iTotalReward, Player.GetCurrentCurrency(ECurrencyType.Cash));
            Assert.Null(GameObject.Find("ContinueButton"));

            MissionTests.WaitForScreen("LevelUp");
            GameHost.Wait(2.5f);
            // The screen shows the zero-based level plus one, so level 1 prints rank number "2"
            // with the rank string of that same number.
            Assert.Equal(Player.GetRankString(Player.GetCurrentLevel() + 1), Shown("m_RankLabel"));
            Assert.Equal((Player.GetCurrentLevel() + 1).ToString(), Shown("m_RankNumber"));
            int gold = Player.GetCurrentCurrency(ECurrencyType.Gold);
            Assert.True(GameHost.Click("ContinueButton"));
            // Continue on the level-up screen credits the bonus gold and leads back to the
            // results, with the star still shown.
            Assert.Equal(gold + Player.GetBonusLevelUpGold(), Player.GetCurrentCurrency(ECurrencyType.Gold));
            MissionTests.WaitForScreen("ChallengeResults");
            Assert.Equal(":STAR:", Shown("Star1"));

            Assert.True(GameHost.Click("ContinueButton"));
            // Continue on the results leads back to the challenge map after the scene load.
            GameHost.Wait(6.0f);
            Assert.Equal("ChallengeMap", MissionTests.Current());
        }
    }
}
