/*
 * Plays the shop, deal, VIP, lucky-draw, activity and free-gold flows from the front end and
 * checks the wallet after each step. Helpers read the wallet through the player data, open screens
 * and close message boxes. Buy clicks a shop pack and expects the medium message box that reports
 * the billing answer. In these tests a purchase fails until AndroidInterface.TestPurchasesSucceed
 * is set true, so several tests check an unpaid attempt before a paid one. Each body runs in
 * Fresh.Run on a TestGame started at the front end.
 */
using System;
using UnityEngine;
using Xunit;

public class ShopTests
{
    static UIScreenManager Manager
    {
        get { return UIScreenManager.GetInstance(); }
    }

    static GameDataPlayer Player
    {
        get { return GameData.GetInstance().GetPlayerData(); }
    }

    /// <summary>
    /// Gold, Cash and Mods reread the wallet on every access, so a value copied into a local is a
    /// snapshot to compare against.
    /// </summary>
    static int Gold
    {
        get { return Player.GetCurrentCurrency(ECurrencyType.Gold); }
    }

    static int Cash
    {
        get { return Player.GetCurrentCurrency(ECurrencyType.Cash); }
    }

    static int Mods
    {
        get { return Player.GetCurrentCurrency(ECurrencyType.ModPoints); }
    }

    static GameDataPerk Perk(EPerk perk)
    {
        return GameData.GetInstance().GetPerkData().GetPerk(perk);
    }

    static void Open(string screen)
    {
        Manager.ActivateScreen(screen);
        GameHost.Wait(1.0f);
    }

    static string Modal()
    {
        // The result is null when no modal is open and otherwise the modal's name, so asserts can
        // compare strings.
        UIScreen modal = Manager.GetCurrentModalDialog();
        return modal == null ? null : modal.GetName();
    }

    static void CloseMessageBox()
    {
        // This closes the medium message box that purchases and grants open, and the click must
        // land.
        Assert.True(GameHost.Click("Dialog_MessageBoxMedium/OkButton"));
        GameHost.Wait(1.0f);
    }

    // buys a pack from the shop bar; the billing stand-in answers on the next frame
    static void Buy(string pack)
    {
        Assert.True(GameHost.Click(pack));
        GameHost.Wait(0.5f);
        // Failure and success both answer with this dialog, so callers close it before the next
        // click.
        Assert.Equal("Dialog_MessageBoxMedium", Modal());
    }

    [Fact]
    public void AnUnpaidPurchaseLeavesTheWalletAndAPaidOneGrantsThePackDoubledOnFirstBuy()
    {
        Fresh.Run(InAppPurchase);
    }

    static void InAppPurchase()
    {
        using (TestGame.AtFrontEnd())
        {
            Open("ShopSelect");
            // The third gold panel carries the most-popular ribbon.
            ShopPanel popular = ((UIScreen_ShopSelect)Manager.GetCurrentScreen()).m_GoldPanels[2];
            Assert.Equal(Text.Get("STR_MOSTPOPULAR"), popular.m_ItemGameObject.GetComponent<ShopPanelAssetOveride>().m_RibbonLabel.text);
            int gold = Gold;
            // Purchase success is not set yet, so this buy fails. The wallet is unchanged, and
            // buy_gold_double stays at 2 until the first paid buy below drops it to 1.
            Buy("Gold_0");
            Assert.Contains(Text.Get("STR_PURCHASE_FAILED"), GameHost.Screen());
            Assert.Equal(gold, Gold);
            Assert.Equal(2, Sky_setting.buy_gold_double);
            CloseMessageBox();

            AndroidInterface.TestPurchasesSucceed = true;
            Buy("Gold_0");
            // Gold_0 gives 30 gold, doubled to 60 on the first paid buy. The second buy adds a
            // plain 30, for 90 over the start.
            Assert.Equal(gold + 2 * 30, Gold);
            Assert.Equal(1, Sky_setting.buy_gold_double);
            CloseMessageBox();
            Buy("Gold_0");
            Assert.Equal(gold + 3 * 30, Gold);
            CloseMessageBox();

            int cash = Cash;
            Buy("Coins_0");
            // The 15000 cash of Coins_0 is also doubled on its first paid buy, to 30000, and the
            // double label then shows its Plus sprite.
            Assert.Equal(cash + 2 * 15000, Cash);
            GameHost.Wait(0.5f);
            Assert.Equal("Plus", GameObject.Find("DoubleLable").GetComponent<Sky_DoubleLable>().m_DoubleSprite.spriteName);
            // The success message is the success text followed directly by the product title.
            Assert.Contains(Text.Get("STR_PURCHASE_SUCCEEDED") + PTInAppPurchasing.GetProductTitle("Coins_0"), GameHost.Screen());
        }
    }

