using System;
using UnityEngine;

// The level's other targets and its endless challenge, where the game's code places them: the rocket zombie and its
// projectiles, the flying targets, the stables' turret, hanging bomb (whose explosion hurts what is near), bucket and
// cutscene triggers, the farm's machine gun pickup; the endless mode beside the story mode on the Gameplay object,
// with the camera paths of its transitions between the stage zones, and its continue screen; the intro's tutorial dialog.
public static partial class SceneTable
{
	// the level scene's inspector value that the editor sets to play a challenge on a level started directly
	public static string ChallengeToTest = string.Empty;

	// the tutorials that a challenge shows in its intro (its Tutorial ID), and their text
	static readonly string[,] s_Tutorials = { { "MachineGun", "STR_TIPB_TUT_MACHINEGUN" } };

	// the turret's animation clips (name, seconds), each found by the part of its name after the underscore
	static readonly object[,] s_TurretClips = { { "Turret_Activate", 1.0f }, { "Turret_Deactivate", 1.0f }, { "Turret_Attack", 0.5f }, { "Turret_Reload", 1.0f } };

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

		if (Application.loadedLevelName == "Stables")
		{
			StablesTargets();
		}
		if (Application.loadedLevelName == "Farm")
		{
			// the machine gun laid out by a cutscene of the yard, picked up (its clip) as the weapon swaps
			GameObject pickup = Child(Child(GameObject.Find("[Cutscenes]"), "Cutscene_MachineGun"), "MachineGunPickup", "Animation");
			pickup.GetComponent<Animation>().AddClip(Clip("MachineGun_Pickup", 1.5f), "MachineGun_Pickup");
			Part<WeaponPickup>(pickup).GunMesh.SetActive(false);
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

	// the stables' yard: a turret that the mission's activater raises in a spawner's dust, firing rockets until it is
	// shot down; a zombie bomb hanging from a goo tube (an optional object that a stage group may turn off), its fuse
	// burning, that falls defused when the tube is shot and fails the stage when it goes off or is shot itself; a
	// bucket that flies when shot and dissolves; and, when the fence cutscene plays, the broken fence that it turns on
	// and whose fall it starts
	static void StablesTargets()
	{
		GameObject yard = GameObject.Find("[Zones]/Stage1");
		GameObject turret = Child(yard, "Turret", "Rigidbody", "BoxCollider", "MeshRenderer", "Animation");
		turret.GetComponent<BoxCollider>().center = new Vector3(0.0f, 0.75f, 0.0f);
		turret.GetComponent<BoxCollider>().size = new Vector3(0.8f, 1.5f, 0.8f);
		for (int i = 0; i < s_TurretClips.GetLength(0); i++)
		{
			turret.GetComponent<Animation>().AddClip(Clip((string)s_TurretClips[i, 0], (float)s_TurretClips[i, 1]), (string)s_TurretClips[i, 0]);
		}
		GameObject muzzle = Child(turret, "Launcher");
		muzzle.transform.localPosition = new Vector3(0.0f, 1.2f, 0.5f);
		PTProjectileLauncherRocket launcher = Part<PTProjectileLauncherRocket>(muzzle);
		launcher.m_ProjectilePrefab = EngineLoop.BuildAsset(Rocket);
		PTShootableActivatedObject turretTarget = Part<PTShootableActivatedObject>(turret);
		turretTarget.m_InitialHitPoints = 20;
		turretTarget.m_ProjectileLauncher = new PTProjectileLauncher[] { launcher };
		PTShootableActivater activater = Part<PTShootableActivater>(Child(yard, "TurretActivater"));
		turret.transform.position = activater.transform.position = new Vector3(4.0f, 0.0f, 8.0f);
		turret.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		activater.m_ObjectToActivate = turret;
		activater.m_EffectToSpawn = yard.GetComponentInChildren<PTShootableSpawner>().m_EffectToSpawn;
		activater.m_TriggerOnSpawn = null;

		GameObject bomb = Child(GameObject.Find("[OptionalObjects]"), "HangingBomb", "AudioSource", "Animation");
		PTHangingBomb hanging = Part<PTHangingBomb>(bomb);
		hanging.m_BombActive = true;
		hanging.m_FuseTime = 20.0f;
		hanging.m_WarningBeep = Sound("Bomb_Beep", 0.2f);
		GameObject tube = Child(bomb, "GooTube", "BoxCollider", "MeshRenderer");
		tube.GetComponent<BoxCollider>().center = new Vector3(0.0f, 0.5f, 0.0f);
		tube.GetComponent<BoxCollider>().size = new Vector3(0.2f, 1.0f, 0.2f);
		Child(tube, "Root");
		foreach (string rope in new[] { "RopeA", "RopeB" })
		{
			GameObject part = Child(tube, rope, "Rigidbody", "HingeJoint", "BoxCollider");
			part.GetComponent<Rigidbody>().isKinematic = true;
			part.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.5f, 0.1f);
			part.transform.localPosition = new Vector3(0.0f, rope == "RopeA" ? 0.75f : 0.25f, 0.0f);
		}
		Part<PTShootableRope>(tube).m_InitialHitPoints = 5;
		Part<PTTargetIndicator>(tube).enabled = false;
		GameObject zomBomb = Child(bomb, "HangingZomBomb", "BoxCollider", "MeshRenderer");
		zomBomb.transform.localPosition = new Vector3(0.0f, -0.4f, 0.0f);
		zomBomb.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.8f, 0.5f);
		Child(zomBomb, "Explosion", "ParticleSystem", "Explosion").SetActive(false);
		PTShootableBreakable zomBombTarget = Part<PTShootableBreakable>(zomBomb);
		zomBombTarget.m_ChallengeTag = "ZomBomb";
		zomBombTarget.m_IsFriendly = true;
		GameObject defused = Child(bomb, "HangingZomBombDefused", "MeshRenderer", "Rigidbody");
		defused.transform.localPosition = zomBomb.transform.localPosition;
		defused.SetActive(false);
		bomb.transform.position = new Vector3(-3.0f, 2.5f, 7.0f);

