/*
 * Plays mission actions through the same input a player gives. Most tests start from
 * TestGame.AtFrontEnd and go into a mission through MissionTests or MapTests; others use OnLevel
 * to open a level directly. GameHost.Touch and Click give taps, holds, drags and swipes. Screen
 * positions come from matching regexes against the GameHost.Screen printout, and GameHost.Wait
 * lets the game run in short steps. Waits are bounded loops, so a state that never arrives fails
 * an assertion instead of hanging the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The player's other actions in a mission, played as a player would: reloads, aiming, melee, grenades, pickups,
// perks, other targets, the endless challenge, the in-mission tutorials and the kill-cam.
public class WeaponTests
{
    static Player ThePlayer
    {
        get { return Gameplay.GetInstance().GetPlayer(); }
    }

    // a shot at the sky, where nothing is hit
    static readonly Vector2 s_Sky = new Vector2(568.0f, 620.0f);

    // the perk choice before the first mission: the perk bought and selected, then the mission's start
    static GameDataPerk StartWithPerk(EPerk perk)
    {
        MissionTests.ToPerkChoice();
        // The panel is matched by its localized title. For example, EPerk.EnergyDrinks gives the
        // key STR_PERK_ENERGYDRINKS.
        string name = Text.Get("STR_PERK_" + perk.ToString().ToUpper());
        // Only an active panel of the perk type whose label equals that title is taken. If none
        // matches, panel is null and the next step throws.
        PerkPanel panel = Array.Find(Object.FindObjectsOfType<PerkPanel>(), p => p.gameObject.activeInHierarchy && p.m_PerkPanelType == PerkPanelType.Perk && p.NameLabel.text == name);
        Assert.True(GameHost.Click(panel.transform.Find("BuyButton").gameObject));
        Assert.True(GameHost.Click(panel.SelectButton));
        Assert.True(GameHost.Click("LetsGoButton"));
        GameHost.Wait(3.0f);
        // The perk's data is returned so the caller can follow its equipped quantity and duration.
        return GameData.GetInstance().GetPerkData().GetPerk(perk);
    }

    // where the screen printout shows the HUD's perk button
    static Vector2 PerkButton()
    {
        // Takes the coordinates from a line such as "perk button X x1 at 512 90", which gives
        // (512, 90). Only unsigned digits are accepted.
        Match m = new Regex(@"perk button \S+ x\d+ at (\d+) (\d+)").Match(GameHost.Screen());
        // On failure the whole printout is shown, so the cause can be seen in the message.
        Assert.True(m.Success, GameHost.Screen());
        return new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
    }

    [Fact]
    public void APerkTouchedOnTheHUDWorksForItsDurationThenEnds()
    {
        Fresh.Run(PerkInPlay);
    }

    static void PerkInPlay()
    {
        using (TestGame.AtFrontEnd())
        {
            GameDataPerk drinks = StartWithPerk(EPerk.EnergyDrinks);
            Assert.Equal(1, drinks.GetEquippedQuantity());
            Vector2 button = PerkButton();
            // Starting and ending at the same point with 0 as the last argument is a tap on the
            // button.
            GameHost.Touch(button, button, 0);
            Assert.True(ThePlayer.IsPerkActive(EPerk.EnergyDrinks));
            // Using the perk spends the one that was equipped, so the count falls from 1 to 0.
            Assert.Equal(0, drinks.GetEquippedQuantity());
            // Real time is used because the perk lowers Time.timeScale, and realtimeSinceStartup
            // is not scaled by it.
            float start = Time.realtimeSinceStartup;

            // time slows while it works, the zombies are shot meanwhile, and it ends on time
            GameHost.Wait(1.0f);
            Assert.True(Time.timeScale < 0.5f, "time scale " + Time.timeScale);
            // The loop is capped at 20 real seconds. A perk that never ends therefore fails the
            // range check below instead of looping forever.
            while (ThePlayer.IsPerkActive(EPerk.EnergyDrinks) && Time.realtimeSinceStartup - start < 20.0f)
            {
                List<MissionTests.Zombie> zombies = MissionTests.Zombies();
                if (zombies.Count > 0)
                {
                    MissionTests.Shoot(zombies[0].Head);
                }
                GameHost.Wait(0.1f);
            }
            // The window runs from 0.2 s before to 0.5 s after the duration. For a 5 s duration
            // that is 4.8 to 5.5 s, which leaves room for the 0.1 s polling steps.
            Assert.InRange(Time.realtimeSinceStartup - start, drinks.GetDuration() - 0.2f, drinks.GetDuration() + 0.5f);
            Assert.Equal(1.0f, Time.timeScale);
        }
    }

    [Fact]
    public void AGrenadeDamagesWhatIsInItsRadiusOnly()
    {
        Fresh.Run(GrenadeThrow);
    }

    static void GrenadeThrow()
    {
        using (TestGame.AtFrontEnd())
        {
            GameDataPerk grenades = StartWithPerk(EPerk.Grenades);
            // Waits up to 40 steps of 0.25 s, that is 10 s, for at least two zombies to be on
            // screen.
            for (int i = 0; i < 40 && MissionTests.Zombies().Count < 2; i++)
            {
                GameHost.Wait(0.25f);
            }
            PTShootableWaypointedCharacter[] zombies = Object.FindObjectsOfType<PTShootableWaypointedCharacter>();
            // The starting hit points are kept in the same order as zombies, so index i in every
            // array refers to the same zombie.
            float[] hp = Array.ConvertAll(zombies, z => z.GetHP());

            // dragged from the perk button to the nearest zombie, the grenade flies there and goes off
            GameHost.Touch(PerkButton(), MissionTests.Zombies()[0].Body, 10);
            Assert.Equal(0, grenades.GetEquippedQuantity());
            Grenade grenade = Object.FindObjectOfType<Grenade>();
            Assert.NotNull(grenade);
            Vector3 from = grenade.transform.position;
            Vector3[] at = new Vector3[zombies.Length];
            // Polls for up to 100 steps of 0.03 s, about 3 s, while the grenade is still drawn.
            // Zombie positions are recorded on each step, so at ends up holding their last
            // positions before the blast.
            for (int i = 0; i < 100 && grenade.renderer.enabled; i++)
            {
                at = Array.ConvertAll(zombies, z => z.GetCenterPosInWorldCoords());
                GameHost.Wait(0.03f);
            }
            Vector3 blast = grenade.transform.position;
            // A throw of more than 5 m shows the grenade left the player and flew towards the
            // zombie.
            Assert.True((blast - from).magnitude > 5.0f, "thrown " + (blast - from).magnitude + " m");
            AssertBlast(zombies, at, hp, blast);
        }
    }

    // the zombies within 5 m of a blast are hurt, those beyond its outer radius not, and one at least is hurt
    static void AssertBlast(PTShootableWaypointedCharacter[] zombies, Vector3[] at, float[] hp, Vector3 blast)
    {
        // The test checks two bands. A zombie closer than 5 m must have lost hit points, and one
        // farther than 7.5 m must have lost none. A zombie at, say, 6 m falls between the bands
        // and is not checked. The positions passed in are the ones taken before the blast, because
        // zombies may move or fall afterwards.
        int hurt = 0;
        for (int i = 0; i < zombies.Length; i++)
        {
            Vector3 offset = at[i] - blast;
            if (offset.magnitude < 5.0f)
            {
                Assert.True(zombies[i].GetHP() < hp[i]);
                hurt++;
            }
            else if (offset.magnitude > 7.5f)
            {
                Assert.Equal(hp[i], zombies[i].GetHP());
            }
        }
        // At least one zombie must be in the inner band, so a blast that reaches no one also
        // fails.
        Assert.True(hurt > 0);
    }

    [Fact]
    public void AClawOnTheShieldTakesItsTimeInsteadOfAHitPoint()
    {
        Fresh.Run(Shield);
    }

    static void Shield()
    {
        using (TestGame.AtFrontEnd())
        {
            // the last mission starred, the shield is unlocked
            GameData.GetInstance().FindChallengeByID("StablesIII").SkipChallenge();
            GameDataPerk shield = StartWithPerk(EPerk.Shield);
            // Waits up to 200 steps of 0.25 s, that is 50 s, until a zombie is within 2 m and
            // about to claw.
            for (int i = 0; i < 200 && MissionTests.WaitForZombie().Distance > 2.0f; i++)
            {
                GameHost.Wait(0.25f);
            }
            Vector2 button = PerkButton();
            GameHost.Touch(button, button, 0);
            Assert.True(ThePlayer.IsPerkActive(EPerk.Shield));
            float start = Time.realtimeSinceStartup;

            // the zombie's claw shows on the shield and ends it before its time
            for (int i = 0; i < 200 && ThePlayer.IsPerkActive(EPerk.Shield); i++)
            {
                GameHost.Wait(0.05f);
            }
            Assert.False(ThePlayer.IsPerkActive(EPerk.Shield));
            // The shield must end at least 0.5 s before its full duration, which shows that the
            // claw ended it.
            Assert.True(Time.realtimeSinceStartup - start < shield.GetDuration() - 0.5f);
            Assert.NotNull(Object.FindObjectOfType<ShieldImpact>());
            Assert.Equal(2, ScoreData.GetInstance().GetHitpoints());
        }
    }

    [Fact]
    public void AimingZoomsTheCameraAndChangesTheShot()
    {
        Fresh.Run(Aiming);
    }

    static void Aiming()
    {
        using (TestGame.AtFrontEnd())
        {
            // the second mission starred, aiming is no longer locked out
            GameData.GetInstance().FindChallengeByID("BarnII").SkipChallenge();
            MissionTests.StartFirstMission();
            Camera camera = Gameplay.GetInstance().GetCamera();
            float fov = camera.fieldOfView;
            PTShootableWaypointedCharacter target = null;
            // Polls every 0.5 s, for up to 10 s, until the first zombie appears.
            for (int i = 0; i < 20 && target == null; i++)
            {
                GameHost.Wait(0.5f);
                target = Object.FindObjectOfType<PTShootableWaypointedCharacter>();
            }
            // The world centre is projected to screen coordinates so the touch lands on the
            // zombie's body.
            Vector2 body = camera.WorldToScreenPoint(target.GetCenterPosInWorldCoords());
            GameHost.Touch(body, body, 0);
            // The tap's damage is measured from the initial hit points, because this is the first
            // hit on the target.
            float tapped = target.m_InitialHitPoints - target.GetHP();
            Assert.True(tapped > 0.0f);
            Assert.Equal(fov, camera.fieldOfView);

            // held for two seconds, the view zooms in and the shot on letting go is an aimed one, of more damage
            float hp = target.GetHP();
            // The target is projected again because it has moved since the tap.
            body = camera.WorldToScreenPoint(target.GetCenterPosInWorldCoords());
            GameHost.Touch(body, body, 60);
            Assert.True(camera.fieldOfView < fov - 5.0f, "field of view " + camera.fieldOfView);
            // The aimed shot must do more than 1.5 times the tap's damage. For example, if the tap
            // did 10, the aimed shot must do more than 15.
            Assert.True(hp - target.GetHP() > 1.5f * tapped, "aimed " + (hp - target.GetHP()) + ", tapped " + tapped);
            GameHost.Wait(1.0f);
            // One second after release, the view is back at its starting field of view.
            Assert.Equal(fov, camera.fieldOfView);
        }
    }

    [Fact]
    public void TheSniperRifleAimsThroughItsScope()
    {
        Fresh.Run(SniperScope);
    }

    // StablesII's sniper rifle: held, the view zooms and the scope overlay follows the aim, growing as it closes in; its
    // stage group turns off the yard's hanging bomb
    static void SniperScope()
    {
        using (OnLevel("Stables", "StablesII"))
        {
            // The bomb is absent from the start, because this challenge's stage group turns it
            // off.
            Assert.Null(GameObject.Find("HangingBomb"));
            GameData.GetInstance().FindChallengeByID("BarnII").SkipChallenge();
            // The skip happens after the level is already running, so the lockouts are refreshed
            // to take it into account.
            GameData.GetInstance().GetPlayerData().RefreshLockouts();
            GameHost.Wait(3.0f);
            Assert.Equal(EWeaponClass.SniperRifle, Gameplay.GetInstance().GetPlayer().GetWeapon().m_Class);
            Camera camera = Gameplay.GetInstance().GetCamera();
            float fov = camera.fieldOfView;
            GameHost.Touch(new Vector2(400.0f, 400.0f), new Vector2(400.0f, 400.0f), 60);
            Assert.True(camera.fieldOfView < fov - 5.0f, "field of view " + camera.fieldOfView);
            Transform outer = GameObject.Find("SniperScope_Outer").transform;
            // A scope that has moved away from the origin and changed from unit scale shows it
            // followed the aim and grew.
            Assert.NotEqual(Vector3.zero, outer.localPosition);
            Assert.NotEqual(Vector3.one, outer.localScale);
        }
    }

    [Fact]
    public void AMeleeSwipeHitsOnlyAZombieInRange()
    {
        Fresh.Run(Melee);
    }

    // a quick swipe across the sky, where a shot hits nothing
    static void Swipe()
    {
        // The swipe runs from 300 to 900 along the same height, 600, quickly, with 10 as the last
        // argument.
        GameHost.Touch(new Vector2(300.0f, 600.0f), new Vector2(900.0f, 600.0f), 10);
        GameHost.Wait(0.5f);
    }

    static void Melee()
    {
        using (TestGame.AtFrontEnd())
        {
            // the last mission starred, melee is no longer locked out
            GameData.GetInstance().FindChallengeByID("StablesIII").SkipChallenge();
            MissionTests.StartFirstMission();
            PTShootableWaypointedCharacter zombie = null;
            for (int i = 0; i < 20 && zombie == null; i++)
            {
                GameHost.Wait(0.5f);
                zombie = Object.FindObjectOfType<PTShootableWaypointedCharacter>();
            }
            Transform camera = Gameplay.GetInstance().GetCamera().transform;
            // Only the horizontal distance is measured; the height is zeroed so the zombie's
            // centre height does not count.
            Func<float> distance = () =>
            {
                Vector3 offset = zombie.GetCenterPosInWorldCoords() - camera.position;
                offset.y = 0.0f;
                return offset.magnitude;
            };
            // The zombie must start farther than 5 m away, so the first swipe is out of reach and
            // must leave it unhurt.
            Assert.True(distance() > 5.0f);
            Swipe();
            Assert.Equal(zombie.m_InitialHitPoints, zombie.GetHP());

            // Waits up to 20 s, in 0.1 s steps, for the zombie to come within 2 m.
            for (int i = 0; i < 200 && distance() > 2.0f; i++)
            {
                GameHost.Wait(0.1f);
            }
            Swipe();
            // A swipe within reach takes all of the zombie's hit points.
            Assert.Equal(0.0f, zombie.GetHP());
            Assert.False(zombie.IsAlive());
        }
    }

    [Fact]
    public void TheReloadTutorialStepShowsOnALowClipAndCompletesOnTheSwipe()
    {
        Fresh.Run(ReloadTutorial);
    }

    static void ReloadTutorial()
    {
        using (TestGame.AtFrontEnd())
        {
            MissionTests.StartFirstMission();
            Assert.Contains("tutorial HUD_ShootTheTarget: " + Text.Get("STR_TUTORIAL_TAPTHETARGET"), GameHost.Screen());
            HUDFloatingTutorialBox box = GameHost.FindActive("HUD_ReloadHelper").GetComponent<HUDFloatingTutorialBox>();
            // Five shots at the sky leave the helper hidden, and the sixth shows it. That sixth
            // shot is the low clip named in the test's name.
            for (int i = 0; i < 5; i++)
            {
                MissionTests.Shoot(s_Sky);
            }
            Assert.False(box.IsActive());
            MissionTests.Shoot(s_Sky);
            Assert.True(box.IsActive());
            Assert.Contains("tutorial HUD_ReloadHelper: " + Text.Get("STR_TUTORIAL_RELOAD"), GameHost.Screen());

            // A swipe to the right along the bottom edge is the reload gesture, the same one the
            // Reloads test uses.
            GameHost.Touch(new Vector2(60.0f, 50.0f), new Vector2(300.0f, 50.0f), 10);
            GameHost.Wait(1.0f);
            Assert.False(box.IsActive());
            Assert.DoesNotContain("tutorial HUD_ReloadHelper", GameHost.Screen());
        }
    }

    // back from the first mission starred, the second one started from the map
    static void StartSecondMission(TestGame game)
    {
        MapTests.ToMap();
        // Returning from the first mission, then touching BarnII and Play, then the perk choice's
        // LetsGo, is the order a player follows to reach the second mission.
        MapTests.ReturnFromMissions(game, "BarnI");
        MapTests.TouchOnMap("BarnII");
        Assert.True(GameHost.Click("PlayButton"));
        GameHost.Wait(4.0f);
        Assert.True(GameHost.Click("LetsGoButton"));
        GameHost.Wait(3.0f);
    }

    [Fact]
    public void ATappedPickupGivesWhatItHolds()
    {
        Fresh.Run(Pickup);
    }

    static void Pickup()
    {
        using (TestGame game = TestGame.AtFrontEnd())
        {
            StartSecondMission(game);
            Assert.Contains("tutorial HUD_AimingTutorial: " + Text.Get("STR_TUTORIAL_AIMING0"), GameHost.Screen());
            GameDataPerk grenades = GameData.GetInstance().GetPerkData().GetPerk(EPerk.Grenades);
            Assert.Equal(0, grenades.GetEquippedQuantity());
            // The pickup is waited for without shooting zombies, so no shot is spent before the
            // ammo count is read.
            Vector2 at = WaitFor("pickup Pickup_Grenade", false);
            int shots = ThePlayer.GetWeapon().GetLoadedAmmo();
            GameHost.Touch(at, at, 0);
            Assert.Equal(1, grenades.GetEquippedQuantity());
            // The tap on the pickup must not use a round from the clip.
            Assert.Equal(shots, ThePlayer.GetWeapon().GetLoadedAmmo());
            Assert.DoesNotContain("pickup Pickup_Grenade", GameHost.Screen());
        }
    }

    [Fact]
    public void AKillDropsACoinThatATapCollects()
    {
        Fresh.Run(Coins);
    }

    static void Coins()
    {
        using (TestGame.AtFrontEnd())
        {
            // the first zombie shot dead drops a coin; landed, a tap collects it
            MissionTests.StartFirstMission();
            // Zombies are shot until a coin shows up in the printout.
            WaitFor("pickup Coin_", true);
            // The coin is given time to land, and its position is read again afterwards because it
            // moved while it fell.
            GameHost.Wait(1.5f);
            int value = Object.FindObjectOfType<PTCoinPickUp>().CurrencyValue;
            Vector2 at = WaitFor("pickup Coin_", false);
            GameHost.Touch(at, at, 0);
            Assert.DoesNotContain("pickup Coin_", GameHost.Screen());
            // The collected value appears on screen as the coin marker followed by the number.
            Assert.Contains(":COIN:" + value, GameHost.Screen());

            // the zombies left to claw, the failed screen counts the coin
            MissionTests.WaitForScreen("ChallengeFailed");
            ChallengeResultsData results = ScoreData.GetInstance().GetOverallResults();
            Assert.Equal(1, results.m_iCoinsCollected);
            Assert.Equal(value, results.m_iTotalCash);
            Assert.Contains("m_Value: :COIN: " + value, GameHost.Screen());
        }
    }

    [Fact]
    public void ABreakableAndARocketCanBeShot()
    {
        Fresh.Run(OtherTargets);
    }

    // where the screen printout shows a target or pickup of that name, waiting while the zombies before it are shot
    static Vector2 WaitFor(string name, bool shootZombies)
    {
        // The name becomes part of the pattern, followed by any characters other than a comma and
        // then " at x y". For example, "target Crate_01 at 640 -12" gives (640, -12). Signed
        // numbers allow positions off the screen's edge. The loop polls for up to 100 steps of 0.1
        // s, about 10 s.
        Regex line = new Regex(name + @"[^,]* at (-?\d+) (-?\d+)");
        Match m = line.Match(GameHost.Screen());
        for (int i = 0; i < 100 && !m.Success; i++)
        {
            List<MissionTests.Zombie> zombies = MissionTests.Zombies();
            if (shootZombies && zombies.Count > 0)
            {
                MissionTests.Shoot(zombies[0].Head);
            }
            GameHost.Wait(0.1f);
            m = line.Match(GameHost.Screen());
        }
        Assert.True(m.Success, GameHost.Screen());
        return new Vector2(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
    }

    static void OtherTargets()
    {
        using (TestGame game = TestGame.AtFrontEnd())
        {
            StartSecondMission(game);
            // the crate comes with the second wave, after the first wave's zombies are shot
            Vector2 at = WaitFor("target Crate", true);
            PTShootableBreakable crate = Object.FindObjectOfType<PTShootableBreakable>();
            int score = ScoreData.GetInstance().GetTotalScore();
            // At most four shots are fired, and firing stops as soon as the crate's hit points
            // reach zero.
            for (int i = 0; i < 4 && crate.GetHP() > 0.0f; i++)
            {
                MissionTests.Shoot(at);
            }
            Assert.Equal(0.0f, crate.GetHP());
            Assert.True(ScoreData.GetInstance().GetTotalScore() > score);
            Assert.DoesNotContain("target Crate", GameHost.Screen());
            // A broken crate leaves debris fragments as children.
            Assert.NotEmpty(crate.GetComponentsInChildren<PTDebrisFragment>());

            // the wave's zombie fires a rocket from its spawner; shot down, it blows up there
            Assert.Contains("zombie Zombie_Rocket", GameHost.Screen());
            at = WaitFor("target Projectile_Rocket", false);
            PTShootableRocket rocket = Object.FindObjectOfType<PTShootableRocket>();
            int hitPoints = ScoreData.GetInstance().GetHitpoints();
            MissionTests.Shoot(at);
            Assert.Equal(0.0f, rocket.GetHP());
            Assert.True(rocket.transform.Find("Projectile_Rocket_Hit").gameObject.activeSelf);
            // Shooting the rocket down before it arrives leaves the player's hit points as they
            // were.
            Assert.Equal(hitPoints, ScoreData.GetInstance().GetHitpoints());
        }
    }

    [Fact]
    public void TheHangingBombsExplosionHurtsTheZombiesNearIt()
    {
        Fresh.Run(BombExplosion);
    }

    static void BombExplosion()
    {
        using (OnLevel("Stables", "StablesIII"))
        {
            // shot as a zombie passes under it, the bomb goes off
            Transform bomb = GameObject.Find("HangingZomBomb").transform;
            // The list starts empty so the wait loop runs at least once.
            PTShootableWaypointedCharacter[] zombies = new PTShootableWaypointedCharacter[0];
            // Waits up to 20 s for any zombie to come within 4 m of the bomb.
            for (int i = 0; i < 200 && !Array.Exists(zombies, z => (z.GetCenterPosInWorldCoords() - bomb.position).magnitude < 4.0f); i++)
            {
                GameHost.Wait(0.1f);
                zombies = Object.FindObjectsOfType<PTShootableWaypointedCharacter>();
            }
            Vector2 at = WaitFor("target HangingZomBomb", false);
            float[] hp = Array.ConvertAll(zombies, z => z.GetHP());
            // Hit points and centres are taken just before the shot, and the bomb's own position
            // serves as the blast centre for AssertBlast.
            Vector3[] centres = Array.ConvertAll(zombies, z => z.GetCenterPosInWorldCoords());
            MissionTests.Shoot(at);
            AssertBlast(zombies, centres, hp, bomb.position);
        }
    }

    [Fact]
    public void EmptyingTheClipForcesAReloadAndASwipeReloads()
    {
        Fresh.Run(Reloads);
    }

    static void Reloads()
    {
        using (TestGame.AtFrontEnd())
        {
            MissionTests.StartFirstMission();
            Weapon gun = ThePlayer.GetWeapon();
            int clip = gun.GetMagazineSize();
            Assert.Equal(clip, gun.GetLoadedAmmo());
            // One sky shot per round empties the clip.
            for (int i = 0; i < clip; i++)
            {
                MissionTests.Shoot(s_Sky);
            }
            Assert.Equal(0, gun.GetLoadedAmmo());
            Assert.False(gun.IsReloading());

            // the first dry shot clicks, the next reloads by itself
            MissionTests.Shoot(s_Sky);
            Assert.False(gun.IsReloading());
            MissionTests.Shoot(s_Sky);
            Assert.True(gun.IsReloading());
            // Waits 4 s for the reload to refill the clip.
            GameHost.Wait(4.0f);
            Assert.Equal(clip, gun.GetLoadedAmmo());

            // a swipe right from the bottom left reloads the rest
            MissionTests.Shoot(s_Sky);
            Assert.False(gun.IsReloading());
            GameHost.Touch(new Vector2(60.0f, 50.0f), new Vector2(300.0f, 50.0f), 10);
            Assert.True(gun.IsReloading());
            GameHost.Wait(3.0f);
            Assert.Equal(clip, gun.GetLoadedAmmo());
        }
    }

    [Fact]
    public void TheLastKillOfAMissionTriggersTheKillCam()
    {
        Fresh.Run(KillCam);
    }

    static void KillCam()
    {
        using (TestGame.AtFrontEnd())
        {
            MissionTests.StartFirstMission();
            MissionTests.ClearStage(0);
            bool seen = false;
            // Loops up to 300 times and stops early once MissionTests.Current reports a screen. If
            // a screen comes up before the kill-cam shows, the loop ends and the assertion fails.
            for (int i = 0; i < 300 && MissionTests.Current() == null; i++)
            {
                List<MissionTests.Zombie> zombies = MissionTests.Zombies();
                if (zombies.Count > 0)
                {
                    MissionTests.Shoot(zombies[0].Head);
                }
                else if (!ThePlayer.GetWeapon().IsFullyLoaded())
                {
                    GameHost.Touch(new Vector2(60.0f, 50.0f), new Vector2(300.0f, 50.0f), 10);
                }
                // The kill-cam is checked after every step, and the loop stops as soon as it has
                // been seen.
                seen |= ThePlayer.KillCam_IsActive();
                if (seen)
                {
                    break;
                }
                GameHost.Wait(0.2f);
            }
            Assert.True(seen);
        }
    }

    [Fact]
    public void AnEndlessCheckpointContinueKeepsTheScore()
    {
        Fresh.Run(EndlessContinue);
    }

    // a challenge played on its level started directly, as the editor does: past the perk choice
    static TestGame OnLevel(string scene, string challenge)
    {
        // The challenge is set before the game starts so that the directly opened level plays this
        // one. Fresh.Run reloads the game for each test, so this setting does not carry over to
        // other tests.
        SceneTable.ChallengeToTest = challenge;
        TestGame game = new TestGame(false, scene);
        // After 5 s the perk choice is showing, and LetsGo passes it.
        GameHost.Wait(5.0f);
        Assert.True(GameHost.Click("LetsGoButton"));
        return game;
    }

    // the daily endless challenge
    static void EndlessContinue()
    {
        using (OnLevel("Barn", "BarnDaily"))
        {
            GameHost.Wait(3.0f);
            Assert.IsType<GameModeEndlessChallenge>(Gameplay.GetInstance().GetGameMode());
            MissionTests.ClearStage(0);
            // The stage count starts at zero. After stage 0 is cleared, the current stage is 1,
            // which the continue screen shows as "Stage 2".
            Assert.Equal(1, Gameplay.GetInstance().GetGameMode().GetCurrentStage());

            // the zombies of the second stage left to claw, the challenge fails; its continue is bought with cash
            MissionTests.WaitForScreen("ChallengeFailed");
            int score = ScoreData.GetInstance().GetTotalScore();
            Assert.True(score > 0);
            GameDataPlayer player = GameData.GetInstance().GetPlayerData();
            int cash = player.GetCurrentCurrency(ECurrencyType.Cash);
            // The continue screen is opened directly from the failed screen, and the test waits
            // until it is current.
            UIScreenManager.GetInstance().ActivateScreen("EndlessContinue");
            MissionTests.WaitForScreen("EndlessContinue");
            Assert.Contains("Label_ProgressValue: Stage 2, Wave 1/", GameHost.Screen());
            Assert.True(GameHost.Click("FrontEnd_Button_Yes"));
            // Buying the continue reloads the level, so the test waits 8 s before checking the
            // state.
            GameHost.Wait(8.0f);

            // the level starts again at the second stage with the score kept and one hit point
            Assert.Null(MissionTests.Current());
            Assert.Equal(1, Gameplay.GetInstance().GetGameMode().GetCurrentStage());
            Assert.Equal(score, ScoreData.GetInstance().GetTotalScore());
            Assert.Equal(1, ScoreData.GetInstance().GetHitpoints());
            // The continue costs 50 cash.
            Assert.Equal(cash - 50, player.GetCurrentCurrency(ECurrencyType.Cash));
            MissionTests.WaitForZombie();
        }
    }

    [Fact]
    public void AMissionsTutorialDialogOpensItsIntroAndItsWeaponSwapsAtItsStage()
    {
        Fresh.Run(TutorialAndSwap);
    }

    // the machine gun's mission
    static void TutorialAndSwap()
    {
        using (OnLevel("Farm", "FarmII"))
        {
            // The tutorial dialog opens before any zombie spawns, and the mission only goes on
            // after OK is clicked.
            MissionTests.WaitForScreen("Dialog_Tutorial");
            Assert.Contains("Label: " + Text.Get("STR_TIPB_TUT_MACHINEGUN"), GameHost.Screen());
            Assert.Null(Object.FindObjectOfType<PTShootableWaypointedCharacter>());
            Assert.True(GameHost.Click("OkButton"));
            MissionTests.WaitForZombie();
            Assert.Equal(EWeaponClass.Pistol, ThePlayer.GetWeapon().m_Class);

            MissionTests.ClearStage(0);
            Animation pickup = GameObject.Find("MachineGunPickup").animation;
            bool picked = false;
            // Polls for up to 10 s while the pistol is still held. The loop records whether the
            // pickup's animation played at any step.
            for (int i = 0; i < 40 && ThePlayer.GetWeapon().m_Class == EWeaponClass.Pistol; i++)
            {
                picked |= pickup.isPlaying;
                GameHost.Wait(0.25f);
            }
            Assert.True(picked);
            Assert.Equal(EWeaponClass.MachineGun, ThePlayer.GetWeapon().m_Class);
            // The pop-up message shows the new weapon's display name.
            Assert.Equal(ThePlayer.GetWeapon().GetDisplayName(), GameHost.FindActive("Label_PopUpMessage").GetComponent<UILabel>().text);
        }
    }
}