    [Fact]
    public void TheCurrencyDealIsGrantedOnlyWhenPaid()
    {
        Fresh.Run(CurrencyDeal);
    }

    static void CurrencyDeal()
    {
        using (TestGame.AtFrontEnd())
        {
            int gold = Gold;
            // From the front end, Play first shows the currency deal interstitial.
            Assert.True(GameHost.Click("Play"));
            GameHost.Wait(1.0f);
            Assert.Equal("CurrencyDealInterstitial", Manager.GetCurrentScreen().GetName());
            Assert.True(GameHost.Click("ActionButton"));
            GameHost.Wait(0.5f);
            CloseMessageBox();
            // An unpaid deal leaves both the gold and the screen as they were.
            Assert.Equal(gold, Gold);
            Assert.Equal("CurrencyDealInterstitial", Manager.GetCurrentScreen().GetName());

            AndroidInterface.TestPurchasesSucceed = true;
            Assert.True(GameHost.Click("ActionButton"));
            GameHost.Wait(0.5f);
            CloseMessageBox();
            // Once paid, the first deal gives 195 gold and is marked unavailable, and the
            // interstitial moves on to the second deal's title.
            Assert.Equal(gold + 195, Gold);
            Assert.False(Player.IsCurrencyDealAvailable("CrazyDeal_1"));
            Assert.Contains(PTInAppPurchasing.GetProductTitle("CrazyDeal_2"), GameHost.Screen());
        }
    }

    [Fact]
    public void ADeclinedCurrencyDealAsksAgainAndTheNextShowsItsOffer()
    {
        Fresh.Run(DeclineDeal);
    }

    static void DeclineDeal()
    {
        using (TestGame.AtFrontEnd())
        {
            string sure = Text.Get("STR_UJ_DEAL_YOUSURE_TITLE").ToUpper();
            Assert.True(GameHost.Click("Play"));
            GameHost.Wait(1.0f);
            // The first ignore asks for confirmation. The second declines the deal, makes it
            // unavailable and shows the next deal without the question.
            Assert.True(GameHost.Click("IgnoreButton"));
            GameHost.Wait(1.0f);
            Assert.Contains(sure, GameHost.Screen());
            Assert.True(GameHost.Click("IgnoreButton"));
            GameHost.Wait(1.0f);
            Assert.False(Player.IsCurrencyDealAvailable("CrazyDeal_1"));
            Assert.Contains(PTInAppPurchasing.GetProductTitle("CrazyDeal_2"), GameHost.Screen());
            Assert.DoesNotContain(sure, GameHost.Screen());
        }
    }

    [Fact]
    public void AWeaponDealOfferedAndRejectedGoesOnCooldown()
    {
        Fresh.Run(WeaponDeal);
    }

    static void WeaponDeal()
    {
        using (TestGame.AtFrontEnd())
        {
            // Both currency deals are switched off so that only the weapon deal interstitial can
            // take over the map.
            Player.SetCurrencyDealAvailable("CrazyDeal_1", false);
            Player.SetCurrencyDealAvailable("CrazyDeal_2", false);
            Open("ChallengeMap");
            Assert.Equal("ChallengeMap", Manager.GetCurrentScreen().GetName());

            // Each UpdateDeals call counts one mission. m_defaultCooldown calls run out the
            // starting cooldown, so the deal shows on the next entry to the map.
            for (int mission = 0; mission < WeaponDealManager.m_defaultCooldown; mission++)
            {
                WeaponDealManager.UpdateDeals(EWeaponClass.Pistol);
            }
            // Leaving and re-entering the map is what brings up a deal that is due.
            Open("MainMenu");
            Open("ChallengeMap");
            Assert.Equal("DealInterstitial", Manager.GetCurrentScreen().GetName());

            Assert.True(GameHost.Click("IgnoreButton"));
            GameHost.Wait(1.0f);
            Assert.Contains(Text.Get("STR_UJ_DEAL_YOUSURE"), GameHost.Screen());
            Assert.True(GameHost.Click("IgnoreButton"));
            GameHost.Wait(1.0f);
            Assert.Equal("ChallengeMap", Manager.GetCurrentScreen().GetName());
            // Rejecting sets the player's cooldown to the rejection cooldown of the first
            // non-paying deal, counts one rejection and saves that count under its GameData key.
            Assert.Equal(WeaponDealManager.s_nonPayingDeals[0].m_coolDownRejected, Player.GetDealCooldown());
            Assert.Equal(1, Player.GetDealRejections(0, false));
            Assert.Equal(1, GameData.LoadInt("GameDataPlayer.m_DealRejectionsNonPaid[0]", 0));

            // One more mission does not run out the new cooldown, so the map opens without the
            // deal.
            WeaponDealManager.UpdateDeals(EWeaponClass.Pistol);
            Open("MainMenu");
            Open("ChallengeMap");
            Assert.Equal("ChallengeMap", Manager.GetCurrentScreen().GetName());
        }
    }

