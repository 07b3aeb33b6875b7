/*
 * Tests the front end's challenge map: reaching it from the main menu, touching pins and star
 * gates through the map camera, the return from missions with stars, the scrolling backdrop,
 * starting a mission against energy, story snippets and the loading screen. PerkSelectTests,
 * below, also reuses ToMap and TouchOnMap to reach the perk choice. Missions are not played here;
 * instead ReturnFromMissions marks challenges with SkipChallenge and reloads the front end, so
 * unlocks come from what the map does on the way back. Checks read the screen printout, the
 * UIScreenManager's current screen and modal dialog, and the lines the game logs to TestGame.
 */
using UnityEngine;
using Xunit;

public class MapTests
{
    static UIScreenManager Manager
    {
        get { return UIScreenManager.GetInstance(); }
    }

    static GameDataChallenge Challenge(string id)
    {
        return GameData.GetInstance().FindChallengeByID(id);
    }

    static string Current()
    {
        // Null when no screen is current; unlike MissionTests.Current this does not check whether
        // the manager is active.
        return Manager.GetCurrentScreen() == null ? null : Manager.GetCurrentScreen().GetName();
    }

    static string Modal()
    {
        // Null when no modal dialog is up, which is how tests check that a message box or refill
        // dialog has closed.
        return Manager.GetCurrentModalDialog() == null ? null : Manager.GetCurrentModalDialog().GetName();
    }

    // a player's way from the main menu to the map, turning down the deals on the way
    internal static void ToMap()
    {
        GameHost.Click("Play");
        // Up to ten seconds of dismissing offers with IgnoreButton once a second until the map is
        // current; the clicks are not asserted because the button is often absent.
        for (int i = 0; i < 10 && Current() != "ChallengeMap"; i++)
        {
            GameHost.Wait(1.0f);
            GameHost.Click("IgnoreButton");
        }
        // Two more seconds let the map finish coming in before it is asserted.
        GameHost.Wait(2.0f);
        Assert.Equal("ChallengeMap", Current());
    }

    // where the player sees a map object, through the map camera
    internal static void TouchOnMap(string name)
    {
        // Projects the object's world position through the map's own camera, so the touch lands
        // where the object is drawn after any scrolling.
        Camera camera = UIScreen_ChallengeMap.GetInstance().m_MainMenuCamera.GetComponent<Camera>();
        Vector3 p = camera.WorldToScreenPoint(GameObject.Find(name).transform.position);
        GameHost.Touch(p, p, 0);
        GameHost.Wait(1.0f);
    }

    // back from a mission that earned three stars in each named challenge: the loading screen, then the map
    // runs its unlock show, with its reward boxes, story snippets and deals answered as a player would
    internal static void ReturnFromMissions(TestGame game, params string[] ids)
    {
        foreach (string id in ids)
        {
            // Each id is marked through SkipChallenge before the reload, so the map sees them on
            // the way back.
            Challenge(id).SkipChallenge();
        }
        Globals.SetNextScene(Globals.SCENE_FRONT_END);
        Globals.RunLoadingScreen();
        GameHost.Wait(3.0f);
        // A fixed twenty seconds of pressing whichever of OkButton, CloseButton or IgnoreButton is
        // up, to get through the unlock sequence; it does not stop early.
        for (int i = 0; i < 20; i++)
        {
            GameHost.Click("OkButton");
            GameHost.Click("CloseButton");
            GameHost.Click("IgnoreButton");
            GameHost.Wait(1.0f);
        }
        Assert.Equal("ChallengeMap", Current());
    }

    // the line of the screen printout that shows a map object
    static string MapLine(string start)
    {
        foreach (string line in GameHost.Screen().Split('\n'))
        {
            // Lines are trimmed before matching, and callers end the prefix with a space ("pin
            // BarnI ") so that BarnI does not also match "pin BarnII".
            if (line.Trim().StartsWith(start))
            {
                return line.Trim();
            }
        }
        // Null when no line matches, which makes the EndsWith assertions fail.
        return null;
    }

