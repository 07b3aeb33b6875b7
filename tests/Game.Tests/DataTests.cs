/*
 * Checks the game's data layer: the shipped catalogue, the save file across restarts and
 * tampering, migration from PlayerPrefs, wiping, XP and purchases, lockouts, energy and refills,
 * localisation and the clock check against uptime. Each fact runs static steps through Fresh.Run,
 * and each step works on a game opened by TestGame inside a using block. Tests that span restarts
 * point GAME_DATA_PATH at a per-run temp folder, run one step per start in order and delete the
 * folder in finally. Player and the other data are reached through the GameData singleton of the
 * game that is running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// Read anew on every access, so it always refers to the player data of the game that is
    /// running now.
    /// </summary>
    static GameDataPlayer Player
    {
        get { return GameData.GetInstance().GetPlayerData(); }
    }

    [Fact]
    public void TheCatalogueLoadsTheShippedData()
    {
        Fresh.Run(Catalogue);
    }

    static void Catalogue()
    {
        using (TestGame.AtFrontEnd())
        {
            GameData data = GameData.GetInstance();
            GameDataChallenge first = data.FindChallengeByID("BarnI");
            GameDataChallenge second = data.FindChallengeByID("BarnII");
            // The shipped data starts with BarnI unlocked and BarnII locked, and the starting
            // pistol owned and active.
            Assert.True(first.IsUnlocked());
            Assert.False(second.IsUnlocked());
            // The name check expects the Chinese string.
            Assert.Equal("谷仓惊魂", first.GetName());
            GameDataStoreWeaponItem pistol = data.GetStoreData().GetWeapon("PistolTier1_1");
            Assert.Equal(EWeaponClass.Pistol, pistol.GetWeaponClass());
            Assert.True(pistol.IsOwned());
            Assert.NotNull(data.GetStoreData().GetWeapon("PistolTier2_1"));
            Assert.Equal(Player.GetActiveWeapon(EWeaponClass.Pistol), pistol);
        }
    }

    [Fact]
    public void TheProfileSurvivesARestartAndATamperedSaveIsRejected()
    {
        string path = Path.Combine(Path.GetTempPath(), "gunfinger-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", path);
        try
        {
            // The steps must run in this order: earn and save, restart and read, then corrupt both
            // files and restart.
            Fresh.Run(EarnAndQuit);
            Fresh.Run(RestartSeesTheWallet);
            foreach (string file in new[] { "gamedata.dat", "gamedata.dat.backup" })
            {
                byte[] bytes = File.ReadAllBytes(Path.Combine(path, file));
                // One byte in the middle of both the save and its backup is XORed with 0x5A, so
                // neither copy still matches its hash.
                bytes[bytes.Length / 2] ^= 0x5A;
                File.WriteAllBytes(Path.Combine(path, file), bytes);
            }
            Fresh.Run(TamperedSaveIsRejected);
        }
        finally
        {
            Directory.Delete(path, true);
        }
    }

    static void EarnAndQuit()
    {
        using (TestGame.AtFrontEnd(true))
        {
            Player.AddCurrency(ECurrencyType.Gold, 120);
            Player.AddCurrency(ECurrencyType.Cash, 1000);
            GameData.GetInstance().Save();
        }
    }

    static void RestartSeesTheWallet()
    {
        using (TestGame.AtFrontEnd(true))
        {
            // The starting wallet is 3 gold and 300 cash; the earned amounts are added on top.
            Assert.Equal(3 + 120, Player.GetCurrentCurrency(ECurrencyType.Gold));
            Assert.Equal(300 + 1000, Player.GetCurrentCurrency(ECurrencyType.Cash));
        }
    }

    static void TamperedSaveIsRejected()
    {
        using (TestGame game = TestGame.AtFrontEnd(true))
        {
            // When the save is rejected, a hash mismatch is logged and the gold falls back to the
            // starting 3.
            Assert.True(game.Logged("hash mismatch"));
            Assert.Equal(3, Player.GetCurrentCurrency(ECurrencyType.Gold));
        }
    }

    [Fact]
    public void AnOldPlayerPrefsSaveMigratesToTheSaveFile()
    {
        Fresh.Run(Migrate);
    }

    static void Migrate()
    {
        // A bare TestGame is used, so the old-format keys are in PlayerPrefs before the 3-second
        // wait lets the startup migrate them.
        using (TestGame game = new TestGame())
        {
            PlayerPrefs.SetInt("GunFingerSaveVer", 5);
            PlayerPrefs.SetInt("GameDataPlayer.m_iGold", 77);
            PlayerPrefs.SetInt("GameDataPlayer.m_iCash", 4321);
            PlayerPrefs.Save();
            GameHost.Wait(3.0f);
            Assert.Equal(77, Player.GetCurrentCurrency(ECurrencyType.Gold));
            Assert.Equal(4321, Player.GetCurrentCurrency(ECurrencyType.Cash));
            // After migration the values are read from the new save file and the old gold key is
            // removed from PlayerPrefs.
            Assert.True(File.Exists(Path.Combine(game.DataPath, "gamedata.dat")));
            Assert.False(PlayerPrefs.HasKey("GameDataPlayer.m_iGold"));
        }
    }

    [Fact]
    public void WipingTheSaveStartsTheProfileAgain()
    {
        Fresh.Run(Wipe);
    }

    static void Wipe()
    {
        using (TestGame game = TestGame.AtFrontEnd())
        {
            // A LuckDrawData.xml file is planted beside the save, to check that ClearSave deletes
            // it as well.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "LuckDrawData.xml"), "<LuckDrawData/>");
            Player.AddCurrency(ECurrencyType.Gold, 50);
            GameData.GetInstance().FindChallengeByID("BarnI").SkipChallenge();
            GameData.GetInstance().Save();

            GameData.GetInstance().ClearSave();
            // Once wiped, gold is back to 3, BarnI has no stars and the saved "Lang" key is gone.
            Assert.Equal(3, Player.GetCurrentCurrency(ECurrencyType.Gold));
            Assert.Equal(0, GameData.GetInstance().FindChallengeByID("BarnI").GetBestStars());
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "LuckDrawData.xml")));
            Assert.False(PlayerPrefs.HasKey("Lang"));
        }
    }

    [Fact]
    public void XPLevelsThePlayerUpAndASpendBeyondTheWalletIsRefused()
    {
        Fresh.Run(WalletAndProgress);
    }

    static void WalletAndProgress()
    {
        using (TestGame.AtFrontEnd())
        {
            Assert.Equal(0, Player.GetCurrentLevel());
            string rank = Player.GetCurrentRank();
            // Awards exactly the XP still missing for the current level, which moves the player
            // from level 0 to level 1 with a new rank.
            int xpToNext = Player.GetXPForCurrentLevel() - Player.GetCurrentXP();
            Assert.True(Player.AwardXP(0, xpToNext, 0, 0));
            Assert.Equal(1, Player.GetCurrentLevel());
            // GetRankString(2) is expected to match the rank of level 1, one step past the index
            // of that level.
            Assert.Equal(Player.GetRankString(2), Player.GetCurrentRank());
            Assert.NotEqual(rank, Player.GetCurrentRank());

            GameDataStoreWeaponItem premium = GameData.GetInstance().GetStoreData().GetWeapon("PistolTier1Premium_1");
            int gold = Player.GetCurrentCurrency(ECurrencyType.Gold);
            Assert.True(premium.GetStorePrice(ECurrencyType.Gold) > gold);
            // A purchase beyond the wallet is refused: the gold stays unchanged and the weapon
            // stays unowned.
            GameData.GetInstance().GetStoreData().PurchaseItem(premium, ECurrencyType.Gold);
            Assert.Equal(gold, Player.GetCurrentCurrency(ECurrencyType.Gold));
            Assert.False(premium.IsOwned());

            // Adding exactly the price and buying again spends it all, so the gold returns to its
            // earlier value and the weapon is owned.
            Player.AddCurrency(ECurrencyType.Gold, premium.GetStorePrice(ECurrencyType.Gold));
            GameData.GetInstance().GetStoreData().PurchaseItem(premium, ECurrencyType.Gold);
            Assert.Equal(gold, Player.GetCurrentCurrency(ECurrencyType.Gold));
            Assert.True(premium.IsOwned());
        }
    }

    [Fact]
    public void ALockoutOpensWhenItsMissionIsStarred()
    {
        Fresh.Run(Lockout);
    }

    static void Lockout()
    {
        using (TestGame.AtFrontEnd())
        {
            Assert.True(GameDataPlayer.IsLockedOut(EPlayerLockouts.Aiming));
            // Skipping BarnII and refreshing lifts the Aiming lockout, while the Combos lockout
            // stays in place.
            GameData.GetInstance().FindChallengeByID("BarnII").SkipChallenge();
            Player.RefreshLockouts();
            Assert.False(GameDataPlayer.IsLockedOut(EPlayerLockouts.Aiming));
            Assert.True(GameDataPlayer.IsLockedOut(EPlayerLockouts.Combos));
        }
    }

    [Fact]
    public void EnergyIsSpentRefillsOverTimeAndForGold()
    {
        Fresh.Run(EnergyJob);
    }

    static void EnergyJob()
    {
        using (TestGame.AtFrontEnd())
        {
            Energy energy = GameData.GetInstance().GetEnergy();
            int max = energy.GetMaxEnergy();
            Assert.True(energy.UseEnergy(2));
            Assert.Equal(max - 2, energy.GetCurrentEnergy());
            // Spending energy schedules exactly one local notification, about 1200 s (20 minutes)
            // ahead, within ±10 s.
            Assert.Single(LocalNotifications.Pending);
            Assert.InRange(new System.Collections.Generic.List<LocalNotifications.Scheduled>(LocalNotifications.Pending.Values)[0].SecondsFromNow, 1190, 1210);

            // eleven minutes pass on the trusted clock: one blip comes back
            PTServerTime.s_LastValidTime = DateTime.UtcNow.AddMinutes(11);
            // The uptime is stamped now, so the refresh that the OnApplicationPause(false) message
            // triggers counts from the moved valid time.
            PTServerTime.s_LastValidUptime = MachBinding.Uptime() / 1000.0;
            GameObject.Find("[PTServerTime]").SendMessage("OnApplicationPause", false);
            // Eleven minutes restores one of the two units spent, from max−2 to max−1.
            Assert.Equal(max - 1, energy.GetCurrentEnergy());

            Player.AddCurrency(ECurrencyType.Gold, 10);
            int gold = Player.GetCurrentCurrency(ECurrencyType.Gold);
            Energy.DisplayRefillScreen();
            GameHost.Wait(1.0f);
            // The refill is bought through the screen's buttons. It fills the energy to max,
            // charges GetRefillCostGold() in gold and clears the pending notification.
            Assert.True(GameHost.Click("EnergyRefill/BuyButton"));
            GameHost.Wait(1.0f);
            Assert.True(GameHost.Click("OkButton"));
            GameHost.Wait(1.0f);
            Assert.Equal(max, energy.GetCurrentEnergy());
            Assert.Equal(gold - energy.GetRefillCostGold(), Player.GetCurrentCurrency(ECurrencyType.Gold));
            Assert.Empty(LocalNotifications.Pending);
        }
    }

    // with no "DevMenu" scene in the build, the language comes from the device, not from the saved "Lang"
    [Fact]
    public void TextComesInTheDevicesLanguageAndNotInASavedOne()
    {
        Fresh.Run(Chinese);
        Fresh.Run(SavedLanguageIsNotTaken);
    }

    static void Chinese()
    {
        using (TestGame.AtFrontEnd())
        {
            Assert.Equal("体力已满", Text.Get("STR_ENERGYFULL"));
            Assert.Equal("[MISSING!]", Text.Get("STR_NO_SUCH_KEY"));
            // The amount 1234 gets a thousands separator and is wrapped in colour tags after the
            // gold token.
            Assert.Equal(":GOLD:[FFD347]1,234[FFFFFF]", Text.Currency(1234, ECurrencyType.Gold, true));
        }
    }

    static void SavedLanguageIsNotTaken()
    {
        // The device language is set before the game is built, and a saved "Lang" of 1 is put in
        // before startup. The log and the text must still follow the device.
        Application.systemLanguage = SystemLanguage.Chinese;
        using (TestGame game = new TestGame())
        {
            PlayerPrefs.SetInt("Lang", 1);
            PlayerPrefs.Save();
            GameHost.Wait(3.0f);
            Assert.False(Application.CanStreamedLevelBeLoaded("DevMenu"));
            Assert.True(game.Logged("Found key for device locale, setting language Chinese"));
            Assert.Equal("体力已满", Text.Get("STR_ENERGYFULL"));
        }
    }

    // every text key that the code names is in the strings file (a prefix that the code completes is not a key)
    [Fact]
    public void EveryTextKeyTheCodeNamesIsFound()
    {
        Fresh.Run(KeysOfTheCode);
    }

    static void KeysOfTheCode()
    {
        // Climbs from the test binaries' folder until it finds the folder that holds
        // src/Game.csproj. At the file-system root, GetDirectoryName returns null and the next
        // Path.Combine throws.
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "src", "Game.csproj")))
        {
            root = Path.GetDirectoryName(root);
        }
        using (TestGame.AtFrontEnd())
        {
            // A sorted set lists each absent key once, in order, in the failure message.
            SortedSet<string> missing = new SortedSet<string>();
            foreach (string file in Directory.GetFiles(Path.Combine(root, "src"), "*.cs", SearchOption.AllDirectories))
            {
                // Captures either a literal that starts with "STR_ and ends in a letter or digit,
                // or the first word inside Text.Get(" ... ". In both cases the closing quote must
                // not be followed by +. So "STR_ENERGYFULL" is checked, while "STR_RANK_" + n is
                // skipped twice over: by its trailing underscore and by the +.
                foreach (Match key in Regex.Matches(File.ReadAllText(file), "(?:\"(?<key>STR_\\w*[A-Za-z0-9])|Text\\.Get\\(\\s*\"(?<key>\\w+))\"(?!\\s*\\+)"))
                {
                    if (Text.Get(key.Groups["key"].Value) == "[MISSING!]")
                    {
                        missing.Add(key.Groups["key"].Value);
                    }
                }
            }
            Assert.Empty(missing);
        }
    }

    [Fact]
    public void AClockMovedBackIsCaughtByTheUptime()
    {
        Fresh.Run(Clock);
    }

    static void Clock()
    {
        using (TestGame.AtFrontEnd())
        {
            // the last valid time is an hour ahead of the device clock, and the uptime says no time has passed
            PTServerTime.s_LastValidTime = DateTime.UtcNow.AddHours(1);
            PTServerTime.s_LastValidUptime = MachBinding.Uptime() / 1000.0;
            GameObject.Find("[PTServerTime]").SendMessage("OnApplicationPause", false);
            TimeSpan ahead = PTServerTime.GetDeviceDateTimeUTC() - DateTime.UtcNow;
            Assert.InRange(ahead.TotalMinutes, 59.0, 61.0);
        }
    }
}
