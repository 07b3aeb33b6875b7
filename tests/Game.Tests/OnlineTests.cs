/*
 * Boots the game against a local settings server, or with no server, and checks what the served
 * settings and time drive. These are setting look-ups with platform and region fall-back plus a
 * cache, the sign-in calendar, the announcement download, version prompts and update rewards, the
 * offline state of the daily and co-op challenges, and the logged-out back end.
 * AtFrontEndWithServer writes the settings into a new folder, starts StandInServer on it, boots a
 * TestGame and waits in real time for the downloads before handing the game over. Facts with two
 * bodies run them in order through Fresh.Run, and SettingsFromCache depends on what
 * SettingsFromServer left in the shared data path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    /// <summary>
    /// Read through GameData on every access, so it follows whichever game is currently running.
    /// </summary>
    static GameDataPlayer Player
    {
        get { return GameData.GetInstance().GetPlayerData(); }
    }

    // starts a stand-in server on a folder of its own: the shipped files, with this settings file
    static string Serve(string settings)
    {
        string folder = Path.Combine(Path.GetTempPath(), "gunfinger-server-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "minstate.json"), settings);
        // The text is 12 characters long, which is the file size the announcement test later finds
        // in the log.
        File.WriteAllText(Path.Combine(folder, "Announcement.assetbundle"), "Announcement");
        return StandInServer.Start(folder);
    }

    // boots to the front end with the stand-in server serving these settings (none: no server); the server
    // answers in real time, so the boot runs at a phone's pace until the time and the files have come
    static TestGame AtFrontEndWithServer(string settings, bool keepData = false)
    {
        // A null address leaves the game with no server, so its downloads fail.
        GameHost.ServerAddress = settings == null ? null : Serve(settings);
        TestGame game = new TestGame(keepData);
        // && binds tighter than ||, so the wait ends once the settings download is logged and,
        // when a server runs, the net time flag is also set and the asset bundle download logged;
        // at most 300 rounds of a 20 ms sleep plus 0.02 s of game time, about six seconds.
        for (int i = 0; i < 300 && !(game.Logged("settings download") && (settings == null || NetTimeUtil.flag && game.Logged("Download assetbundle"))); i++)
        {
            Thread.Sleep(20);
            GameHost.Wait(0.02f);
        }
        // One more second lets the front end act on what arrived.
        GameHost.Wait(1.0f);
        return game;
    }

    /// <summary>
    /// A LatestVersion of 1.0.1 raises no update prompt, as UpdateReward checks, while 1.0.2 does
    /// raise one in NewVersion.
    /// </summary>
    const string c_Version = "[ { \"setting\": \"LatestVersion\", \"value\": \"1.0.1\" } ]";

    [Fact]
    public void SettingsLookUpsFallBackByPlatformAndRegionAndComeFromTheCacheWhenTheServerIsAway()
    {
        // The folder is not created here: the first boot writes its cache into it and the second
        // boot reads that cache back, so the two bodies must run in this order.
        string path = Path.Combine(Path.GetTempPath(), "gunfinger-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", path);
        try
        {
            Fresh.Run(SettingsFromServer);
            Fresh.Run(SettingsFromCache);
        }
        finally
        {
            Directory.Delete(path, true);
        }
    }

    /// <summary>
    /// Clears the log, triggers the AWSTest component and checks the logged look-ups against the
    /// settings served in SettingsFromServer.
    /// </summary>
    static void CheckLookUps(TestGame game)
    {
        game.Log.Clear();
        GameHost.FindActive("AWSTest").GetComponent<AWSTest>().Trigger = true;
        GameHost.Wait(0.1f);
        // With no platform or region, the plain entry gives False; gp gives True, gp with russia
        // gives False, ios falls back to the plain False, china gives True, and android's value 1
        // is logged as True.
        Assert.True(game.Logged("GameSparks.Active   :False"));
        Assert.True(game.Logged("GameSparks.Active gp  :True"));
        Assert.True(game.Logged("GameSparks.Active gp russia :False"));
        Assert.True(game.Logged("GameSparks.Active ios  :False"));
        Assert.True(game.Logged("GameSparks.Active  china :True"));
        Assert.True(game.Logged("GameSparks.Active android  :True"));
        Assert.True(game.Logged("numbertest   :42"));
        // numbertest comes from the served settings; stringtest has no entry and logs d.
        Assert.True(game.Logged("stringtest   :d"));
    }

    static void SettingsFromServer()
    {
        string settings = "[ { \"setting\": \"GameSparks.Active\", \"value\": false },"
            + " { \"setting\": \"GameSparks.Active\", \"platform\": \"gp\", \"value\": true },"
            + " { \"setting\": \"GameSparks.Active\", \"platform\": \"gp\", \"region\": \"russia\", \"value\": false },"
            + " { \"setting\": \"GameSparks.Active\", \"region\": \"china\", \"value\": true },"
            + " { \"setting\": \"GameSparks.Active\", \"platform\": \"android\", \"value\": 1 },"
            + " { \"setting\": \"numbertest\", \"value\": 42 } ]";
        // keepData keeps the downloaded settings for the cache run that follows.
        using (TestGame game = AtFrontEndWithServer(settings, true))
        {
            Assert.True(game.Logged("settings downloaded"));
            CheckLookUps(game);
        }
    }

    static void SettingsFromCache()
    {
        // This time there is no server, so the look-ups must come from the cached settings file.
        using (TestGame game = AtFrontEndWithServer(null, true))
        {
            Assert.True(game.Logged("settings download failed"));
            Assert.True(game.Logged("Loading cached settings: ServerSettings.txt"));
            CheckLookUps(game);
        }
    }

    [Fact]
    public void TheSignInCalendarRewardsOnceADayOfTheServersTime()
    {
        Fresh.Run(SignIn);
    }

    /// <summary>
    /// Checks the server time, the calendar's no-network message, the first day's cash reward,
    /// refusal of a second sign-in on the same day, and the second day's reward.
    /// </summary>
    static void SignIn()
    {
        using (TestGame game = AtFrontEndWithServer(c_Version))
        {
            Assert.True(NetTimeUtil.flag);
            DateTime serverTime = DateTime.Parse(PlayerPrefs.GetString("currentDateTime"));
            // The stored server time must be within a minute of UTC plus eight hours.
            Assert.InRange((serverTime - DateTime.UtcNow.AddHours(8)).TotalMinutes, -1.0, 1.0);

            // without a network the calendar only says so
            MapTests.ToMap();
            // Reachability is changed, then given two seconds to take effect before the calendar
            // is opened.
            Application.internetReachability = NetworkReachability.NotReachable;
            GameHost.Wait(2.0f);
            Assert.True(GameHost.Click("m_SignboardButton"));
            GameHost.Wait(1.0f);
            Assert.Contains(Text.Get("STR_NETWORKUNAVAILABLE_GENERIC"), GameHost.Screen());
            Assert.True(GameHost.Click("XButton"));
            GameHost.Wait(1.0f);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            GameHost.Wait(2.0f);

            Assert.True(GameHost.Click("m_SignboardButton"));
            GameHost.Wait(1.0f);
            UIScreen_SignEveryday sign = (UIScreen_SignEveryday)UIScreenManager.GetInstance().GetCurrentScreen();
            Assert.Equal("第1天", GameHost.FindActive("Day1/UILabel_DayIndex").GetComponent<UILabel>().text);
            Assert.Equal("X500", GameHost.FindActive("Day1/UILabel_Count").GetComponent<UILabel>().text);
            int cash = Player.GetCurrentCurrency(ECurrencyType.Cash);

            Assert.True(GameHost.Click("m_SignButton"));
            // Day one pays 500 cash and shows its Sprite_YiLingQu at full alpha.
            Assert.Equal(cash + 500, Player.GetCurrentCurrency(ECurrencyType.Cash));
            Assert.Equal(1.0f, GameHost.FindActive("Day1/Sprite_YiLingQu").GetComponent<UISprite>().alpha);
            Assert.Equal("X500", GameHost.FindActive("m_RewardMsgBox/UILabel_Count").GetComponent<UILabel>().text);

            // the same server day again: no second reward
            Assert.False(GameHost.Click("m_SignButton"));
            sign.SignButtonPressed();
            Assert.Equal(cash + 500, Player.GetCurrentCurrency(ECurrencyType.Cash));

            // the next server day: the second day's reward
            PlayerPrefs.SetString("lastSignedDate", serverTime.AddDays(-1).ToString());
            int mod = Player.GetCurrentCurrency(ECurrencyType.ModPoints);
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(1.0f);
            Assert.True(GameHost.Click("m_SignboardButton"));
            GameHost.Wait(1.0f);
            Assert.True(GameHost.Click("m_SignButton"));
            // The second day pays 2 mod points and no cash, and the count of signed days becomes
            // 2.
            Assert.Equal(mod + 2, Player.GetCurrentCurrency(ECurrencyType.ModPoints));
            Assert.Equal(cash + 500, Player.GetCurrentCurrency(ECurrencyType.Cash));
            Assert.Equal(2, PlayerPrefs.GetInt("signedDays"));
        }
    }

    [Fact]
    public void TheAnnouncementIsDownloadedWhereFileUtilityReadsItAndShown()
    {
        Fresh.Run(Announcement);
    }

    /// <summary>
    /// Checks that the downloaded announcement is readable through FileUtility and shown from the
    /// map, and that closing it leads on to the sign-in calendar.
    /// </summary>
    static void Announcement()
    {
        using (TestGame game = AtFrontEndWithServer(c_Version))
        {
            Assert.True(ParseAnnouncementAsset.DOWNLOAD_SUCCEED);
            Assert.Equal("Announcement", FileUtility.LoadFileAsString("Announcement.assetbundle"));

            MapTests.ToMap();
            Assert.True(GameHost.Click("Announcement"));
            GameHost.Wait(1.0f);
            Assert.Contains("screen: Announcement (Active)", GameHost.Screen());
            // The shown texture takes its name from the downloaded file, whose 12 bytes match the
            // size in the log.
            Assert.Equal("Announcement", GameHost.FindActive("AnnouncementImage/texture").GetComponent<UITexture>().mainTexture.name);
            Assert.True(game.Logged("Get assetbundle succeed! File Size:12"));

            // closing it goes back to the map and on to the sign-in calendar on a new day
            Assert.True(GameHost.Click("CloseButton"));
            GameHost.Wait(1.0f);
            Assert.Equal("SignEveryday", UIScreenManager.GetInstance().GetCurrentScreen().GetName());
        }
    }

    [Fact]
    public void ANewerVersionPromptsAndTheUpdateRewardIsGivenOnce()
    {
        Fresh.Run(NewVersion);
        Fresh.Run(UpdateReward);
    }

    /// <summary>
    /// A LatestVersion above the running one opens a message box, and its Yes button opens the
    /// address from the ApplUrl setting.
    /// </summary>
    static void NewVersion()
    {
        using (TestGame game = AtFrontEndWithServer("[ { \"setting\": \"LatestVersion\", \"value\": \"1.0.2\" }, { \"setting\": \"ApplUrl\", \"value\": \"market://gunfinger\" } ]"))
        {
            Assert.Contains("modal: MessageBox", GameHost.Screen());
            Assert.Contains(Text.Get("STR_NEWVERSIONDIRECTBODY"), GameHost.Screen());
            Assert.True(GameHost.Click("YesButton"));
            GameHost.Wait(1.0f);
            Assert.Contains("market://gunfinger", Application.OpenedURLs);
        }
    }

    /// <summary>
    /// Checks that the update reward is withheld from a player who started on the reward version,
    /// granted once after VersionFirstPlayed is set older, and not granted again.
    /// </summary>
    static void UpdateReward()
    {
        string settings = "[ { \"setting\": \"LatestVersion\", \"value\": \"1.0.1\" }, { \"setting\": \"RewardVersion\", \"value\": \"1.0.1\" },"
            + " { \"setting\": \"RewardVersionGold\", \"value\": 7 } ]";
        using (TestGame game = AtFrontEndWithServer(settings))
        {
            // a player of this version from the start gets no update reward
            Assert.DoesNotContain("modal:", GameHost.Screen());

            // Claiming a first play on 1.0.0, older than RewardVersion 1.0.1, makes the player
            // eligible.
            GameData.SaveString("VersionFirstPlayed", "1.0.0");
            int gold = Player.GetCurrentCurrency(ECurrencyType.Gold);
            int mod = Player.GetCurrentCurrency(ECurrencyType.ModPoints);
            // The reward message appears once the player goes to PlayerProfile and back to
            // MainMenu.
            UIScreenManager.GetInstance().ActivateScreen("PlayerProfile");
            GameHost.Wait(1.0f);
            UIScreenManager.GetInstance().ActivateScreen("MainMenu");
            GameHost.Wait(1.0f);
            Assert.Contains(Text.Get("STR_VERSIONUPGRADEREWARDBODY"), GameHost.Screen());
            Assert.True(GameHost.Click("OKButton"));
            GameHost.Wait(1.0f);
            Assert.Equal(gold + 7, Player.GetCurrentCurrency(ECurrencyType.Gold));
            // The reward is the 7 gold from the RewardVersionGold setting plus 4 mod points, which
            // no served setting names.
            Assert.Equal(mod + 4, Player.GetCurrentCurrency(ECurrencyType.ModPoints));

            UIScreenManager.GetInstance().ActivateScreen("PlayerProfile");
            GameHost.Wait(1.0f);
            UIScreenManager.GetInstance().ActivateScreen("MainMenu");
            GameHost.Wait(1.0f);
            // The same round trip again shows no modal and pays no more gold.
            Assert.DoesNotContain("modal:", GameHost.Screen());
            Assert.Equal(gold + 7, Player.GetCurrentCurrency(ECurrencyType.Gold));
        }
    }

    [Fact]
    public void TheDailyChallengeIsOfflineAndItsWeaponAndCostFollowTheDay()
    {
        Fresh.Run(Daily);
    }

    /// <summary>
    /// Checks that the daily challenge stays unavailable offline, then adds allowed content
    /// directly and checks the seeded weapon picks and the rising gold cost.
    /// </summary>
    static void Daily()
    {
        using (TestGame game = AtFrontEndWithServer(c_Version))
        {
            GameDataDailyChallenge daily = GameData.GetInstance().GetDailyData();
            Assert.False(daily.IsChallengeActive());
            Assert.False(daily.IsChallengeAvailable());
            UIScreenManager.GetInstance().ActivateScreen("OnlineChallenges");
            GameHost.Wait(1.0f);
            GameObject panel = GameHost.FindActive("OnlineChallengePanel_DailyChallenge");
            Assert.Equal(Text.Get("STR_ONLINECHALLENGE_NOTAVAILABLE"), panel.transform.Find("m_Status").GetComponent<UILabel>().text);
            Assert.False(GameHost.Click("OnlineChallengePanel_DailyChallenge/m_PlayButton"));
            // The play button takes no click, so OnPlayPressed is sent straight to the panel, and
            // the screen must stay on OnlineChallenges.
            panel.SendMessage("OnPlayPressed");
            GameHost.Wait(1.0f);
            Assert.Equal("OnlineChallenges", UIScreenManager.GetInstance().GetCurrentScreen().GetName());

            // the content the back end allows: the day's seed picks the same weapon every time, of an allowed class
            GameDataStore store = GameData.GetInstance().GetStoreData();
            daily.AddAllowedChallenge(GameData.GetInstance().FindChallengeByID("BarnDaily"));
            daily.AddAllowedWeapon(EWeaponClass.Pistol, store.GetWeapon("PistolTier1Premium_1"));
            daily.AddAllowedWeapon(EWeaponClass.Shotgun, store.GetWeapon("ShotgunTier2Premium_1"));
            daily.AddAllowedWeapon(EWeaponClass.MachineGun, store.GetWeapon("MachineGunTier3Premium_1"));
            HashSet<string> weapons = new HashSet<string>();
            // Each seed from 1 to 10 is set twice, and both reads must give the same weapon and
            // the BarnDaily challenge.
            for (int day = 1; day <= 10; day++)
            {
                daily.SetSeed(day);
                string weapon = daily.GetCurrentWeapon().GetID();
                daily.SetSeed(day);
                Assert.Equal(weapon, daily.GetCurrentWeapon().GetID());
                Assert.Equal("BarnDaily", daily.GetCurrentChallenge().GetID());
                weapons.Add(weapon);
            }
            // Every pick is one of the three added weapons, and the ten seeds together must pick
            // more than one of them.
            Assert.Subset(new HashSet<string> { "PistolTier1Premium_1", "ShotgunTier2Premium_1", "MachineGunTier3Premium_1" }, weapons);
            Assert.True(weapons.Count > 1);

            // each attempt on the same day costs more gold
            Assert.Equal(0, daily.GetGoldCost());
            daily.OnChallengeStarted();
            Assert.Equal(1, daily.GetGoldCost());
            daily.OnChallengeStarted();
            Assert.Equal(2, daily.GetGoldCost());
        }
    }

    [Fact]
    public void TheCoopChallengeIsOfflineAndEachRescanCostsMoreGold()
    {
        Fresh.Run(Coop);
    }

    /// <summary>
    /// Checks that the co-op challenge stays unavailable, that rescans cost 1, 2 and then 4 gold,
    /// and that the co-op screen sends the player back to the map.
    /// </summary>
    static void Coop()
    {
        using (TestGame game = AtFrontEndWithServer(c_Version))
        {
            Assert.False(game.Logged("Unable to load CoopData.xml"));
            GameDataCoopChallenge coop = GameData.GetInstance().GetCoopData();
            Assert.False(coop.IsChallengeActive());
            UIScreenManager.GetInstance().ActivateScreen("OnlineChallenges");
            GameHost.Wait(1.0f);
            Assert.Equal(Text.Get("STR_ONLINECHALLENGE_NOTAVAILABLE"), GameHost.FindActive("OnlineChallengePanel_CoopChallenge/m_Status").GetComponent<UILabel>().text);
            Assert.False(GameHost.Click("OnlineChallengePanel_CoopChallenge/m_PlayButton"));

            // Adds the difference from 10, leaving exactly 10 gold whatever the save held.
            Player.AddCurrency(ECurrencyType.Gold, 10 - Player.GetCurrentCurrency(ECurrencyType.Gold));
            foreach (int cost in new[] { 1, 2, 4 })
            {
                UIScreenManager.GetInstance().ActivateScreen("ScanForPriorityMissions", EUIScreenActivate.ActivateModalDialog);
                GameHost.Wait(1.0f);
                Assert.Contains(Text.Currency(cost, ECurrencyType.Gold), GameHost.FindActive("m_ScanButtonText").GetComponent<UILabel>().text);
                int gold = Player.GetCurrentCurrency(ECurrencyType.Gold);
                Assert.True(GameHost.Click("m_ScanButton"));
                // Gold drops at the click, before the five-second scan wait.
                Assert.Equal(gold - cost, Player.GetCurrentCurrency(ECurrencyType.Gold));
                GameHost.Wait(5.0f);
                Assert.True(GameHost.Click("m_OKButton"));
                GameHost.Wait(1.0f);
                Assert.False(UIScreenManager.GetInstance().IsModalDialogActive());
            }
            // 10 − 1 − 2 − 4 leaves 3.
            Assert.Equal(3, Player.GetCurrentCurrency(ECurrencyType.Gold));

            // the co-op screen itself leaves for the map while there is no challenge
            game.Log.Clear();
            UIScreenManager.GetInstance().ActivateScreen("CoopChallenge");
            GameHost.Wait(1.0f);
            Assert.True(game.Logged("ActivateScreen 'ChallengeMap'"));
        }
    }

    [Fact]
    public void TheBackEndIsLoggedOutAndItsCallersTakeThatPath()
    {
        Fresh.Run(BackEnd);
    }

    static void BackEnd()
    {
        // The served setting turns the back end's active flag on, yet the back end still reports
        // that it should not be enabled, is unsupported, is logged out and has no valid synced
        // time.
        using (TestGame game = AtFrontEndWithServer("[ { \"setting\": \"GameSparks.Active\", \"value\": true } ]"))
        {
            Assert.False(PTBackEnd.ShouldEnableGameSparks());
            Assert.False(PTBackEnd.IsSupported());
            Assert.False(PTBackEnd.IsLoggedIn());
            Assert.False(PTBackEnd.IsSyncedTimeValid());

            MapTests.ToMap();
            GameObject button = GameHost.FindActive("m_DailyChallengeButton");
            // The daily challenge button's whole body starts hidden.
            Assert.False(button.GetComponent<OnlineChallengesButton>().m_EntireButton.activeSelf);

            // online challenges open: logged out, the button asks for a login and stays on the map
            GameData.GetInstance().SetUnlockCheat(true);
            Assert.True(GameHost.Click("m_DailyChallengeButton"));
            GameHost.Wait(1.0f);
            Assert.Equal("ChallengeMap", UIScreenManager.GetInstance().GetCurrentScreen().GetName());
            Assert.False(UIScreenManager.GetInstance().IsModalDialogActive());

            // and with no network, the network-unavailable message
            Application.internetReachability = NetworkReachability.NotReachable;
            GameHost.Wait(2.0f);
            Assert.True(GameHost.Click("m_DailyChallengeButton"));
            GameHost.Wait(1.0f);
            Assert.Contains(Text.Get("STR_NETWORKUNAVAILABLE"), GameHost.Screen());

            // a friend from the back end keeps its challenge and its level
            IDictionary<string, object> friend = new Dictionary<string, object> { { "userId", "F1" }, { "progressChallenge", 3 }, { "progressLevel", 12 } };
            IDictionary<string, object> friends = new Dictionary<string, object> { { "friends", new List<object> { friend } } };
            // The friends list is nested under scriptData and then friends, and each friend is a
            // dictionary holding userId and its progress values.
            PTBackEnd.GetFriends().OnRecievedFriends(new Dictionary<string, object> { { "scriptData", friends } });
            Assert.Equal(3, PTBackEnd.GetFriends().GetFriendByUserID("F1").iProgressChallenge);
            Assert.Equal(12, PTBackEnd.GetFriends().GetFriendByUserID("F1").iProgressLevel);
        }
    }
}