    [Fact]
    public void ATouchOnAPinOpensItsDetailsAndALockedPinDoesNot()
    {
        Fresh.Run(TouchPins);
    }

    static void TouchPins()
    {
        using (TestGame.AtFrontEnd())
        {
            ToMap();
            // BarnII is still locked, so touching it leaves the map current; touching BarnI opens
            // its details with the name in capitals.
            TouchOnMap("BarnII");
            Assert.Equal("ChallengeMap", Current());

            TouchOnMap("BarnI");
            Assert.Equal("ChallengeDetails", Current());
            Assert.Contains(Challenge("BarnI").GetName().ToUpper(), UIScreen_ChallengeDetails.GetInstance().m_NameLabel.text);
            Assert.Contains("ChallengeDetails", GameHost.Screen());
        }
    }

    [Fact]
    public void ReturningWithANewStarUnlocksTheNextMission()
    {
        Fresh.Run(NewStarUnlocks);
    }

    static void NewStarUnlocks()
    {
        using (TestGame game = TestGame.AtFrontEnd())
        {
            ToMap();
            Assert.False(Challenge("BarnII").IsUnlocked());

            ReturnFromMissions(game, "BarnI");
            // Three stars in BarnI unlock BarnII with no stars of its own, while FarmI stays
            // locked and the first gate shows as open.
            Assert.True(Challenge("BarnII").IsUnlocked());
            Assert.EndsWith(Challenge("BarnI").GetName().ToUpper() + ", stars 3", MapLine("pin BarnI "));
            Assert.EndsWith(Challenge("BarnII").GetName().ToUpper() + ", stars 0", MapLine("pin BarnII "));
            Assert.EndsWith("locked", MapLine("pin FarmI "));
            Assert.EndsWith("open", MapLine("gate Stargate: SG001 "));
        }
    }

    [Fact]
    public void AStarGateOpensByStarsAndEarlyForGold()
    {
        Fresh.Run(StarGates);
    }