    [Fact]
    public void TheShopDealCountsDownByTheTrustedClock()
    {
        Fresh.Run(DealCountdown);
    }

    static void DealCountdown()
    {
        using (TestGame.AtFrontEnd())
        {
            IAPDealItem deal = PTInAppPurchasing.GetIAPItem("Deal_1") as IAPDealItem;
            // Unlocking starts the deal's timer, which at once shows just under 24 hours.
            deal.Unlock();
            Open("ShopSelect");
            ShopDealPanel panel = ((UIScreen_ShopSelect)Manager.GetCurrentScreen()).m_DealPanel;
            Assert.True(panel.gameObject.activeInHierarchy);
            Assert.Contains("23:59:", panel.m_ExpiryTimeLabel.text);

            // Putting the last valid server time 23 hours ahead, with the current uptime as its
            // reference, and sending the resume message moves the trusted clock. The remaining
            // time falls under an hour and the label turns red. Uptime comes in milliseconds,
            // hence the division to seconds.
            PTServerTime.s_LastValidTime = DateTime.UtcNow.AddHours(23);
            PTServerTime.s_LastValidUptime = MachBinding.Uptime() / 1000.0;
            GameObject.Find("[PTServerTime]").SendMessage("OnApplicationPause", false);
            GameHost.Wait(0.5f);
            Assert.StartsWith(Text.Red(), panel.m_ExpiryTimeLabel.text);
            Assert.Contains("00:59:", panel.m_ExpiryTimeLabel.text);

            // 25 hours ahead is past the deal's end, so the label shows dashes and no deal is
            // available.
            PTServerTime.s_LastValidTime = DateTime.UtcNow.AddHours(25);
            GameObject.Find("[PTServerTime]").SendMessage("OnApplicationPause", false);
            GameHost.Wait(0.5f);
            Assert.EndsWith("--:--:--", panel.m_ExpiryTimeLabel.text);
            Assert.Null(PTInAppPurchasing.GetAvailableDeal());
        }
    }

    [Fact]
    public void ModPointsAreBoughtForGold()
    {
        Fresh.Run(ModShop);
    }

    static void ModShop()
    {
        using (TestGame.AtFrontEnd())
        {
            Open("CurrencyModShop");
            int gold = Gold;
            // The first panel trades 2 gold for 5 mod points.
            Assert.True(GameHost.Click("Panel0"));
            GameHost.Wait(1.0f);
            Assert.Equal(gold - 2, Gold);
            Assert.Equal(5, Mods);
            CloseMessageBox();

            // The second panel opens a plain message box and changes neither balance.
            Assert.True(GameHost.Click("Panel1"));
            GameHost.Wait(1.0f);
            Assert.Equal("MessageBox", Modal());
            Assert.Equal(gold - 2, Gold);
            Assert.Equal(5, Mods);
        }
    }

    [Fact]
    public void TheVipLevelFollowsThePointsOfPaidPurchases()
    {
        Fresh.Run(Vip);
    }

