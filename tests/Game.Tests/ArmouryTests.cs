/*
 * Drives the front end's armoury through GameHost button clicks and checks the game data behind
 * it: currencies, delivery timers, ownership, equipped weapons, upgrade and mod stats, and the
 * shop fallback for an empty wallet. Each fact passes a static body to Fresh.Run, and each body
 * holds a TestGame in a using block. Click and AtArmoury call GameHost.Wait(1.0f) after acting.
 * ClockForward shifts the server clock so timed deliveries can finish or draw nearer.
 */
using System;
using UnityEngine;
using Xunit;

public class ArmouryTests
{
    static GameDataPlayer Player
    {
        get { return GameData.GetInstance().GetPlayerData(); }
    }

    static GameDataStore Store
    {
        get { return GameData.GetInstance().GetStoreData(); }
    }

    // the front end's armoury, as the map's weapons button opens it
    static TestGame AtArmoury(int cash, int gold)
    {
        TestGame game = TestGame.AtFrontEnd();
        Player.AddCurrency(ECurrencyType.Cash, cash);
        Player.AddCurrency(ECurrencyType.Gold, gold);
        UIScreenManager.GetInstance().ActivateScreen("WeaponSelect");
        GameHost.Wait(1.0f);
        return game;
    }

    static void Click(string button)
    {
        // The button name is the assertion message, so a failed click names the button GameHost
        // could not press.
        Assert.True(GameHost.Click(button), button);
        GameHost.Wait(1.0f);
    }

    // minutes pass on the trusted clock
    static void ClockForward(int minutes)
    {
        // The trusted time moves ahead by the given minutes, and the uptime stamp is reset to the
        // current uptime divided by 1000. The OnApplicationPause(false) message to [PTServerTime]
        // is sent only after both fields are set.
        PTServerTime.s_LastValidTime = DateTime.UtcNow.AddMinutes(minutes);
        PTServerTime.s_LastValidUptime = MachBinding.Uptime() / 1000.0;
        GameObject.Find("[PTServerTime]").SendMessage("OnApplicationPause", false);
    }

    [Fact]
    public void AWeaponBoughtForCashIsDeliveredByTheClockAndEquipped()
    {
        Fresh.Run(BuyAndEquip);
    }

    static void BuyAndEquip()
    {
        using (AtArmoury(2000, 0))
        {
            GameDataStoreWeaponItem weapon = Store.GetWeapon("PistolTier2_1");
            GameDataStoreWeaponItem starter = Store.GetWeapon("PistolTier1_1");
            int cash = Player.GetCurrentCurrency(ECurrencyType.Cash);

            Click("BuyButtonSingle#1");
            Assert.Contains("modal: MessageBox", GameHost.Screen());
            Click("YesButton");
            // From 2000 cash the weapon costs 1500 and starts a delivery timer just under 30
            // minutes, with one local notification pending.
            Assert.Equal(cash - 1500, Player.GetCurrentCurrency(ECurrencyType.Cash));
            Assert.True(weapon.IsAwaitingDelivery());
            Assert.Contains("m_DeliveryTimer: 00:29:5", GameHost.Screen());
            Assert.Single(LocalNotifications.Pending);

            // 31 minutes passes that timer, so after one wait the weapon must be owned and be the
            // active pistol.
            ClockForward(31);
            GameHost.Wait(1.0f);
            Assert.True(weapon.IsOwned());
            Assert.Equal(weapon, Player.GetActiveWeapon(EWeaponClass.Pistol));

            Click("EquipButton");
            Assert.Equal(starter, Player.GetActiveWeapon(EWeaponClass.Pistol));
        }
    }

    [Fact]
    public void UpgradesAndAModRaiseTheWeaponsStats()
    {
        Fresh.Run(UpgradeAndMod);
    }