    static void StarGates()
    {
        using (TestGame game = TestGame.AtFrontEnd())
        {
            GameDataPlayer player = GameData.GetInstance().GetPlayerData();
            ToMap();
            ReturnFromMissions(game, "BarnI", "BarnII");
            // After BarnI and BarnII the first gate is open but the second, and FarmI behind it,
            // are not.
            Assert.True(GameData.GetInstance().GetStarGate(0).IsUnlocked());
            Assert.False(GameData.GetInstance().GetStarGate(1).IsUnlocked());
            Assert.False(Challenge("FarmI").IsUnlocked());

            // 6 stars of the 7 that the second gate asks: the rest for gold, at 2 a star but 5 at least; with too
            // little gold the game says so, and No returns to the map
            Assert.True(player.GetCurrentCurrency(ECurrencyType.Gold) < 5);
            // Touching the gate asks whether to buy the missing stars; Yes with less than 5 gold
            // brings up the not-enough message box.
            TouchOnMap("Stargate: SG007");
            Assert.True(GameHost.Click("YesButton"));
            GameHost.Wait(1.0f);
            Assert.Equal("MessageBox", Modal());
            Assert.Contains(Text.Get("STR_NOTENOUGH_TITLE").ToUpper(), GameHost.Screen());
            Assert.True(GameHost.Click("NoButton"));
            GameHost.Wait(1.0f);
            Assert.Null(Modal());
            // Once No closes the box the map must take input again.
            Assert.True(UIScreen_ChallengeMap.GetInstance().CanProcessInput());
            // Ten gold is added; one missing star at 2 gold comes to 2, raised to the 5 minimum,
            // so the gold falls by exactly 5.
            player.AddCurrency(ECurrencyType.Gold, 10);
            int gold = player.GetCurrentCurrency(ECurrencyType.Gold);
            TouchOnMap("Stargate: SG007");
            Assert.Equal("MessageBox", Modal());
            Assert.True(GameHost.Click("YesButton"));
            // Ten seconds of pressing OkButton through the gate's unlock sequence.
            for (int i = 0; i < 10; i++)
            {
                GameHost.Wait(1.0f);
                GameHost.Click("OkButton");
            }
            Assert.Equal(gold - 5, player.GetCurrentCurrency(ECurrencyType.Gold));
            Assert.True(GameData.GetInstance().GetStarGate(1).IsUnlocked());
            Assert.True(Challenge("FarmI").IsUnlocked());

            // all twelve stars open the last two gates by stars; the one of index 3 unlocks the second deal
            IAPDealItem deal = (IAPDealItem)PTInAppPurchasing.GetIAPItem("Deal_2");
            Assert.False(deal.HasBeenUnlocked());
            ReturnFromMissions(game, "FarmI", "FarmII");
            Assert.True(GameData.GetInstance().GetStarGate(3).IsUnlocked());
            Assert.True(deal.HasBeenUnlocked());

            // a player who has not rated is asked at the gate after the one that offered push messages
            Assert.True(game.Logged("UniRate: prompt shown"));

            // the deal's button tells its story over two pages, whose action opens the shop
            Assert.True(GameHost.Click("FrontEnd_ChallengeMap_DealButton"));
            GameHost.Wait(1.0f);
            Assert.Contains(Text.Get("STR_SNIPPET_TIER2DEAL_BODY"), GameHost.Screen());
            Assert.True(GameHost.Click("NextButton"));
            Assert.True(GameHost.Click("ActionButton"));
            GameHost.Wait(1.0f);
            Assert.Equal("ShopSelect", Current());

            // the gate after StablesII, opened on the way back from it, asks for a rating
            GameHost.Key(KeyCode.Escape);
            GameHost.Wait(1.0f);
            TouchOnMap("StablesII");
            Assert.Equal("ChallengeDetails", Current());
            // The log is cleared so the check below sees only the prompt from this return.
            game.Log.Clear();
            ReturnFromMissions(game, "StablesII");
            Assert.True(GameData.GetInstance().GetStarGate(4).IsUnlocked());
            Assert.True(game.Logged("UniRate: prompt shown: " + Text.Get("STR_GUNFINGERISACE")));
        }
    }

    [Fact]
    public void TheMoonSinksAndTheSkyBlendsAsTheMapScrolls()
    {
        Fresh.Run(Backdrop);
    }

    static void Backdrop()
    {
        using (TestGame.AtFrontEnd())
        {
            ToMap();
            // The moon's starting local height is recorded, then a swipe from x 900 to x 300
            // scrolls the map.
            Transform moon = GameObject.Find("Moon").transform;
            float top = moon.localPosition.y;
            GameHost.Touch(new Vector2(900.0f, 320.0f), new Vector2(300.0f, 320.0f), 10);
            GameHost.Wait(2.0f);
            // After two seconds the moon must sit more than 50 units lower, and the assertion
            // message carries its position for diagnosis.
            Assert.True(moon.localPosition.y < top - 50.0f, "moon at " + moon.localPosition);
            Material sky = GameObject.Find("SkyQuad").GetComponent<UITexture>().drawCall.dynamicMaterial;
            // The sky quad's material must have a blue channel above zero in its _BlendCtrl color.
            Assert.True(sky.GetColor("_BlendCtrl").b > 0.0f, "blend " + sky.GetColor("_BlendCtrl"));
        }
    }

    [Fact]
    public void StartChecksEnergyAndLoadsTheLevelElseOffersARefill()
    {
        Fresh.Run(StartMission);
    }

