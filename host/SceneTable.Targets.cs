using UnityEngine;

// The level's other targets and its endless challenge, where the game's code places them: the endless mode beside
// the story mode on the Gameplay object, with the camera paths that its transitions between the stage zones play.
public static partial class SceneTable
{
	// the level scene's inspector value that the editor sets to play a challenge on a level started directly
	public static string ChallengeToTest = string.Empty;

	// the endless challenge's camera paths between the two stage zones
	static readonly string[] s_CameraPaths = { "Yard_To_Gate", "Gate_To_Yard" };

	// the zombie that fires rockets from its hand as it comes out of its spawner, and its rocket
	const string RocketZombiePrefab = "Zombie_Rocket";
	const string RocketPrefab = "Projectile_Rocket";

	static void LevelTargets()
	{
		// a zombie coming out of a spawner attacks from there first (a no-op for one without a launcher)
		foreach (PTShootableSpawner spawner in GameObject.Find("[Zones]").GetComponentsInChildren<PTShootableSpawner>())
		{
			spawner.GetComponent<PTWaypoint>().m_EnterAction = PTWaypoint.Action.Attack;
		}

		GameObject gameplay = GameObject.Find("Gameplay");
		gameplay.GetComponent<Gameplay>().m_ChallengeToTest = ChallengeToTest;
		GameModeEndlessChallenge endless = (GameModeEndlessChallenge)Add(gameplay, typeof(GameModeEndlessChallenge));
		Wire(endless, 0);
		Animation paths = endless.m_CameraPaths.AddComponent<Animation>();
		foreach (string path in s_CameraPaths)
		{
			paths.AddClip(Clip(path, 1.0f), path);
		}
	}

	// the endless challenge's offer to continue from the stage's checkpoint for cash: its labels and its two buttons
	static void EndlessContinueLayout(Transform screen)
	{
		foreach (string label in new[] { "Label_SurvivedTime", "Label_ProgressValue", "Label_Price", "Label_YourCash" })
		{
			Child(screen.gameObject, label, "UILabel");
		}
		Add(Button(screen.gameObject, "FrontEnd_Button_Yes", "EndlessContinue", "Yes"), typeof(UIButton));
		Button(screen.gameObject, "FrontEnd_Button_No", "EndlessContinue", "No");
	}

	// a zombie with a rocket launcher in its right hand: a burst of rockets that fly at the player and that the
	// player can shoot down; each has a smoke trail and an explosion shown when it is shot
	static GameObject RocketZombie()
	{
		GameObject zombie = Zombie();
		zombie.name = RocketZombiePrefab;
		GameObject rocket = new GameObject(RocketPrefab);
		rocket.AddComponent<Rigidbody>().isKinematic = true;
		rocket.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.8f);
		rocket.AddComponent<MeshRenderer>();
		rocket.AddComponent<AudioSource>();
		rocket.AddComponent<PTShootableRocket>().m_InitialHitPoints = 5;
		new GameObject("SmokeTrail").AddComponent<ParticleSystem>().transform.SetParent(rocket.transform, false);
		GameObject explosion = new GameObject("Explosion");
		explosion.transform.SetParent(rocket.transform, false);
		explosion.AddComponent<ParticleSystem>();
		explosion.SetActive(false);
		GameObject hand = new GameObject("RocketLauncher");
		hand.transform.SetParent(zombie.transform.Find(BonePath("RightForeArm")), false);
		PTProjectileLauncherRocket launcher = hand.AddComponent<PTProjectileLauncherRocket>();
		launcher.m_ProjectilePrefab = rocket;
		foreach (MonoBehaviour b in new MonoBehaviour[] { launcher, rocket.GetComponent<PTShootableRocket>() })
		{
			EngineLoop.FillSerializedFields(b);
		}
		zombie.GetComponent<PTShootableWaypointedCharacter>().m_ProjectileLauncher = new PTProjectileLauncher[] { launcher };
		return zombie;
	}
}
