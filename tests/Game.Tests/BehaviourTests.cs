using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BehaviourTests
{
    [Fact]
    public void TheDevicesFiguresChooseItsQualityLevelsAndFrameRate()
    {
        Fresh.Run(DualCore);
        Fresh.Run(EightCores);
    }

    static void DualCore()
    {
        SystemInfo.processorCount = 2;
        using (TestGame game = TestGame.AtFrontEnd())
        {
            Assert.Equal(PerformanceManager.EPerformanceLevel.Medium, PerformanceManager.GetCPUPerfLevel());
            Assert.Equal(PerformanceManager.EPerformanceLevel.High, PerformanceManager.GetGPUPerfLevel());
            Assert.True(game.Logged("Target FPS: 30"));
            Assert.True(GameObject.Find("[SceneDebug]/PerformanceTest/HiSpecObjs").activeSelf);
        }
    }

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

    static void Pool()
    {
        using (TestGame.AtFrontEnd())
        {
            // as a level's Gameplay does when it starts
            PTPoolManager.Init();
            GlobalWeaponEffects.InitPools();
            Transform pool = GameObject.Find("[PoolManager]").transform.Find("Pool [BulletImpact_Standard]");
            Assert.Equal(5, pool.childCount);

            GameObject impact = GlobalWeaponEffects.Instantiate("BulletImpact_Standard", Vector3.one, Quaternion.identity);
            Assert.True(impact.activeInHierarchy);
            Assert.True(impact.GetComponent<AudioSource>().isPlaying);
            Assert.Equal(4, pool.childCount);
            GameHost.Wait(1.5f);
            Assert.Same(pool, impact.transform.parent);
            Assert.False(impact.activeSelf);

            GameObject[] next = new GameObject[5];
            for (int i = 0; i < next.Length; i++)
            {
                next[i] = GlobalWeaponEffects.Instantiate("BulletImpact_Standard", Vector3.zero, Quaternion.identity);
            }
            Assert.Contains(impact, next);
            Assert.All(next, go => Assert.Matches(@"\[Inst #[0-4]\]$", go.name));
        }
    }

    [Fact]
    public void TheMapsGlowPulsesWithTimeAndTheBuyIconTakesItsButtonsColour()
    {
        Fresh.Run(GlowAndColour);
    }

    static void GlowAndColour()
    {
        using (TestGame.AtFrontEnd())
        {
            MapTests.ToMap();
            UISprite glow = GameObject.Find("[MapScene]/ChallengeMap/Origin/FarmII/NewFeatureGlow").GetComponent<UISprite>();
            for (int i = 0; i < 3; i++)
            {
                GameHost.Wait(0.2f);
                float phase = Time.realtimeSinceStartup % 1.0f;
                Assert.Equal((Mathf.Sin(phase * 2.0f * Mathf.PI - Mathf.PI / 2.0f) + 1.0f) / 2.0f, glow.alpha, 3);
            }

            PTGlobalInfoBar infoBar = PTGlobalInfoBar.GetInstance();
            UISprite icon = infoBar.m_BuyButton.transform.Find("Icon").GetComponent<UISprite>();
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

    static void Anchors()
    {
        using (TestGame.AtFrontEnd())
        {
            MapTests.ToMap();
            PTGlobalInfoBar infoBar = PTGlobalInfoBar.GetInstance();
            Assert.Equal(-568.0f, infoBar.m_BackButton.transform.localPosition.x, 1);

            // a 4:3 tablet: the UI is 768 high, so 1024 wide
            Screen.width = 1024;
            Screen.height = 768;
            GameHost.Wait(0.1f);
            Assert.Equal(-512.0f, infoBar.m_BackButton.transform.localPosition.x, 1);
            Assert.Equal(512.0f, infoBar.m_BuyButton.transform.localPosition.x, 1);

            // wider than 16:9: the picture is letterboxed to 16:9 and the bar keeps within it
            Screen.width = 2436;
            Screen.height = 1125;
            GameHost.Wait(0.1f);
            Assert.Equal(-640.0f * 16.0f / 9.0f / 2.0f, infoBar.m_BackButton.transform.localPosition.x, 0);
            Assert.True(GameObject.Find("[Global]/ScreenResizeManager").GetComponent<Camera>().enabled);

            // a mission's details light its energy cost as available, out of the energy there is
            Assert.True(GameHost.Click("BarnI"));
            GameHost.Wait(0.5f);
            int energy = GameData.GetInstance().GetEnergy().GetCurrentEnergy();
            int cost = GameData.GetInstance().FindChallengeByID("BarnI").GetEnergyCost();
            PTUISegmentedStaminaBar bar = infoBar.m_EnergyBar;
            Assert.Equal(energy, bar.fillAmount);
            Assert.Equal(bar.numSegments * 36, bar.geometry.uvs.size);
            for (int segment = 0; segment < bar.numSegments; segment++)
            {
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

    static void FileTest()
    {
        using (TestGame.AtFrontEnd())
        {
            PTFileTest fileTest = GameObject.Find("[SceneDebug]/PTFileTest").GetComponent<PTFileTest>();
            foreach (PTFileTest.TestCases testCase in Enum.GetValues(typeof(PTFileTest.TestCases)))
            {
                fileTest.testCase = testCase;
                fileTest.fileName = "Testing" + testCase;
                fileTest.DecodedContent = "NOT SET";
                fileTest.RunTest = true;
                GameHost.Wait(0.1f);
                // the memory stream case reads back its first line
                string expected = testCase == PTFileTest.TestCases.FileSaveAndLoadAsMemoryStream ? "Testing" : fileTest.fileContent;
                Assert.Equal(expected, fileTest.DecodedContent);
                Assert.Equal(Path.Combine(Application.persistentDataPath, fileTest.fileName), fileTest.FileLocation);
                Assert.DoesNotContain("helloworld", File.ReadAllText(fileTest.FileLocation));
            }
        }
    }
}