		GameObject bucket = Child(yard, "Bucket", "Rigidbody", "BoxCollider", "MeshRenderer");
		bucket.GetComponent<BoxCollider>().center = new Vector3(0.0f, 0.2f, 0.0f);
		bucket.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.4f, 0.3f);
		Child(bucket, "Clang", "AudioSource").GetComponent<AudioSource>().clip = Sound("Bucket_Clang", 0.5f);
		PTShootableRigidBody bucketTarget = Part<PTShootableRigidBody>(bucket);
		bucketTarget.m_Score = 50;
		bucketTarget.m_Dissolver = Part<PTObjectDissolver>(bucket);
		bucketTarget.m_Dissolver.ShaderSwaps = new PTCharacterDissolverShaders();
		bucketTarget.m_Dissolver.ShaderSwaps.SwapDefs = new PTShaderSwapDef[0];
		bucketTarget.m_Dissolver.enabled = false;
		bucket.transform.position = new Vector3(3.5f, 0.0f, 5.0f);

		GameObject brokenFence = Child(yard, "BrokenFence", "MeshRenderer", "Animation", "PTTriggerableAnim", "PTTriggerableNode");
		brokenFence.transform.position = new Vector3(0.0f, 0.0f, 8.0f);
		brokenFence.GetComponent<Animation>().AddClip(Clip("BrokenFence_Fall", 1.0f), "BrokenFence_Fall");
		brokenFence.SetActive(false);
		GameObject triggers = Child(GameObject.Find("[Cutscenes]/Cutscene_Fence"), "FenceTriggers");
		Part<PTTurnOnOff>(triggers).m_TriggerOnNodes = new[] { brokenFence.GetComponent<PTTriggerableNode>() };
		PTTriggerInCutscene fall = Part<PTTriggerInCutscene>(triggers);
		fall.m_TriggerableAnim = brokenFence.GetComponent<PTTriggerableAnim>();
		fall.m_AnimClip = null;
		fall.m_TriggerDelay = 0.5f;
	}

	// the targets that fly from a spawner along its waypoints: a UFO, and a bird that flaps its wings (its first clip)
	// after it has come out (its second)
	static void FlyingTargets(GlobalPrefabs prefabs)
	{
		GlobalPrefabs.GlobalPrefabDef ufo = PrefabDef("UFO", 1, "SphereCollider", "MeshRenderer");
		ufo.Prefab.GetComponent<SphereCollider>().radius = 0.5f;
		Part<PTShootableWaypointedUFO>(ufo.Prefab).m_Speed = 4.0f;
		GlobalPrefabs.GlobalPrefabDef bird = PrefabDef("Bird", 1, "Rigidbody", "SphereCollider", "MeshRenderer");
		bird.Prefab.GetComponent<Rigidbody>().useGravity = false;
		bird.Prefab.GetComponent<SphereCollider>().radius = 0.3f;
		PTShootableWaypointedBreakable flight = Part<PTShootableWaypointedBreakable>(bird.Prefab);
		flight.m_Speed = 4.0f;
		flight.m_AccMax = 6.0f;
		flight.m_AccRate = 1.0f;
		flight.m_ReflectionObject = null;
		EngineLoop.BuildAsset(() => flight.m_MainObject = Child(bird.Prefab, "Wings", "MeshRenderer", "Animation"));
		flight.m_MainObject.GetComponent<Animation>().AddClip(Clip("Bird_Flap", 0.5f), "Bird_Flap");
		flight.m_MainObject.GetComponent<Animation>().AddClip(Clip("Bird_Spawn", 0.5f), "Bird_Spawn");
		int count = prefabs.PrefabList.Length;
		Array.Resize(ref prefabs.PrefabList, count + 2);
		prefabs.PrefabList[count] = ufo;
		prefabs.PrefabList[count + 1] = bird;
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

	// a zombie with a rocket launcher in its right hand, that fires a burst of rockets at the player, and a mouth that
	// spits at the player after them
	static GameObject RocketZombie()
	{
		GameObject zombie = Zombie();
		zombie.name = RocketZombiePrefab;
		PTProjectileLauncherRocket rockets = Part<PTProjectileLauncherRocket>(Child(zombie.transform.Find(BonePath("RightForeArm")).gameObject, "RocketLauncher"));
		rockets.transform.localPosition = Vector3.zero;
		rockets.m_ProjectilePrefab = Rocket();
		PTProjectileLauncherSpit spit = Part<PTProjectileLauncherSpit>(Child(zombie.transform.Find(BonePath("Head")).gameObject, "SpitLauncher"));
		spit.transform.localPosition = Vector3.zero;
		spit.m_ProjectilePrefab = Projectile("Projectile_Spit", Part<PTShootableProjectile>(Make("Projectile_Spit", "SphereCollider", "MeshRenderer", "AudioSource")));
		spit.m_ProjectilePrefab.GetComponent<SphereCollider>().radius = 0.2f;
		zombie.GetComponent<PTShootableWaypointedCharacter>().m_ProjectileLauncher = new PTProjectileLauncher[] { rockets, spit };
		return zombie;
	}

	// a rocket that the player can shoot down, with its smoke trail and the explosion shown when it is shot
	static GameObject Rocket()
	{
		GameObject rocket = Make(RocketPrefab, "BoxCollider", "MeshRenderer", "AudioSource");
		rocket.AddComponent<Rigidbody>().isKinematic = true;
		rocket.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.8f);
		Part<PTShootableRocket>(rocket).m_InitialHitPoints = 5;
		Child(rocket, "SmokeTrail", "ParticleSystem");
		return Projectile(RocketPrefab, rocket.GetComponent<PTShootableRocket>());
	}

	// a projectile's explosion or splat, shown when it is shot
	static GameObject Projectile(string name, PTShootableGameObject projectile)
	{
		Child(projectile.gameObject, name + "_Hit", "ParticleSystem").SetActive(false);
		return projectile.gameObject;
	}

	// a component added as the scene file holds it: its engine references filled, its references to the game's own
	// components set by the caller
	static T Part<T>(GameObject go) where T : Component
	{
		T part = (T)Add(go, typeof(T));
		EngineLoop.FillSerializedFields(part);
		return part;
	}

	// the intro's tutorial dialog: one page a tutorial, and the button that goes on with the intro
	static void TutorialDialogLayout(Transform screen)
	{
		GameObject tutorials = Child(screen.gameObject, "Tutorials");
		for (int i = 0; i < s_Tutorials.GetLength(0); i++)
		{
			Child(Child(tutorials, s_Tutorials[i, 0]), "Label", "UILabel").GetComponent<UILabel>().text = Text.Get(s_Tutorials[i, 1]);
		}
		Button(screen.gameObject, "OkButton", "Dialog_Tutorial", "Ok");
	}
}
