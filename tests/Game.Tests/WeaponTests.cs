using System.Collections.Generic;
using UnityEngine;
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
}