    static void Vip()
    {
        using (TestGame.AtFrontEnd())
        {
            AndroidInterface.TestPurchasesSucceed = true;
            Open("ShopSelect");
            Buy("Gold_0");
            CloseMessageBox();
            // The level is 0 after one Gold_0, 1 after two, and 2 after a Gold_4. It therefore
            // follows what the paid packs add up to, not how many were bought.
            Assert.Equal(0, GameData.GetInstance().VipLevel());
            Buy("Gold_0");
            CloseMessageBox();
            Assert.Equal(1, GameData.GetInstance().VipLevel());
            Buy("Gold_4");
            CloseMessageBox();
            Assert.Equal(2, GameData.GetInstance().VipLevel());

            Open("VIP");
            UIScreen_VIP vip = (UIScreen_VIP)Manager.GetCurrentScreen();
            // The VIP screen shows the level both as a bare number and as "VIP2", and the level is
            // also kept in PlayerPrefs.
            Assert.Equal("2", vip.PanelVIPLevelable.text);
            Assert.Equal("VIP2", vip.ButtonVIPLable.text);
            Assert.Equal(2, PlayerPrefs.GetInt("IAP.VipLevel"));
        }
    }

    // what a lucky-draw prize adds: cash, gold, mods, energy drinks and grenades
    static int[] Holdings()
    {
        // The order matches the slot names in AssertPrize: cash, gold, mods, energy drinks,
        // grenades.
        return new[] { Cash, Gold, Mods, Perk(EPerk.EnergyDrinks).GetPerkNum(), Perk(EPerk.Grenades).GetPerkNum() };
    }

    /// <summary>
    /// Builds the expected holdings from the snapshot: it subtracts the spin's gold, then adds the
    /// prize count to the slot named by the prize ID. For example, before {500, 10, 0, 2, 1}, with
    /// 3 gold spent and a "Mod" prize of 4, the expected holdings are {500, 7, 4, 2, 1}. Any other
    /// ID must be a weapon that is now owned, with the holdings changed only by the spend.
    /// </summary>
    static void AssertPrize(LuckDrawItem prize, int[] before, int goldSpent)
    {
        // The snapshot is cloned so that the caller's array stays unchanged.
        int[] expected = (int[])before.Clone();
        expected[1] -= goldSpent;
        int slot = Array.IndexOf(new[] { "Coin", "Gold", "Mod", "EnergyDrinks", "Grenades" }, prize.ID);
        if (slot >= 0)
        {
            expected[slot] += prize.num;
        }
        else
        {
            Assert.True(GameData.GetInstance().GetStoreData().GetWeapon(prize.ID).IsOwned());
        }
        Assert.Equal(expected, Holdings());
    }

    [Fact]
    public void TheLuckyDrawSpinsFreeOnceThenForThreeGold()
    {
        Fresh.Run(LuckyDraw);
    }

    static void LuckyDraw()
    {
        using (TestGame.AtFrontEnd())
        {
            Open("LuckDraw");
            UIScreen_LuckDraw luck = (UIScreen_LuckDraw)Manager.GetCurrentScreen();
            UILabel price = luck.m_ActionButton.GetComponentInChildren<UILabel>();
            // The label shows the first spin as free.
            Assert.Equal("免费", price.text);

            int[] before = Holdings();
            Assert.True(GameHost.Click("ActionButton"));
            // 15 s of game time lets the wheel stop before the prize at m_targetnum is checked.
            GameHost.Wait(15.0f);
            AssertPrize(luck.m_luckItem[luck.m_targetnum], before, 0);
            // After the free spin the price becomes 3 gold and the prize box shows at full scale.
            // The action button refuses clicks until the box is closed.
            Assert.Equal("3 :GOLD:", price.text);
            Assert.Equal(Vector3.one, luck.m_LuckMessageBox.transform.localScale);
            Assert.False(GameHost.Click("ActionButton"));

            Assert.True(GameHost.Click("m_LuckMessageBox/OkButton"));
            GameHost.Wait(1.0f);
            before = Holdings();
            Assert.True(GameHost.Click("ActionButton"));
            GameHost.Wait(15.0f);
            AssertPrize(luck.m_luckItem[luck.m_targetnum], before, 3);
            // After the two spins the activity level reads 14.
            Assert.Equal(14.0f, UIScreen_Liveness.m_LevelValue);
        }
    }

    [Fact]
    public void ActivityPointsReachTheDailyPrizeOnce()
    {
        Fresh.Run(Liveness);
    }