    static void StartMission()
    {
        using (TestGame game = TestGame.AtFrontEnd())
        {
            Energy energy = GameData.GetInstance().GetEnergy();
            ToMap();
            TouchOnMap("BarnI");
            int full = energy.GetCurrentEnergy();
            // All energy is spent after the details open, so Play brings up the refill dialog
            // while the details stay the current screen.
            energy.UseEnergy(full);
            Assert.True(GameHost.Click("PlayButton"));
            GameHost.Wait(1.0f);
            Assert.Equal("EnergyRefill", Modal());
            Assert.Equal("ChallengeDetails", Current());

            // The refill dialog is closed through the manager directly, then the energy is put
            // back before Play is pressed again.
            Manager.ActivateScreen(null, EUIScreenActivate.CloseModalDialog);
            energy.AddEnergy(full);
            GameHost.Wait(1.0f);
            Assert.True(GameHost.Click("PlayButton"));
            GameHost.Wait(4.0f);
            // The start goes through the loading screen into the Barn scene, with BarnI as the
            // current challenge.
            Assert.True(game.Logged("Loading level LoadingScreen"));
            Assert.True(game.Logged("Loading level Barn"));
            Assert.Equal("Barn", Application.loadedLevelName);
            Assert.Equal(Challenge("BarnI"), GameData.GetInstance().GetCurrentChallenge());

            // the level's perk choice starts the mission, and the start spends the energy
            Assert.Equal("Dialog_PerkSelect", Current());
            // Energy is unchanged at the perk choice and drops by BarnI's energy cost only after
            // LetsGo.
            Assert.Equal(full, energy.GetCurrentEnergy());
            Assert.True(GameHost.Click("LetsGoButton"));
            GameHost.Wait(1.0f);
            Assert.Equal(full - Challenge("BarnI").GetEnergyCost(), energy.GetCurrentEnergy());
        }
    }

    [Fact]
    public void AStorySnippetWhoseConditionIsMetShowsOnce()
    {
        Fresh.Run(SnippetOnce);
    }

    static void SnippetOnce()
    {
        using (TestGame game = TestGame.AtFrontEnd())
        {
            ToMap();
            Challenge("BarnI").SkipChallenge();
            Globals.SetNextScene(Globals.SCENE_FRONT_END);
            Globals.RunLoadingScreen();
            // Unlike ReturnFromMissions, the clicking stops once the interstitial is current, so
            // its CloseButton is not pressed before the snippet is checked.
            for (int i = 0; i < 20 && Current() != "Interstitial"; i++)
            {
                GameHost.Wait(1.0f);
                GameHost.Click("OkButton");
            }
            GameHost.Wait(1.0f);
            Assert.Equal("Interstitial", Current());
            Assert.Contains(Text.Get("STR_SNIPPET_PREMIUMWEAPONS_BODY"), GameHost.Screen());
            Assert.True(GameHost.Click("CloseButton"));
            GameHost.Wait(2.0f);
            // Closing the snippet marks it as displayed in the game data.
            Assert.True(GameData.GetInstance().HasSnippetBeenDisplayed("PremiumWeaponsStory"));

            game.Log.Clear();
            ReturnFromMissions(game, "BarnI");
            // A second return with the same star must not log the interstitial again.
            Assert.False(game.Logged("Interstitial"));
        }
    }

    [Fact]
    public void TheLoadingScreenShowsATipThenLoadsTheNextScene()
    {
        Fresh.Run(LoadingTip);
    }

    static void LoadingTip()
    {
        using (TestGame game = TestGame.AtFrontEnd())
        {
            // SetNextLevel names a challenge rather than a scene, so the loading screen goes on to
            // that challenge's Farm scene.
            Globals.SetNextLevel(Challenge("FarmI"));
            Globals.RunLoadingScreen();
            GameHost.Wait(1.0f);
            Assert.True(game.Logged("Loading level LoadingScreen"));
            // The loading screen logs its tip, which must exist and must not carry the
            // "[MISSING!]" marker.
            string tip = game.Log.Find(l => l.StartsWith("Loading tip: "));
            Assert.NotNull(tip);
            Assert.DoesNotContain("[MISSING!]", tip);
            Assert.True(game.Logged("Loading level Farm"));
            // Within the same second the Farm level has loaded and is the current scene.
            Assert.Equal("Farm", Globals.GetCurrentScene());
        }
    }
}

