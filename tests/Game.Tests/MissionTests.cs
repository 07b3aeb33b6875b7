/*
 * Plays the first challenge, BarnI, as a player would and checks scoring, how a zombie walks and
 * attacks, and the failed screen's outcomes: death, a zombie getting past, revive for gold, and
 * retry and exit. The internal helpers are shared with HUDTests: they start the mission, turn the
 * printout's zombie lines into screen targets sorted by distance, and keep shooting the nearest
 * head while a condition holds. They also poll until a named screen takes input. Game state is
 * read straight from the singletons (ScoreData, Gameplay, GameData, UIScreenManager). Every test
 * runs through Fresh.Run in a TestGame started at the front end.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// A story mission played as a player would: started from the map, zombies shot where the screen printout shows
// them, the reload swiped, and the failed screen's buttons pressed.
public class MissionTests
{
    /// <summary>
    /// One printed zombie: Body and Head are screen points used as touch targets, Distance is the
    /// printed metres used for sorting, HP the printed hit points.
    /// </summary>
    internal sealed class Zombie
    {
        public Vector2 Body;
        public Vector2 Head;
        public float Distance;
        public int HP;
    }

    internal static UIScreenManager Manager
    {
        get { return UIScreenManager.GetInstance(); }
    }

    internal static string Current()
    {
        // Null while the manager is inactive or has no screen, which is the state during play and
        // what ClearStage takes as still playing.
        return Manager.IsActive() && Manager.GetCurrentScreen() != null ? Manager.GetCurrentScreen().GetName() : null;
    }

    internal static int Stage()
    {
        return Gameplay.GetInstance().GetGameMode().GetCurrentStage();
    }

    static int Gold()
    {
        return GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold);
    }

    // from the main menu to the map, the first mission's details and its start, into the level's perk choice
    internal static void ToPerkChoice()
    {
        GameHost.Click("Play");
        for (int i = 0; i < 10 && Current() != "ChallengeMap"; i++)
        {
            GameHost.Wait(1.0f);
            GameHost.Click("IgnoreButton");
        }
        GameHost.Wait(2.0f);
        // The BarnI pin is clicked by name, then Play, with four seconds for the Barn level to
        // load into the perk choice.
        Assert.True(GameHost.Click("BarnI"));
        GameHost.Wait(1.0f);
        Assert.True(GameHost.Click("PlayButton"));
        GameHost.Wait(4.0f);
        Assert.Equal("Barn", Application.loadedLevelName);
        Assert.Equal("Dialog_PerkSelect", Current());
    }

    internal static void StartFirstMission()
    {
        ToPerkChoice();
        Assert.True(GameHost.Click("LetsGoButton"));
        GameHost.Wait(3.0f);
    }

    // the zombies that the screen printout shows, nearest first
    internal static List<Zombie> Zombies()
    {
        List<Zombie> zombies = new List<Zombie>();
        // Captures body x and y, head x and y, the distance and the hit points; e.g. "zombie 3 at
        // 512 300 (head 510 380), 12.5 m away, 25 HP" gives Body (512, 300), Head (510, 380),
        // Distance 12.5 and HP 25.
        Regex line = new Regex(@"zombie .* at (-?\d+) (-?\d+) \(head (-?\d+) (-?\d+)\), (-?[\d.]+) m away, (\d+) HP");
        foreach (Match m in line.Matches(GameHost.Screen()))
        {
            Zombie z = new Zombie();
            z.Body = new Vector2(F(m.Groups[1].Value), F(m.Groups[2].Value));
            z.Head = new Vector2(F(m.Groups[3].Value), F(m.Groups[4].Value));
            z.Distance = F(m.Groups[5].Value);
            z.HP = int.Parse(m.Groups[6].Value);
            zombies.Add(z);
        }
        // Ascending distance, so index 0 is the nearest zombie.
        zombies.Sort((a, b) => a.Distance.CompareTo(b.Distance));
        return zombies;
    }

    static float F(string s)
    {
        // Invariant culture, so "12.5" parses the same whatever the machine's locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    internal static void Shoot(Vector2 point)
    {
        GameHost.Touch(point, point, 0);
        // The 0.3 s wait after each tap lets the hit register before the score or hit points are
        // read.
        GameHost.Wait(0.3f);
    }

    internal static Zombie WaitForZombie()
    {
        // Up to 20 × 0.5 s = 10 s; Assert.Fail throws, so the null return is never reached.
        for (int i = 0; i < 20; i++)
        {
            List<Zombie> zombies = Zombies();
            if (zombies.Count > 0)
            {
                return zombies[0];
            }
            GameHost.Wait(0.5f);
        }
        Assert.Fail("no zombie came");
        return null;
    }

    // head shots at the nearest zombie while the stage lasts; a reload swiped on the bottom left when none is up
    internal static void ClearStage(int stage)
    {
        // Stops when the stage number changes or any screen, such as results or failed, becomes
        // current.
        ShootWhile(() => Stage() == stage && Current() == null);
    }

    internal static void ShootWhile(System.Func<bool> condition)
    {
        // At most 300 rounds: a shot takes 0.3 s of game time and an idle round 1 s, so the loop
        // runs between about 90 s and 300 s.
        for (int i = 0; i < 300 && condition(); i++)
        {
            List<Zombie> zombies = Zombies();
            if (zombies.Count > 0)
            {
                Shoot(zombies[0].Head);
                continue;
            }
            if (!Gameplay.GetInstance().GetPlayer().GetWeapon().IsFullyLoaded())
            {
                // With no zombie in view and the weapon not full, a swipe from (60, 50) to (300,
                // 50) reloads.
                GameHost.Touch(new Vector2(60.0f, 50.0f), new Vector2(300.0f, 50.0f), 10);
            }
            GameHost.Wait(1.0f);
        }
    }

    // until the screen has come in and its buttons take touches
    internal static void WaitForScreen(string screen)
    {
        // Up to 120 × 0.5 s = 60 s; once Current equals the named screen, GetCurrentScreen is not
        // null, so CanProcessInput is safe to call.
        for (int i = 0; i < 120 && (Current() != screen || !Manager.GetCurrentScreen().CanProcessInput()); i++)
        {
            GameHost.Wait(0.5f);
        }
        Assert.Equal(screen, Current());
        // The short wait after arrival comes before the caller's first click on the screen.
        GameHost.Wait(0.1f);
    }

    [Fact]
    public void KillingEveryWaveEndsTheMissionInSuccessWithItsScore()
    {
        Fresh.Run(Success);
    }

    static void Success()
    {
        using (TestGame game = TestGame.AtFrontEnd())
        {
            GameDataChallenge challenge = GameData.GetInstance().FindChallengeByID("BarnI");
            int cash = GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash);
            StartFirstMission();
            // The printout's play line at the start: first of two stages, two hit points, score 0.
            Assert.Contains("play: stage 1/2, hit points 2, score 0", GameHost.Screen());
            ClearStage(0);
            Assert.Equal(1, Stage());
            ClearStage(1);
            WaitForScreen("ChallengeResults");

            ChallengeResultsData results = ScoreData.GetInstance().GetOverallResults();
            int mission = ScoreData.GetInstance().GetTotalScore();
            Assert.True(game.Logged("ScoreData: success"));
            // six head shot kills, and what a shot through a body on the ground may add (an overkill)
            Assert.True(mission >= 6 * 150, "mission score " + mission);
            Assert.True(results.m_iAccuracyBonus > 0 && results.m_iTimeBonus > 0);
            // The total is the mission score plus the accuracy and time bonuses, and it and the
            // stars become the challenge's best, with the total reward credited as cash.
            Assert.Equal(mission + results.m_iAccuracyBonus + results.m_iTimeBonus, results.m_iTotalScore);
            Assert.Equal(results.m_iTotalScore, challenge.GetBestScore());
            Assert.True(results.m_iNumStars >= 1);
            Assert.Equal(results.m_iNumStars, challenge.GetBestStars());
            Assert.Equal(cash + results.m_iTotalReward, GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash));

            // back on the map, the mission's details show its best score
            Assert.True(GameHost.Click("ContinueButton"));
            // Fifteen seconds of dismissing whatever OK or Close dialogs the map shows on return.
            for (int i = 0; i < 15; i++)
            {
                GameHost.Wait(1.0f);
                GameHost.Click("OkButton");
                GameHost.Click("CloseButton");
            }
            Assert.True(GameHost.Click("BarnI"));
            GameHost.Wait(1.0f);
            Assert.Equal("ChallengeDetails", Current());
            Assert.Contains(string.Format("{0:#,0}", results.m_iTotalScore), GameHost.Screen());
        }
    }

    [Fact]
    public void AHeadShotScoresMoreThanABodyShotAndAMissScoresNothing()
    {
        Fresh.Run(Shots);
    }

    static void Shots()
    {
        using (TestGame.AtFrontEnd())
        {
            StartFirstMission();
            ScoreData score = ScoreData.GetInstance();
            Zombie zombie = WaitForZombie();
            // A tap at the head's x but at y 620, which the test expects to miss: the score stays
            // 0 and the nearest zombie still has 25 HP.
            Shoot(new Vector2(zombie.Head.x, 620.0f));
            Assert.Equal(0, score.GetTotalScore());
            Assert.Equal(25, WaitForZombie().HP);

            // Body shots until the score first moves, then head shots until it moves again; the
            // first rise must be 100 and the second 150.
            for (int i = 0; i < 8 && score.GetTotalScore() == 0; i++)
            {
                Shoot(WaitForZombie().Body);
            }
            int body = score.GetTotalScore();
            for (int i = 0; i < 8 && score.GetTotalScore() == body; i++)
            {
                Shoot(WaitForZombie().Head);
            }
            int head = score.GetTotalScore() - body;
            Assert.Equal(100, body);
            Assert.Equal(150, head);
        }
    }

    [Fact]
    public void AZombieWalksItsWaypointsHurtsThePlayerAndDiesWhenShotEnough()
    {
        Fresh.Run(ZombieWalksAndDies);
    }

    static void ZombieWalksAndDies()
    {
        using (TestGame.AtFrontEnd())
        {
            StartFirstMission();
            ScoreData score = ScoreData.GetInstance();
            PTShootableWaypointedCharacter zombie = null;
            // Polls for up to ten seconds until a zombie object exists.
            for (int i = 0; i < 20 && zombie == null; i++)
            {
                GameHost.Wait(0.5f);
                zombie = Object.FindObjectOfType<PTShootableWaypointedCharacter>();
            }
            Assert.NotNull(zombie);
            Transform player = Gameplay.GetInstance().GetPlayer().GetPlayerPositionObject().transform;
            float start = (zombie.transform.position - player.position).magnitude;

            // it walks from its spawner to the waypoint near the player, then to the player, and hurts the player
            GameHost.Wait(5.0f);
            // After five seconds it must be more than a metre closer to the player than where it
            // started.
            Assert.True((zombie.transform.position - player.position).magnitude < start - 1.0f);
            for (int i = 0; i < 300 && score.GetHitpoints() == 2; i++)
            {
                GameHost.Wait(0.1f);
            }
            Assert.Equal(1, score.GetHitpoints());
            Vector3 toPlayer = zombie.transform.position - player.position;
            // Height is dropped so that only the horizontal gap counts, and it must be under 1.5
            // when the zombie has taken a hit point.
            toPlayer.y = 0.0f;
            Assert.True(toPlayer.magnitude < 1.5f, "attacks from " + toPlayer.magnitude);

            // shot until its hit points are gone, it dies
            Camera camera = Gameplay.GetInstance().GetCamera();
            float hp = zombie.GetHP();
            for (int i = 0; i < 8 && zombie.IsAlive(); i++)
            {
                // The head bone is projected through the gameplay camera, and each tap must lower
                // the HP at once, before any wait.
                Vector3 head = camera.WorldToScreenPoint(zombie.transform.Find("Hips/Spine1/Head").position);
                GameHost.Touch(head, head, 0);
                Assert.True(zombie.GetHP() < hp);
                hp = zombie.GetHP();
            }
            Assert.False(zombie.IsAlive());
            // Its HP ends at exactly 0, and the player still has hit points left.
            Assert.Equal(0.0f, zombie.GetHP());
            Assert.True(score.GetHitpoints() > 0);
        }
    }

    [Fact]
    public void HitPointsGoneOpenTheFailedScreenAndReviveForGoldRestoresThem()
    {
        Fresh.Run(FailAndRevive);
    }

    static void FailAndRevive()
    {
        using (TestGame game = TestGame.AtFrontEnd())
        {
            StartFirstMission();
            // Shooting only through the first stage and then stopping lets the second stage's
            // zombies take both hit points.
            ClearStage(0);
            WaitForScreen("ChallengeFailed");
            Assert.Equal(0, ScoreData.GetInstance().GetHitpoints());
            Assert.Equal(1, Stage());
            Assert.Contains(Text.Get("STR_FAILURE_PLAYERDEAD").ToUpper(), GameHost.Screen());
            // The button group without revive is absent, so revive is offered on the failed
            // screen.
            Assert.Null(GameObject.Find("m_ButtonsWithoutRevive"));

            int gold = Gold();
            int cost = GameData.GetInstance().GetPlayerData().GetReviveGoldCost();
            // Revive takes its gold cost, logs a restart and returns to stage 1 with two hit
            // points, no screen and zombies coming again.
            Assert.True(GameHost.Click("ReviveButton"));
            GameHost.Wait(4.0f);
            Assert.Equal(gold - cost, Gold());
            Assert.True(game.Logged("Restarting level"));
            Assert.Equal(1, Stage());
            Assert.Equal(2, ScoreData.GetInstance().GetHitpoints());
            Assert.Null(Current());
            Assert.NotNull(WaitForZombie());
        }
    }

    [Fact]
    public void AZombieThatGetsPastFailsTheStageAfterTheMiniDialogWarnsOfIt()
    {
        Fresh.Run(ZombieGetsPast);
    }

    static void ZombieGetsPast()
    {
        using (TestGame.AtFrontEnd())
        {
            StartFirstMission();
            ClearStage(0);
            string warning = Text.Get("STR_MINIDIALOG_RUNNER");
            // Shooting stops as soon as the runner warning is printed, so the runner is left
            // alone.
            ShootWhile(() => !GameHost.Screen().Contains(warning));
            Assert.Contains("m_Text: \"" + warning + "\"", GameHost.Screen());

            // the runner, left alone, walks past the player into the box behind it; the failed screen says why
            WaitForScreen("ChallengeFailed");
            Assert.True(ScoreData.GetInstance().GetHitpoints() > 0);
            Assert.Contains("m_BigFailMessage: " + Text.Get("STR_FAILURE_ZOMBIEGOTPAST"), GameHost.Screen());
            // The retry label is the retry text formatted with the challenge's resource cost
            // string.
            string retry = string.Format(Text.Get("STR_FAILED_RETRY"), GameData.GetInstance().GetCurrentChallenge().GetResourceCostString());
            Assert.Contains("RetryLabel: " + retry, GameHost.Screen());
        }
    }

    [Fact]
    public void AFailedFirstStageOffersRetryForEnergyAndExitToTheMap()
    {
        Fresh.Run(FailRetryExit);
    }

    static void FailRetryExit()
    {
        using (TestGame.AtFrontEnd())
        {
            Energy energy = GameData.GetInstance().GetEnergy();
            StartFirstMission();
            // Energy is taken after the first start, so the retry below must cost one more.
            int left = energy.GetCurrentEnergy();
            WaitForScreen("ChallengeFailed");
            // Nothing is shot, so the mission fails in the first stage, where the button group
            // with revive is absent.
            Assert.Equal(0, Stage());
            Assert.Null(GameObject.Find("m_ButtonsWithRevive"));

            // Retry goes back to the perk choice with two hit points, and LetsGo spends one
            // energy.
            Assert.True(GameHost.Click("RetryButton"));
            GameHost.Wait(4.0f);
            Assert.Equal("Dialog_PerkSelect", Current());
            Assert.Equal(2, ScoreData.GetInstance().GetHitpoints());
            Assert.True(GameHost.Click("LetsGoButton"));
            GameHost.Wait(1.0f);
            Assert.Equal(left - 1, energy.GetCurrentEnergy());

            WaitForScreen("ChallengeFailed");
            // Exit loads the FrontEnd scene with the challenge map current.
            Assert.True(GameHost.Click("ExitButton"));
            GameHost.Wait(6.0f);
            Assert.Equal("FrontEnd", Application.loadedLevelName);
            Assert.Equal("ChallengeMap", Current());
        }
    }
}
