/*
 * Checks achievements, the player profile, the credits and the mute settings through the front-end
 * UI. Restarts runs several game starts in order on one temp data folder, so that saved state can
 * be checked after a restart. Each step opens a game with TestGame.AtFrontEnd, clicks through
 * GameHost and reads the current screen's name or GameHost.Screen() text. Waits give screen
 * transitions, banners and the credits animation time to finish.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ExtrasTests
{
    static UIScreenManager Manager
    {
        get { return UIScreenManager.GetInstance(); }
    }

    static GameDataPlayer Player
    {
        get { return GameData.GetInstance().GetPlayerData(); }
    }

    static string Current
    {
        // An empty string when no screen is active, so comparisons never dereference null.
        get { return Manager.GetCurrentScreen() != null ? Manager.GetCurrentScreen().GetName() : ""; }
    }

    static PTAchievements Achievements
    {
        get { return PTAchievements.GetInstance(); }
    }

    // runs the steps as starts of the game one after the other on one data folder
    static void Restarts(params Action[] runs)
    {
        // Every step in runs sees the same GAME_DATA_PATH folder. The folder is deleted in finally
        // even if a step fails.
        string path = Path.Combine(Path.GetTempPath(), "gunfinger-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", path);
        try
        {
            foreach (Action run in runs)
            {
                Fresh.Run(run);
            }
        }
        finally
        {
            Directory.Delete(path, true);
        }
    }

    // waits until the achievement banner shows the title, as long as a few banners take
    static bool BannerShows(string title)
    {
        // Polls up to 60 times, 0.25 s apart (about 15 s in all), for the banner line built from
        // the localised prefix and the title. It returns false if the line never appears.
        for (int i = 0; i < 60; i++)
        {
            if (GameHost.Screen().Contains("banner: " + Text.Get("STR_ACHIEVEDIALOG_PREFIX") + " " + title))
            {
                return true;
            }
            GameHost.Wait(0.25f);
        }
        return false;
    }

    [Fact]
    public void AnAchievementUnlocksOnceIsSavedAndShowsItsBanner()
    {
        Restarts(ReachLevelFive, RestartKeepsTheAchievement);
    }

    static void ReachLevelFive()
    {
        using (TestGame.AtFrontEnd(true))
        {
            Achievement barnstormer = Achievements.GetAchievement("Achievement_Barnstormer");
            Assert.False(barnstormer.IsUnlocked());
            // The award is asserted to bring the player to Level5, and Barnstormer unlocks once
            // the map is reached.
            Player.AwardXP(5000, 1400, 0, 3);
            Assert.Equal((int)EPlayerLevel.Level5, Player.GetCurrentLevel());

            MapTests.ToMap();
            Assert.True(barnstormer.IsUnlocked());
            Assert.True(BannerShows(barnstormer.GetName().ToUpper()));
            Assert.Contains(barnstormer.GetUnlockText(), GameHost.Screen());
            GameHost.Wait(5.0f);
            // After the banner has shown for 5 s, it is marked as displayed and does not show a
            // second time.
            Assert.True(barnstormer.HasUnlockBeenDisplayed());
            Assert.False(BannerShows(barnstormer.GetName().ToUpper()));
        }
    }

    static void RestartKeepsTheAchievement()
    {
        using (TestGame.AtFrontEnd(true))
        {
            Achievement barnstormer = Achievements.GetAchievement("Achievement_Barnstormer");
            Assert.True(barnstormer.IsUnlocked());
            Assert.True(barnstormer.HasUnlockBeenDisplayed());
            // After a restart the achievement is still unlocked and marked as displayed, so the
            // banner does not come back.
            Assert.False(BannerShows(barnstormer.GetName().ToUpper()));

            Assert.True(GameHost.Click("Options"));
            GameHost.Wait(1.0f);
            Assert.True(GameHost.Click("Achievements"));
            GameHost.Wait(1.0f);
            Assert.Equal("Achievements", Current);
            GlobalWPAchievementPanel row = Array.Find(Manager.GetCurrentScreen().GetComponentsInChildren<GlobalWPAchievementPanel>(), p => p.GetAchievement() == barnstormer);
            Assert.Equal(barnstormer.GetName().ToUpper(), row.m_AchievementName.text);
            // An unlocked achievement's question-mark sprite has no fill.
            Assert.Equal(0.0f, row.m_QuestionMarkSprite.GetComponent<UISprite>().fillAmount);
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(1.0f);
            Assert.Equal("ChallengeMap", Current);
        }
    }

    [Fact]
    public void ACounterAchievementShowsItsProgressAndUnlocksAtItsTarget()
    {
        Fresh.Run(CountKills);
    }

    static void CountKills()
    {
        using (TestGame.AtFrontEnd())
        {
            Achievement_Counter slayer = (Achievement_Counter)Achievements.GetAchievement("Achievement_ZSlayer");
            slayer.Increment(25);
            Manager.ActivateScreen("Achievements");
            GameHost.Wait(1.0f);
            GlobalWPAchievementPanel row = Array.Find(Manager.GetCurrentScreen().GetComponentsInChildren<GlobalWPAchievementPanel>(), p => p.GetAchievement() == slayer);
            Assert.False(slayer.IsUnlocked());
            // The fill is the part of the target still missing. 25 kills give 0.75, consistent
            // with unlocking at 25 + 75 = 100.
            Assert.Equal(0.75f, row.m_QuestionMarkSprite.GetComponent<UISprite>().fillAmount, 3);

            slayer.Increment(75);
            Assert.True(slayer.IsUnlocked());
        }
    }

    [Fact]
    public void TheProfileShowsTheSavedStatsKeepsTheAvatarAndOffersNoRenameOffline()
    {
        Restarts(PlayAndQuit, OpenTheProfile, AvatarIsKept);
    }

    static void PlayAndQuit()
    {
        using (TestGame.AtFrontEnd(true))
        {
            // Stats and avatar 3 are recorded in the first start and then read back by the two
            // starts after it.
            Player.RecordZombiesKilled(1234);
            Player.AwardXP(5678, 400, 0, 2);
            Player.SetSelectedAvatar(3);
        }
    }

    static void OpenTheProfile()
    {
        using (TestGame.AtFrontEnd(true))
        {
            MapTests.ToMap();
            Assert.True(GameHost.Click("ProfileButton"));
            GameHost.Wait(1.0f);
            Assert.Equal("PlayerProfile", Current);
            string screen = GameHost.Screen();
            // Each stat's value follows its localised title on the next screen line, with the
            // number formatted with a thousands separator.
            Assert.Contains(Text.Get("STR_PLAYERSTAT_ZOMBIESKILLED") + "\n  m_ValueLabel: 1,234", screen);
            Assert.Contains(Text.Get("STR_PLAYERSTAT_TOTALPOINTS_EVER") + "\n  m_ValueLabel: 5,678", screen);
            // The rank label shows the 0-based level plus one.
            Assert.Contains("m_RankLabel: " + (Player.GetCurrentLevel() + 1), screen);
            Assert.Contains("m_RankNameLabel: " + Player.GetCurrentRank(), screen);

            UIScreen_PlayerProfile profile = (UIScreen_PlayerProfile)Manager.GetCurrentScreen();
            // Offline, the rename group is hidden and the offline error is shown instead.
            Assert.False(profile.m_NameChangeGroup.activeInHierarchy);
            Assert.True(profile.m_NameChangeOfflineError.activeInHierarchy);

            Assert.Equal(Player.GetAvatarImage(3), profile.m_AvatarTexture.mainTexture);
            // NextAvatar steps from 3 to 4. The next start checks that 4 was saved.
            Assert.True(GameHost.Click("NextAvatar"));
            Assert.Equal(Player.GetAvatarImage(4), profile.m_AvatarTexture.mainTexture);
            Assert.True(GameHost.Click("OkButton"));
            GameHost.Wait(1.0f);
            Assert.Equal("ChallengeMap", Current);
        }
    }

    static void AvatarIsKept()
    {
        using (TestGame.AtFrontEnd(true))
        {
            Assert.Equal(4, Player.GetSelectedAvatar());
        }
    }

    [Fact]
    public void TheCreditsRollAndReturnToTheOptions()
    {
        Fresh.Run(Credits);
    }

    static void Credits()
    {
        using (TestGame.AtFrontEnd())
        {
            Assert.True(GameHost.Click("Options"));
            GameHost.Wait(1.0f);
            Assert.True(GameHost.Click("Credits"));
            GameHost.Wait(1.0f);
            Assert.Equal("Credits", Current);
            GameObject camera = GameObject.Find("[Credits]/Camera");
            Assert.True(camera.GetComponent<Animation>().isPlaying);
            Assert.NotNull(GameObject.Find("[Credits]/Credits_Panel"));
            MainMenuCamera mainMenuCamera = GameObject.Find("[3DScene]/MainMenuCamera").GetComponent<MainMenuCamera>();
            Assert.Equal(MainMenuCamera.EMainMenuCameraState.TweenToCreditsCamera, mainMenuCamera.GetState());

            // The credits still play after 20 s and have returned to Options by 30 s, with the
            // credits camera and panel destroyed.
            GameHost.Wait(20.0f);
            Assert.Equal("Credits", Current);
            GameHost.Wait(10.0f);
            Assert.Equal("Options", Current);
            Assert.Null(GameObject.Find("[Credits]/Camera"));
            Assert.Null(GameObject.Find("[Credits]/Credits_Panel"));

            Assert.True(GameHost.Click("Credits"));
            GameHost.Wait(3.0f);
            // Escape 3 s into a second run does not close the credits at once. They are still up 1
            // s later, and Options is back 4 s after that, with the menu camera following the
            // start camera again.
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(1.0f);
            Assert.Equal("Credits", Current);
            GameHost.Wait(4.0f);
            Assert.Equal("Options", Current);
            Assert.Null(GameObject.Find("[Credits]/Camera"));
            Assert.Equal(MainMenuCamera.EMainMenuCameraState.FollowStartCamera, mainMenuCamera.GetState());
        }
    }

    [Fact]
    public void MuteSurvivesARestart()
    {
        Restarts(Mute, StillMuted, Unmute);
    }

    internal static AudioSource Music
    {
        // The first AudioSource on the "Musics" object is taken to be the music track.
        get { return GameObject.Find("Musics").GetComponents<AudioSource>()[0]; }
    }

    /// <summary>
    /// Expects to start where the Options button can be clicked, and flips music and sound in one
    /// pass.
    /// </summary>
    static void ToggleBoth()
    {
        Assert.True(GameHost.Click("Options"));
        GameHost.Wait(1.0f);
        Assert.True(GameHost.Click("MusicToggle"));
        Assert.True(GameHost.Click("SoundToggle"));
    }

    static void Mute()
    {
        using (TestGame.AtFrontEnd(true))
        {
            Assert.True(Music.isPlaying);
            Assert.Equal("FrontEnd", Music.clip.name);
            Assert.True(Music.volume > 0.0f);
            ToggleBoth();
            Assert.True(SoundManager.TuneMuted());
            Assert.True(SoundManager.SoundEffectsMuted());
            // Muting sets the music's volume and the listener's volume to zero, and the options
            // label shows the music-off text.
            Assert.Equal(0.0f, Music.volume);
            Assert.Equal(0.0f, AudioListener.volume);
            Assert.Contains("MusicToggleLabel: " + Text.Get("STR_OPTIONS_MUSIC_OFF"), GameHost.Screen());
        }
    }

    static void StillMuted()
    {
        using (TestGame.AtFrontEnd(true))
        {
            Assert.True(SoundManager.TuneMuted());
            Assert.True(SoundManager.SoundEffectsMuted());
            // After a restart the music still plays, but at zero volume, and both toggles show
            // their off labels.
            Assert.True(Music.isPlaying);
            Assert.Equal(0.0f, Music.volume);
            Assert.Equal(0.0f, AudioListener.volume);
            Assert.True(GameHost.Click("Options"));
            GameHost.Wait(1.0f);
            Assert.Contains("MusicToggleLabel: " + Text.Get("STR_OPTIONS_MUSIC_OFF"), GameHost.Screen());
            Assert.Contains("SoundToggleLabel: " + Text.Get("STR_OPTIONS_SOUND_OFF"), GameHost.Screen());
        }
    }

    static void Unmute()
    {
        using (TestGame.AtFrontEnd(true))
        {
            ToggleBoth();
            Assert.False(SoundManager.TuneMuted());
            Assert.True(Music.volume > 0.0f);
            // Unmuting restores the listener to full volume and the music to a volume above zero.
            Assert.Equal(1.0f, AudioListener.volume);
        }
    }
}