    static void UpgradeAndMod()
    {
        // 2700 cash covers the 1500 weapon plus three 400 upgrades. The 10 gold pays for
        // DeliverItemNow, so no timer runs.
        using (AtArmoury(1500 + 3 * 400, 10))
        {
            GameDataStoreWeaponItem weapon = Store.GetWeapon("PistolTier2_1");
            Store.PurchaseItem(weapon, ECurrencyType.Cash);
            Store.DeliverItemNow(weapon, ECurrencyType.Gold);
            Player.AddCurrency(ECurrencyType.ModPoints, 1);
            Click("Pistols");
            Click("WeaponSprite#2");
            Assert.Contains("screen: WeaponDetails", GameHost.Screen());
            Assert.Contains("Range: 24", GameHost.Screen());

            int cash = Player.GetCurrentCurrency(ECurrencyType.Cash);
            // Each line needs the same three clicks to reach level 1. Together they add 3 damage
            // (14 to 17), 2 clip (10 to 12) and 5 range (24 to 29).
            foreach (string line in new[] { "Body", "Clip", "Sights" })
            {
                Click(line + "Upgrade/Button");
                Click("BuyButtonSingle");
                Click("YesButton");
                Assert.Equal(1, weapon.GetUpgrade(line).GetCurrentLevel());
            }
            Assert.Equal(14.0f + 3.0f, weapon.GetUpgradedStat(EWeaponStat.Damage));
            Assert.Equal(10.0f + 2.0f, weapon.GetUpgradedStat(EWeaponStat.Clip));
            Assert.Equal(24.0f + 5.0f, weapon.GetUpgradedStat(EWeaponStat.Range));
            Assert.Equal(cash - 3 * 400, Player.GetCurrentCurrency(ECurrencyType.Cash));
            string screen = GameHost.Screen();
            Assert.Contains("Damage: 17", screen);
            Assert.Contains("Clip: 12", screen);
            Assert.Contains("Range: 29", screen);

            Click("ModsButton");
            // The one mod point buys a damage mod: 17 × 1.1 = 18.7, compared to 3 decimal places.
            Click("Mod1/PlusButton");
            Click("ModBuyButton");
            Assert.Equal(17.0f * 1.1f, weapon.GetUpgradedStat(EWeaponStat.Damage), 3);
            Assert.Equal(0, Player.GetCurrentCurrency(ECurrencyType.ModPoints));
            Assert.Contains("Damage: 18", GameHost.Screen());
        }
    }

    [Fact]
    public void APerkBoughtForCashIsHurriedForGold()
    {
        Fresh.Run(PerkHurried);
    }

    static void PerkHurried()
    {
        using (AtArmoury(800, 10))
        {
            GameDataStorePerkItem perk = Store.GetPerk("EnergyDrinks");
            Click("Gadgets");
            Click("BuyButton1#1");
            // 800 cash less 500 leaves 300, and the perk's timer reads just under 5 minutes.
            Assert.Equal(300, Player.GetCurrentCurrency(ECurrencyType.Cash));
            Assert.True(perk.IsAwaitingDelivery());
            Assert.Contains("m_DeliveryTimer: 00:04:5", GameHost.Screen());

            int gold = Player.GetCurrentCurrency(ECurrencyType.Gold);
            // The charge is read before the click, so the expected gold uses the price at that
            // moment.
            int charge = perk.GetDeliveryCharge(ECurrencyType.Gold);
            Click("DeliverNowButton");
            Assert.Equal(gold - charge, Player.GetCurrentCurrency(ECurrencyType.Gold));
            Assert.False(perk.IsAwaitingDelivery());
            Assert.Equal(1, perk.GetCurrentLevel());
            Assert.Contains("m_UpgradeLevelValue: 1/1", GameHost.Screen());
        }
    }

    [Fact]
    public void APurchaseBeyondTheWalletLeavesItAndLeadsToTheShop()
    {
        Fresh.Run(NotEnough);
    }

    static void NotEnough()
    {
        using (AtArmoury(0, 0))
        {
            GameDataStoreWeaponItem premium = Store.GetWeapon("PistolTier1Premium_1");
            int gold = Player.GetCurrentCurrency(ECurrencyType.Gold);
            int cash = Player.GetCurrentCurrency(ECurrencyType.Cash);

            // With an empty wallet the premium buy must change nothing and show the not-enough
            // title, whose Yes opens ShopSelect.
            Click("BuyButtonSingle#2");
            Assert.Equal(gold, Player.GetCurrentCurrency(ECurrencyType.Gold));
            Assert.Equal(cash, Player.GetCurrentCurrency(ECurrencyType.Cash));
            Assert.False(premium.IsOwned() || premium.IsAwaitingDelivery());
            Assert.Contains("m_Title: " + Text.Get("STR_NOTENOUGH_TITLE"), GameHost.Screen());

            Click("YesButton");
            Assert.Equal("ShopSelect", UIScreenManager.GetInstance().GetCurrentScreen().GetName());
        }
    }

    [Fact]
    public void TheHurryChargeFallsAsTheDeliveryNears()
    {
        Fresh.Run(DeliveryRules);
    }

    static void DeliveryRules()
    {
        using (TestGame.AtFrontEnd())
        {
            Player.AddCurrency(ECurrencyType.Cash, 1500);
            GameDataStoreWeaponItem weapon = Store.GetWeapon("PistolTier2_1");
            Store.PurchaseItem(weapon, ECurrencyType.Cash);
            // The hurry charge starts at 5 gold and is expected to fall by one per full 360
            // seconds: after 13 minutes, 5 - 780 / 360 = 5 - 2 = 3 in integer division.
            Assert.Equal(5, weapon.GetDeliveryCharge(ECurrencyType.Gold));
            ClockForward(13);
            Assert.Equal(5 - 13 * 60 / 360, weapon.GetDeliveryCharge(ECurrencyType.Gold));
            Assert.True(weapon.IsAwaitingDelivery());
        }
    }
}