/// <summary>
/// Checks the perk choice that opens after a mission starts from the map: buying and selecting a
/// perk, buying a blessing and what LetsGo equips.
/// </summary>
public class PerkSelectTests
{
    [Fact]
    public void APerkAndABlessingChosenBeforeTheMissionAreInTheDataThatItsStartEquips()
    {
        Fresh.Run(PerkChoice);
    }

    // the mission's start from the map loads the level, whose Gameplay opens the choice over the in-game UI
    static void PerkChoice()
    {
        using (TestGame.AtFrontEnd())
        {
            GameData data = GameData.GetInstance();
            GameDataPlayer player = data.GetPlayerData();
            UIScreenManager manager = UIScreenManager.GetInstance();
            MapTests.ToMap();
            MapTests.TouchOnMap("BarnI");
            Assert.True(GameHost.Click("PlayButton"));
            GameHost.Wait(4.0f);
            Assert.Equal("Barn", Application.loadedLevelName);
            Assert.Equal("Dialog_PerkSelect", manager.GetCurrentScreen().GetName());
            // Only active panels of the Perk type, in the order FindObjectsOfType returns them,
            // which the next line expects to match the two names given.
            PerkPanel[] panels = System.Array.FindAll(Object.FindObjectsOfType<PerkPanel>(), p => p.gameObject.activeInHierarchy && p.m_PerkPanelType == PerkPanelType.Perk);
            Assert.Equal(new[] { "能量饮料", "手雷" }, System.Array.ConvertAll(panels, p => p.NameLabel.text));

            GameDataPerk drinks = data.GetPerkData().GetPerk(EPerk.EnergyDrinks);
            int cash = player.GetCurrentCurrency(ECurrencyType.Cash);
            // Buying takes the perk's price in cash; selecting it makes it the one selected perk,
            // shows its deselect button and disables the second panel's select button.
            Assert.True(GameHost.Click(panels[0].transform.Find("BuyButton").gameObject));
            Assert.Equal(cash - drinks.GetPrice(), player.GetCurrentCurrency(ECurrencyType.Cash));
            Assert.True(GameHost.Click(panels[0].SelectButton));
            Assert.True(drinks.IsSelected());
            Assert.Equal(1, data.GetPerkData().GetNumSelected());
            Assert.True(panels[0].DeselectButton.activeSelf);
            Assert.False(panels[1].SelectButton.GetComponent<UIScreenButton>().isEnabled);

            // the blessing: a random boost to the weapon, bought for cash, that the start applies
            cash = player.GetCurrentCurrency(ECurrencyType.Cash);
            PerkPanel blessing = UIScreen_Dialog_PerkSelect.GetInstance().BlessPricePanel;
            Assert.True(GameHost.Click("BlessButton"));
            // The blessing costs 100 cash, its text is the type name followed by the strength and
            // a percent sign, and the strength lies between 5 and 14 inclusive.
            Assert.Equal(cash - 100, player.GetCurrentCurrency(ECurrencyType.Cash));
            Assert.Equal(blessing.m_TypeName + blessing.m_StrengthNum + "%", blessing.blessingText.text);
            Assert.InRange(blessing.m_StrengthNum, 5.0f, 14.0f);

            // the start equips the chosen perk for the mission
            Assert.True(GameHost.Click("LetsGoButton"));
            GameHost.Wait(1.0f);
            // After LetsGo the chosen perk has an equipped quantity while the unchosen grenades
            // have none.
            Assert.True(drinks.GetEquippedQuantity() > 0);
            Assert.Equal(0, data.GetPerkData().GetPerk(EPerk.Grenades).GetEquippedQuantity());
        }
    }
}