    static void Liveness()
    {
        using (TestGame.AtFrontEnd())
        {
            Open("Liveness");
            // With no activity points yet, the prize button refuses the click.
            Assert.False(GameHost.Click("GetPrizeButton"));

            Sky_setting.AddLevelValue(50.0f);
            Sky_setting.AddLevelValue(50.0f);
            // Two 50-point adds reach 100, which is stored and enables the prize.
            Assert.Equal(100.0f, PlayerPrefs.GetFloat("UIScreen_Liveness.LevelValue"));
            GameHost.Wait(0.5f);
            int cash = Cash, gold = Gold, mods = Mods;
            Assert.True(GameHost.Click("GetPrizeButton"));
            GameHost.Wait(1.0f);
            // The daily prize is one of 1000 cash, 5 gold or 3 mod points, so exactly one balance
            // must have moved by its amount.
            int prizes = (Cash == cash + 1000 ? 1 : 0) + (Gold == gold + 5 ? 1 : 0) + (Mods == mods + 3 ? 1 : 0);
            Assert.Equal(1, prizes);
            Assert.Equal(1, PlayerPrefs.GetInt("UIScreen_Liveness.FirstLiveness"));

            Assert.True(GameHost.Click("m_LuckMessageBox/OkButton"));
            GameHost.Wait(1.0f);
            // Once the prize is taken and its box closed, the button refuses clicks again.
            Assert.False(GameHost.Click("GetPrizeButton"));
        }
    }

    [Fact]
    public void FreeGoldIsCappedPerDay()
    {
        Fresh.Run(FreeGold);
    }

    static void FreeGold()
    {
        using (TestGame.AtFrontEnd())
        {
            DateTime today = DateTime.Now;
            // The free-gold limit reads the day from currentDateTime, so setting this key decides
            // which day the game sees.
            PlayerPrefs.SetString("currentDateTime", today.ToString());
            UIScreen_ChallengeMap map = (UIScreen_ChallengeMap)Manager.FindScreenByName("ChallengeMap");
            int gold = Gold;

            // The first press opens no modal. The grant comes through FreeGoldCallback with true,
            // which adds 1 gold.
            map.FreeGoldButtonPressed();
            Assert.Null(Modal());
            map.gameObject.SendMessage("FreeGoldCallback", true);
            GameHost.Wait(1.0f);
            Assert.Equal(gold + 1, Gold);
            CloseMessageBox();

            // A second press on the same day shows the used-up message instead.
            map.FreeGoldButtonPressed();
            GameHost.Wait(1.0f);
            Assert.Contains("本日1次机会已用完", GameHost.Screen());
            CloseMessageBox();

            // On the next day the press goes through again, and the daily count FREEGOLDTIMES is
            // back to 0.
            PlayerPrefs.SetString("currentDateTime", today.AddDays(1).ToString());
            map.FreeGoldButtonPressed();
            GameHost.Wait(1.0f);
            Assert.Null(Modal());
            Assert.Equal(0, PlayerPrefs.GetInt("FREEGOLDTIMES"));
        }
    }

    [Fact]
    public void ARewardIsGrantedByItsId()
    {
        Fresh.Run(GrantById);
    }

    static void GrantById()
    {
        using (TestGame.AtFrontEnd())
        {
            int cash = Cash, gold = Gold, mods = Mods, grenades = Perk(EPerk.Grenades).GetPerkNum();
            // Each known ID adds its amount to the matching balance, and the empty ID with 9
            // changes none of the four. The grenade count is also saved under its PerkData key.
            Sky_setting.setGameData("Coin", 100);
            Sky_setting.setGameData("Gold", 2);
            Sky_setting.setGameData("Mod", 4);
            Sky_setting.setGameData("Grenades", 3);
            Sky_setting.setGameData(string.Empty, 9);
            Assert.Equal(new[] { cash + 100, gold + 2, mods + 4, grenades + 3 }, new[] { Cash, Gold, Mods, Perk(EPerk.Grenades).GetPerkNum() });
            Assert.Equal(grenades + 3, GameData.LoadInt("PerkData.Grenades.m_perkNum", 0));

            // A weapon ID given without an amount makes the weapon owned and equipped as the
            // active shotgun, and leaves gold untouched.
            Sky_setting.setGameData("ShotgunTier1Premium_1");
            GameDataStoreWeaponItem shotgun = GameData.GetInstance().GetStoreData().GetWeapon("ShotgunTier1Premium_1");
            Assert.True(shotgun.IsOwned());
            Assert.Equal(shotgun, Player.GetActiveWeapon(EWeaponClass.Shotgun));
            Assert.Equal(gold + 2, Gold);
        }
    }
}
