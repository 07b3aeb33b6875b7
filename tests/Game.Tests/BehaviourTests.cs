/*
 * Boots the game to its front end through TestGame and GameHost, then checks how its components
 * behave: quality and frame-rate choice by device, effect pooling, UI animation and anchoring,
 * file save and load, level pools and props, and a festive swap that depends on dates. Each public
 * fact passes one or more static bodies to Fresh.Run. Each body boots its own game inside a using
 * block, so the game is disposed when the checks end. Bodies advance game time only with
 * GameHost.Wait and find scene objects by hierarchy path, so expected values come from the same
 * clocks the components read.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BehaviourTests
{
    [Fact]
    public void TheDevicesFiguresChooseItsQualityLevelsAndFrameRate()
    {
        // The two device cases run as separate Fresh.Run calls, so each one sets the processor
        // count before its own boot reads it.
        Fresh.Run(DualCore);
        Fresh.Run(EightCores);
    }

    /// <summary>
    /// With two processors the CPU level is Medium, the GPU level stays High, the frame target is
    /// 30 and the hi-spec debug objects stay active.
    /// </summary>
    static void DualCore()
    {
        // Set before TestGame boots, because the levels are chosen during start-up.
        SystemInfo.processorCount = 2;
        using (TestGame game = TestGame.AtFrontEnd())
        {
            Assert.Equal(PerformanceManager.EPerformanceLevel.Medium, PerformanceManager.GetCPUPerfLevel());
            Assert.Equal(PerformanceManager.EPerformanceLevel.High, PerformanceManager.GetGPUPerfLevel());
            Assert.True(game.Logged("Target FPS: 30"));
            Assert.True(GameObject.Find("[SceneDebug]/PerformanceTest/HiSpecObjs").activeSelf);
        }
    }

    /// <summary>
    /// Eight processors raise the CPU level to Highest and the frame target to 60.
    /// </summary>
    static void EightCores()
    {
        SystemInfo.processorCount = 8;
        using (TestGame game = TestGame.AtFrontEnd())
        {
            Assert.Equal(PerformanceManager.EPerformanceLevel.Highest, PerformanceManager.GetCPUPerfLevel());
            Assert.True(game.Logged("Target FPS: 60"));
        }
    }

    [Fact]
    public void APooledEffectReturnsToItsPoolWhenItHasPlayedAndIsUsedAgain()
    {
        Fresh.Run(Pool);
    }

    /// <summary>
    /// Follows one pooled impact from its pool into the scene and back, checks that it is reused,
    /// and checks that a second initialisation removes the old pool root.
    /// </summary>
    static void Pool()
    {
        using (TestGame.AtFrontEnd())
        {
            // as a level's Gameplay does when it starts
            PTPoolManager.Init();
            GlobalWeaponEffects.InitPools();
            Transform pool = GameObject.Find("[PoolManager]").transform.Find("Pool [BulletImpact_Standard]");
            // InitPools fills the standard bullet impact pool with five instances.
            Assert.Equal(5, pool.childCount);

            GameObject impact = GlobalWeaponEffects.Instantiate("BulletImpact_Standard", Vector3.one, Quaternion.identity);
            Assert.True(impact.activeInHierarchy);
            Assert.True(impact.GetComponent<AudioSource>().isPlaying);
            // Taking one out leaves four under the pool.
            Assert.Equal(4, pool.childCount);
            // Half a second in, the impact is still active; by 1.5 s it has been parented back
            // under its pool and deactivated.
            GameHost.Wait(0.5f);
            Assert.True(impact.activeSelf);
            GameHost.Wait(1.0f);
            Assert.Same(pool, impact.transform.parent);
            Assert.False(impact.activeSelf);

            GameObject[] next = new GameObject[5];
            for (int i = 0; i < next.Length; i++)
            {
                next[i] = GlobalWeaponEffects.Instantiate("BulletImpact_Standard", Vector3.zero, Quaternion.identity);
            }
            // Five requests empty a pool of five, so the impact that came back must be among them.
            Assert.Contains(impact, next);
            // Every name ends in an instance index from 0 to 4, matching the five instances the
            // pool was filled with.
            Assert.All(next, go => Assert.Matches(@"\[Inst #[0-4]\]$", go.name));

            // a new start takes the old root away
            GameObject root = GameObject.Find("[PoolManager]");
            // A second Init must destroy the root found just before it; the short wait lets the
            // destruction take effect.
            PTPoolManager.Init();
            GameHost.Wait(0.1f);
            // Compared with == rather than Assert.Null, because a destroyed Unity object is still
            // a live C# reference that only Unity's equality treats as null.
            Assert.True(root == null);
        }
    }

    [Fact]
    public void TheMapsGlowPulsesWithTimeAndTheBuyIconTakesItsButtonsColour()
    {
        Fresh.Run(GlowAndColour);
    }

    /// <summary>
    /// Checks the map glow's alpha against a sine of real time, and checks the buy icon's colour
    /// before and after the info bar is shown.
    /// </summary>
    static void GlowAndColour()
    {
        using (TestGame.AtFrontEnd())
        {
            MapTests.ToMap();
            UISprite glow = GameObject.Find("[MapScene]/ChallengeMap/Origin/FarmII/NewFeatureGlow").GetComponent<UISprite>();
            for (int i = 0; i < 3; i++)
            {
                GameHost.Wait(0.2f);
                // The glow repeats every second of real time, so its phase is the fractional part
                // of realtimeSinceStartup.
                float phase = Time.realtimeSinceStartup % 1.0f;
                // The sine is shifted back a quarter turn and mapped to 0..1, so phase 0 gives
                // alpha 0, phase 0.25 gives 0.5 and phase 0.5 gives 1, checked to three decimals.
                Assert.Equal((Mathf.Sin(phase * 2.0f * Mathf.PI - Mathf.PI / 2.0f) + 1.0f) / 2.0f, glow.alpha, 3);
            }

            PTGlobalInfoBar infoBar = PTGlobalInfoBar.GetInstance();
            UISprite icon = infoBar.m_BuyButton.transform.Find("Icon").GetComponent<UISprite>();
            // Before the bar is shown, the icon has the button's disabled colour; after Show and
            // half a second, it turns white.
            Assert.Equal(infoBar.m_BuyButton.disabledColor, icon.color);
            infoBar.Show(true, true);
            GameHost.Wait(0.5f);
            Assert.Equal(Color.white, icon.color);
        }
    }

    [Fact]
    public void TheInfoBarKeepsToTheScreensEdgesAndItsEnergyBarLightsItsFill()
    {
        Fresh.Run(Anchors);
    }

    /// <summary>
    /// Checks that the info bar's buttons follow the screen's sides across aspect ratios, and that
    /// the energy bar shades its segments by the selected mission's cost.
    /// </summary>
    static void Anchors()
    {
        using (TestGame.AtFrontEnd())
        {
            MapTests.ToMap();
            PTGlobalInfoBar infoBar = PTGlobalInfoBar.GetInstance();
            // At the boot screen size, the back button sits 568 units left of centre, to one
            // decimal.
            Assert.Equal(-568.0f, infoBar.m_BackButton.transform.localPosition.x, 1);

            // a 4:3 tablet: the UI is 768 high, so 1024 wide
            Screen.width = 1024;
            Screen.height = 768;
            GameHost.Wait(0.1f);
            // With 768 UI units of height, 4:3 gives 1024 units of width, so the buttons sit at
            // half of that on either side.
            Assert.Equal(-512.0f, infoBar.m_BackButton.transform.localPosition.x, 1);
            Assert.Equal(512.0f, infoBar.m_BuyButton.transform.localPosition.x, 1);

            // wider than 16:9: the picture is letterboxed to 16:9 and the bar keeps within it
            Screen.width = 2436;
            Screen.height = 1125;
            GameHost.Wait(0.1f);
            // 640 × 16 / 9 / 2 is about 568.9, so the back button stays at the 16:9 edge, checked
            // to whole units; the resize manager's camera is also enabled.
            Assert.Equal(-640.0f * 16.0f / 9.0f / 2.0f, infoBar.m_BackButton.transform.localPosition.x, 0);
            Assert.True(GameObject.Find("[Global]/ScreenResizeManager").GetComponent<Camera>().enabled);

            // a mission's details light its energy cost as available, out of the energy there is
            Assert.True(GameHost.Click("BarnI"));
            GameHost.Wait(0.5f);
            // Energy and cost are read from game data, so the check holds whatever the save
            // contains.
            int energy = GameData.GetInstance().GetEnergy().GetCurrentEnergy();
            int cost = GameData.GetInstance().FindChallengeByID("BarnI").GetEnergyCost();
            PTUISegmentedStaminaBar bar = infoBar.m_EnergyBar;
            Assert.Equal(energy, bar.fillAmount);
            // Each segment owns 36 UV entries, and the first entry's u picks one of three sprites
            // as u = sprite / 3.
            Assert.Equal(bar.numSegments * 36, bar.geometry.uvs.size);
            for (int segment = 0; segment < bar.numSegments; segment++)
            {
                // Segments below energy minus cost use sprite 0, the segments the mission would
                // spend use sprite 2, and the rest use sprite 1; with energy 5 and cost 2,
                // segments 0–2 give 0, 3–4 give 2/3, and 5 onward give 1/3.
                float sprite = segment < energy - cost ? 0.0f : segment < energy ? 2.0f : 1.0f;
                Assert.Equal(sprite / 3.0f, bar.geometry.uvs[segment * 36].x, 3);
            }
        }
    }

    [Fact]
    public void PTFileTestSavesItsFileAndReadsItBack()
    {
        Fresh.Run(FileTest);
    }

    /// <summary>
    /// Runs each PTFileTest case in turn by setting its fields and raising RunTest, then checks the
    /// decoded text and the file location.
    /// </summary>
    static void FileTest()
    {
        using (TestGame.AtFrontEnd())
        {
            PTFileTest fileTest = GameObject.Find("[SceneDebug]/PTFileTest").GetComponent<PTFileTest>();
            foreach (PTFileTest.TestCases testCase in Enum.GetValues(typeof(PTFileTest.TestCases)))
            {
                fileTest.testCase = testCase;
                fileTest.fileName = "Testing" + testCase;
                // Reset so that a case which never decodes cannot pass on the previous case's
                // content.
                fileTest.DecodedContent = "NOT SET";
                fileTest.RunTest = true;
                GameHost.Wait(0.1f);
                // the memory stream case reads back its first line
                string expected = testCase == PTFileTest.TestCases.FileSaveAndLoadAsMemoryStream ? "Testing" : fileTest.fileContent;
                Assert.Equal(expected, fileTest.DecodedContent);
                // Files land directly in the persistent data path under the given name.
                Assert.Equal(Path.Combine(Application.persistentDataPath, fileTest.fileName), fileTest.FileLocation);
                // The raw file on disk must not hold the text helloworld in plain form.
                Assert.DoesNotContain("helloworld", File.ReadAllText(fileTest.FileLocation));
            }
        }
    }

    [Fact]
    public void ALevelPoolsItsEffectsAndEachZombieComesOutOfItsPoolInASwappedSkinAndShirt()
    {
        Fresh.Run(LevelPools);
    }

    /// <summary>
    /// Starts the first mission, then checks its effect pools, the life of one spawn dust object
    /// and the materials a zombie wears.
    /// </summary>
    static void LevelPools()
    {
        using (TestGame.AtFrontEnd())
        {
            MissionTests.StartFirstMission();
            // the weapon effect manager's impacts and the prefab list's dust are pooled as the level starts
            Transform pools = GameObject.Find("[PoolManager]").transform;
            // Here there are ten standard impacts, against five from InitPools alone in Pool, plus
            // five head-pop effects.
            Assert.Equal(10, pools.Find("Pool [BulletImpact_Standard]").childCount);
            Assert.Equal(5, pools.Find("Pool [ZombieImpact_HeadPop]").childCount);

            // a spawner's dust plays while its particles and sound last, then goes back to its pool
            GameObject dust = null;
            // Polls up to 100 times at 0.05 s, about five seconds of game time, until some spawn
            // animation's Thud audio is playing.
            for (int i = 0; i < 100 && dust == null; i++)
            {
                GameHost.Wait(0.05f);
                foreach (PTPoolableSpawnAnim spawned in UnityEngine.Object.FindObjectsOfType<PTPoolableSpawnAnim>())
                {
                    dust = spawned.transform.Find("Thud").GetComponent<AudioSource>().isPlaying ? spawned.gameObject : dust;
                }
            }
            Assert.NotNull(dust);
            // While it plays, the dust sits at the scene root, outside any pool.
            Assert.Null(dust.transform.parent);
            GameHost.Wait(0.5f);
            Assert.True(dust.activeSelf);
            // Still active at 0.5 s, it is back in the SpawnDust pool and inactive by 1.2 s.
            GameHost.Wait(0.7f);
            Assert.False(dust.activeSelf);
            Assert.Same(pools.Find("Pool [SpawnDust]"), dust.transform.parent);

            // each zombie wears one of the skins of the list's swaps and one of the shirts
            PTShootableWaypointedCharacter zombie = UnityEngine.Object.FindObjectOfType<PTShootableWaypointedCharacter>();
            Material[] body = zombie.transform.Find("Body").GetComponent<Renderer>().sharedMaterials;
            // The first body material's texture must be one of the three farmer skins, and the
            // second material must be one of the swapper's target materials.
            Assert.Matches("^ZombieFarmer_Skin[123]$", body[0].mainTexture.name);
            Assert.Contains(body[1], zombie.GetComponent<PTMaterialSwapper>().m_TargetMaterials);
        }
    }

    [Fact]
    public void TheLevelsPropsMoveAndRecolourWithTheTimePassedAndItsRoosterCallsAsThePlayerComesIn()
    {
        Fresh.Run(LevelProps);
    }

    /// <summary>
    /// Enters the barn mission from the map, then checks the rooster call during the intro and the
    /// props' motion and colour once play begins.
    /// </summary>
    static void LevelProps()
    {
        using (TestGame.AtFrontEnd())
        {
            MapTests.ToMap();
            Assert.True(GameHost.Click("BarnI"));
            GameHost.Wait(1.0f);
            Assert.True(GameHost.Click("PlayButton"));
            // The rooster call is checked 2.6 s after Play, before LetsGo is pressed.
            GameHost.Wait(2.6f);
            Assert.True(GameObject.Find("[Environment]/RoosterCall").GetComponent<AudioSource>().isPlaying);
            GameHost.Wait(1.4f);
            Assert.True(GameHost.Click("LetsGoButton"));
            GameHost.Wait(0.5f);

            Transform windmill = GameObject.Find("[Environment]/Windmill").transform;
            Transform blades = windmill.Find("Blades");
            GameObject flock = GameObject.Find("[Environment]/Crows").transform.Find("CrowFlock").gameObject;
            // The crow flock is inactive just after play begins and active three seconds later.
            Assert.False(flock.activeSelf);
            float turned = windmill.localRotation.eulerAngles.y;
            float spun = blades.localRotation.eulerAngles.z;
            float time = Time.time;
            GameHost.Wait(3.0f);
            // The windmill yaws 5 degrees and its blades spin 45 degrees per second of game time;
            // over three seconds that is 15 and 135 degrees from the start, wrapped at 360.
            Assert.Equal((turned + 5.0f * (Time.time - time)) % 360.0f, windmill.localRotation.eulerAngles.y, 1);
            Assert.Equal((spun + 45.0f * (Time.time - time)) % 360.0f, blades.localRotation.eulerAngles.z, 0.5f);
            Assert.True(flock.activeSelf);

            Renderer beacon = GameObject.Find("[Environment]/Beacon").GetComponent<Renderer>();
            PulseColor pulse = beacon.GetComponent<PulseColor>();
            // The beacon colour is recomputed from level time, the pulse rate and the two colours,
            // and only red and green are compared.
            Color expected = Color.Lerp(pulse.Col1, pulse.Col2, Mathf.Sin(Time.timeSinceLevelLoad * pulse.Rate * Mathf.PI) + 0.5f);
            Assert.Equal(expected.r, beacon.material.color.r, 3);
            Assert.Equal(expected.g, beacon.material.color.g, 3);
            Assert.InRange(beacon.material.Floats["_FlashAmount"], 0.0f, 1.0f);
            // The chimney smoke takes the scene's ambient light colour.
            Assert.Equal(RenderSettings.ambientLight, GameObject.Find("[Environment]/ChimneySmoke").GetComponent<Renderer>().material.color);
        }
    }

    [Fact]
    public void AFestiveEventOnInTheSettingsAndInItsDatesSwapsTheLevelsScarecrowForItsOwn()
    {
        // A new data folder for each run keeps this settings file apart from other tests' data; it
        // reaches the game through GAME_DATA_PATH.
        string path = Path.Combine(Path.GetTempPath(), "gunfinger-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", path);
        string day = "yyyy-MM-dd";
        // The start and end dates are yesterday and two days ahead in UTC, so today falls inside
        // the festive window.
        File.WriteAllText(Path.Combine(path, "ServerSettings.txt"), "[ { \"setting\": \"Festive.Christmas.Enabled\", \"value\": true },"
            + " { \"setting\": \"Festive.Christmas.StartDate\", \"value\": \"" + DateTime.UtcNow.AddDays(-1).ToString(day) + "\" },"
            + " { \"setting\": \"Festive.Christmas.EndDate\", \"value\": \"" + DateTime.UtcNow.AddDays(2).ToString(day) + "\" } ]");
        try
        {
            Fresh.Run(Festive);
        }
        finally
        {
            // Deleted in finally, so the folder is removed even when the game run fails.
            Directory.Delete(path, true);
        }
    }

    static void Festive()
    {
        // The boot reads this file as cached settings, but the event only counts as in progress
        // once a mission has started.
        using (TestGame game = TestGame.AtFrontEnd(true))
        {
            Assert.True(game.Logged("Loading cached settings: ServerSettings.txt"));
            Assert.False(FestiveEventManager.IsFestiveEventInProgress());
            MissionTests.StartFirstMission();
            Assert.True(FestiveEventManager.IsFestiveEventInProgress());
            // Starting the mission replaces the level's Scarecrow with a clone of the Christmas
            // scarecrow.
            Assert.Null(GameObject.Find("[Environment]/Scarecrow"));
            Assert.NotNull(GameObject.Find("[Environment]/Scarecrow_Christmas(Clone)"));
        }
    }
}
