using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A mission's level scene, the same plain yard for each level of GameData (Barn, Farm, Stables): the Gameplay
// object with its game mode, the player's "[Game]" and "Main Camera", and two stage zones under "[Zones]" whose
// spawners send zombies along waypoints to the player; the zombie and the spawnable prefab list that the code
// loads by name (the asset table), the HUD objects that the HUD code looks up, the failed screen's buttons, and
// the prefabs and effects that play spawns by name, which the preloaded "Global" scene holds.
public static partial class SceneTable
{
	const string ZombiePrefab = "Zombie_Farmer";

	// the player stands at the stage camera; each spawner stands away from it, facing it, with one waypoint near it
	static readonly Vector3 s_vPlayerCamera = new Vector3(0.0f, 1.7f, 0.0f);
	static readonly float[] s_afSpawnerDistance = { 12.0f, 10.0f };
	const float c_fSpawnerSpacing = 3.0f;
	const float c_fLastWaypointDistance = 2.0f;

	// the runner's spawner (beside the others), its waypoint behind the player, and the box between them
	static readonly Vector3 s_vRunnerSpawner = new Vector3(1.5f, 0.0f, 0.0f);
	static readonly Vector3 s_vRunnerWaypoint = new Vector3(1.5f, 0.0f, -5.0f);
	static readonly Vector3 s_vGotPastBox = new Vector3(0.0f, 0.0f, -3.0f);

	// the coins that a kill drops, a prefab for each value (LootManager.GetCoinPrefabName)
	static readonly int[] s_CoinValues = { 1, 5, 10, 25, 50, 100, 250, 500 };

	// the zombie's bones: name, parent, local position, half size of its hit box
	static readonly object[][] s_ZombieBones =
	{
		new object[] { "Hips", null, new Vector3(0.0f, 1.0f, 0.0f), new Vector3(0.18f, 0.12f, 0.12f) },
		new object[] { "Spine1", "Hips", new Vector3(0.0f, 0.35f, 0.0f), new Vector3(0.22f, 0.22f, 0.14f) },
		new object[] { "Head", "Spine1", new Vector3(0.0f, 0.4f, 0.0f), new Vector3(0.12f, 0.14f, 0.12f) },
		new object[] { "LeftArm", "Spine1", new Vector3(-0.3f, 0.15f, 0.0f), new Vector3(0.08f, 0.15f, 0.08f) },
		new object[] { "LeftForeArm", "LeftArm", new Vector3(0.0f, -0.3f, 0.1f), new Vector3(0.07f, 0.14f, 0.07f) },
		new object[] { "RightArm", "Spine1", new Vector3(0.3f, 0.15f, 0.0f), new Vector3(0.08f, 0.15f, 0.08f) },
		new object[] { "RightForeArm", "RightArm", new Vector3(0.0f, -0.3f, 0.1f), new Vector3(0.07f, 0.14f, 0.07f) },
		new object[] { "LeftUpLeg", "Hips", new Vector3(-0.12f, -0.25f, 0.0f), new Vector3(0.09f, 0.22f, 0.09f) },
		new object[] { "LeftLeg", "LeftUpLeg", new Vector3(0.0f, -0.45f, 0.0f), new Vector3(0.07f, 0.2f, 0.07f) },
		new object[] { "LeftFoot", "LeftLeg", new Vector3(0.0f, -0.25f, 0.05f), new Vector3(0.05f, 0.04f, 0.1f) },
		new object[] { "RightUpLeg", "Hips", new Vector3(0.12f, -0.25f, 0.0f), new Vector3(0.09f, 0.22f, 0.09f) },
		new object[] { "RightLeg", "RightUpLeg", new Vector3(0.0f, -0.45f, 0.0f), new Vector3(0.07f, 0.2f, 0.07f) },
		new object[] { "RightFoot", "RightLeg", new Vector3(0.0f, -0.25f, 0.05f), new Vector3(0.05f, 0.04f, 0.1f) },
	};

	// the gibs that a lost limb leaves: PTGibSpawner's field, and the bones it sits on (right, left)
	static readonly string[,] s_ZombieGibs =
	{
		{ "RightLegGib", "RightUpLeg", "LeftUpLeg" },
		{ "RightFootGib", "RightLeg", "LeftLeg" },
		{ "RightArmGib", "RightArm", "LeftArm" },
		{ "RightHandGib", "RightForeArm", "LeftForeArm" },
		{ "HeadGib", "Head", "Head" },
	};

	// the zombie's animator controller: its actions, started by a bool parameter, and the parameter that ends one
	// (none: its clip plays once); walking is the locomotion that "Speed" drives
	static readonly string[,] s_ZombieActions =
	{
		{ "Attack", "AttackOver" }, { "BiteAttack", "AttackOver" }, { "CowerInFear", "CowerInFearOver" }, { "Hit", null },
		{ "ProjectileAttack", null }, { "RiseFromGround", null }, { "BurstFromGround", null }, { "StandUp", null },
		{ "SpawnIntoCrawl", null }, { "LeapDown", null }, { "LeapDownRoll", null },
	};

	static void BuildLevel()
	{
		Make("Gameplay", "Gameplay", "GameModeShootingGallery");
		Make("[Game]");
		GameObject mainCamera = Make("Main Camera", "Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.transform.position = s_vPlayerCamera;
		mainCamera.GetComponent<Camera>().fieldOfView = 45.0f;
		GameObject ground = Make("Ground", "BoxCollider");
		ground.GetComponent<BoxCollider>().size = new Vector3(40.0f, 0.2f, 60.0f);
		ground.transform.position = new Vector3(0.0f, -0.1f, 10.0f);
		GameObject zones = Make("[Zones]");
		for (int stage = 0; stage < s_afSpawnerDistance.Length; stage++)
		{
			StageZone(zones, "Stage" + (stage + 1), s_afSpawnerDistance[stage]);
		}
		Make("[OptionalObjects]");
		Make("[Cutscenes]");
		LevelBehaviours();
		LevelTargets();
	}

	// a stage's zone as the level XML names it: its camera, spawners whose waypoints lead to the player, and the runner's
	// spawner whose zombie does not stop for the player but walks past it, into the box behind it that fails the stage
	static void StageZone(GameObject zones, string name, float fDistance)
	{
		GameObject zone = Child(zones, name);
		Child(zone, name + "Camera").transform.position = s_vPlayerCamera;
		GameObject spawners = Child(zone, "Spawners");
		for (int i = 0; i < 3; i++)
		{
			float x = (i - 1) * c_fSpawnerSpacing;
			GameObject last = Child(spawners, "Waypoint" + i, "PTWaypoint");
			last.transform.position = new Vector3(x * 0.25f, 0.0f, c_fLastWaypointDistance);
			Spawner(spawners, "Spawner" + i, new Vector3(x, 0.0f, fDistance), last);
		}
		GameObject behind = Child(spawners, "RunnerWaypoint", "PTWaypoint");
		behind.transform.position = s_vRunnerWaypoint;
		Spawner(spawners, "Runner", s_vRunnerSpawner + Vector3.forward * fDistance, behind).m_NoPlayerAttack = true;
		GameObject gotPast = Child(zone, "ZombieGotPast", "BoxCollider", "PTTriggerBox");
		gotPast.transform.position = s_vGotPastBox;
		gotPast.GetComponent<BoxCollider>().size = new Vector3(20.0f, 4.0f, 2.0f);
	}

	// a spawner facing the player, with the waypoint that its zombies walk to
	static PTShootableSpawner Spawner(GameObject spawners, string name, Vector3 position, GameObject next)
	{
		GameObject spawner = Child(spawners, name, "PTWaypoint", "PTShootableSpawner");
		spawner.transform.position = position;
		spawner.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		spawner.GetComponent<PTWaypoint>().NextWaypoint = next.GetComponent<PTWaypoint>();
		// what to spawn comes from the level XML; the level's behaviours give the spawners their effect and trigger
		PTShootableSpawner spawnerScript = spawner.GetComponent<PTShootableSpawner>();
		spawnerScript.m_ObjectToSpawn = spawnerScript.m_EffectToSpawn = spawnerScript.m_TriggerOnSpawn = null;
		return spawnerScript;
	}

	static UnityEngine.Object LevelAsset(string path)
	{
		if (path == "PTSpawnablePrefabsList")
		{
			PTSpawnablePrefabsList list = new PTSpawnablePrefabsList();
			PTSpawnablePrefabDef zombie = new PTSpawnablePrefabDef();
			zombie.ResourceFileName = "Zombies/" + ZombiePrefab;
			zombie.NumToPreInstantiate = 3;
			zombie.TextureSwappers = ZombieTextureSwaps();
			PTSpawnablePrefabDef rocketZombie = new PTSpawnablePrefabDef();
			rocketZombie.ResourceFileName = "Zombies/" + RocketZombiePrefab;
			rocketZombie.NumToPreInstantiate = 1;
			rocketZombie.TextureSwappers = ZombieTextureSwaps();
			list.SpawnableResources = new[] { zombie, rocketZombie };
			return list;
		}
		if (path == "SpawnablePrefabs/Zombies/" + ZombiePrefab)
		{
			return EngineLoop.BuildAsset(Zombie);
		}
		if (path == "SpawnablePrefabs/Zombies/" + RocketZombiePrefab)
		{
			return EngineLoop.BuildAsset(RocketZombie);
		}
		return null;
	}

	// a zombie as its prefab holds it: the pawn's components on the root, a body mesh, the ragdoll's bones with
	// their hit boxes, the head shot box, a hat that flies off, and the gibs of its limbs
	static GameObject Zombie()
	{
		GameObject zombie = new GameObject(ZombiePrefab);
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		for (int i = 0; i < s_ZombieActions.GetLength(0); i++)
		{
			controller.actions[s_ZombieActions[i, 0]] = s_ZombieActions[i, 1];
		}
		zombie.AddComponent<Animator>().runtimeAnimatorController = controller;
		zombie.AddComponent<Rigidbody>();
		zombie.AddComponent<AudioSource>();
		zombie.AddComponent<CapsuleCollider>();
		zombie.layer = LayerMask.NameToLayer("EnemyPhysicsBox");
		GameObject body = new GameObject("Body");
		body.transform.SetParent(zombie.transform, false);
		body.AddComponent<SkinnedMeshRenderer>();
		body.transform.localPosition = new Vector3(0.0f, 0.9f, 0.0f);
		body.transform.localScale = new Vector3(0.6f, 1.8f, 0.4f);
		foreach (object[] def in s_ZombieBones)
		{
			Transform parent = def[1] == null ? zombie.transform : zombie.transform.Find(BonePath((string)def[1]));
			GameObject bone = new GameObject((string)def[0]);
			bone.transform.SetParent(parent, false);
			bone.transform.localPosition = (Vector3)def[2];
			bone.layer = LayerMask.NameToLayer("Ragdoll");
			bone.AddComponent<Rigidbody>().isKinematic = true;
			bone.AddComponent<BoxCollider>().size = (Vector3)def[3] * 2.0f;
		}
		Transform head = zombie.transform.Find(BonePath("Head"));
		GameObject headShot = new GameObject("PerfectHeadShot");
		headShot.transform.SetParent(head, false);
		headShot.tag = "PerfectHitBox";
		headShot.AddComponent<MeshRenderer>();
		headShot.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.34f, 0.3f);
		GameObject hat = new GameObject("Hat");
		hat.transform.SetParent(head, false);
		hat.transform.localPosition = new Vector3(0.0f, 0.2f, 0.0f);
		hat.AddComponent<Rigidbody>().isKinematic = true;
		hat.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.1f, 0.3f);
		hat.AddComponent<PTEnemyAttachment>().m_BulletCollider = hat.GetComponent<BoxCollider>();

		PTZombieSoundManager sounds = zombie.AddComponent<PTZombieSoundManager>();
		foreach (FieldInfo f in typeof(PTZombieSoundManager).GetFields())
		{
			if (f.FieldType == typeof(AudioClip))
			{
				f.SetValue(sounds, Sound("Zombie" + f.Name.Substring(1), 1.0f));
			}
		}
		zombie.AddComponent<PTRagdollToggler>();
		PTGibSpawner gibs = zombie.AddComponent<PTGibSpawner>();
		for (int i = 0; i < s_ZombieGibs.GetLength(0); i++)
		{
			typeof(PTGibSpawner).GetField(s_ZombieGibs[i, 0]).SetValue(gibs, Gib(s_ZombieGibs[i, 0], s_ZombieGibs[i, 1], s_ZombieGibs[i, 2]));
		}
		Dissolver(zombie);
		PTShootableWaypointedCharacter pawn = zombie.AddComponent<PTShootableWaypointedCharacter>();
		pawn.m_InitialHitPoints = 25;
		pawn.m_PerfectHitScore = 150;
		pawn.m_CoinDropChance = 1.0f;
		pawn.m_BaseCoinValue = 5.0f;
		ZombieLooks(zombie);
		foreach (MonoBehaviour b in zombie.GetComponentsInChildren<MonoBehaviour>())
		{
			EngineLoop.FillSerializedFields(b);
		}
		return zombie;
	}

	static string BonePath(string bone)
	{
		foreach (object[] def in s_ZombieBones)
		{
			if ((string)def[0] == bone)
			{
				return def[1] == null ? bone : BonePath((string)def[1]) + "/" + bone;
			}
		}
		return bone;
	}

	static GameObject Gib(string name, string rightBone, string leftBone)
	{
		GameObject gib = new GameObject(name);
		gib.AddComponent<Rigidbody>();
		gib.AddComponent<MeshRenderer>();
		Dissolver(gib);
		PTGib part = gib.AddComponent<PTGib>();
		part.AttachBoneRight = rightBone;
		part.AttachBoneLeft = leftBone;
		return gib;
	}

	// the dissolve's shader swaps are an asset with none to swap: the blank materials keep their shader
	static void Dissolver(GameObject go)
	{
		PTCharacterDissolverShaders shaders = new PTCharacterDissolverShaders();
		shaders.SwapDefs = new PTShaderSwapDef[0];
		go.AddComponent<PTCharacterDissolver>().ShaderSwaps = shaders;
	}

	// the HUD objects that the HUD, its helpers and the combo display look up under "[HUD]": path, components (added
	// to an object that is there already); the templates that the HUD copies ("-") are inactive in the scene
	static readonly string[] s_HUDObjects =
	{
		"HUD_2DRoot:UIRoot", "HUD_3DRoot:UIRoot", "HUD_3DRoot/HUD_Panel_LevelInfo:UIPanel", "HUD_3DRoot/HUD_Panel_LevelInfo/Label_StageName:UILabel",
		"HUD_3DRoot/Scorebox_Panel_TopLeft:TweenPosition", "HUD_3DRoot/Scorebox_Panel_TopLeft/Label_Score:UILabel",
		"HUD_3DRoot/Scorebox_Panel_TopLeft/Label_ScoreValue:UILabel,TweenScale",
		"HUD_3DRoot/Scorebox_Panel_TopLeft/Hearts_Panel/Label_Health:UILabel",
		"HUD_3DRoot/Scorebox_Panel_TopLeft/Hearts_Panel/Label_Health_Symbol:UILabel",
		"HUD_3DRoot/Scorebox_Panel_TopLeft/Stage_Info_Panel/Stage_Info:UILabel",
		"HUD_3DRoot/Scorebox_Panel_TopLeft/Stage_Info_Panel/Label_StageNumber:UILabel",
		"HUD_3DRoot/Scorebox_Panel_TopRight:TweenPosition,AudioSource",
		"HUD_3DRoot/Scorebox_Panel_TopRight/Label_TimeDigits:UILabel,TweenScale,TweenColor",
		"HUD_3DRoot/AmmoGauge_Panel_BotLeft:TweenPosition", "HUD_3DRoot/AmmoGauge_Panel_BotLeft/Label_Ammo:UILabel",
		"HUD_3DRoot/AmmoGauge_Panel_BotLeft/Label_Ammo_Loaded:UILabel", "HUD_3DRoot/AmmoGauge_Panel_BotLeft/Label_Ammo_Total:UILabel",
		"HUD_3DRoot/AmmoGauge_Panel_BotLeft/Label_Ammo_Infinite:UILabel", "HUD_3DRoot/AmmoGauge_Panel_BotLeft/Label_Ammo_Reload:UILabel",
		"HUD_3DRoot/AmmoGauge_Panel_BotLeft/BulletBar:UIProgressBar", "HUD_3DRoot/AmmoGauge_Panel_BotLeft/ReloadSlider",
		"HUD_3DRoot/AmmoGauge_Panel_BotLeft/ReloadSlider/ReloadSliderSpring:UISprite",
		"HUD_3DRoot/HUD_Panel_Reloading:TweenScale", "HUD_3DRoot/HUD_Panel_Reloading/ReloadingText:UILabel",
		"HUD_3DRoot/HUD_Panel_Reloading/ReloadProgressFill:UISprite",
		"HUD_3DRoot/Perks_Panel_BotRight:TweenPosition", "HUD_3DRoot/Perks_Panel_BotRight/PerkTemplate/Button:TweenScale",
		"HUD_3DRoot/Perks_Panel_BotRight/PerkTemplate/Button/Icon:UISprite", "HUD_3DRoot/Perks_Panel_BotRight/PerkTemplate/Button/Quantity:UILabel",
		"HUD_3DRoot/Perks_Panel_BotRight/PerkTemplate/Button/Timer:UISprite", "HUD_3DRoot/Perks_Panel_BotRight/PerkTemplate/Button/Frame:UISprite",
		"HUD_3DRoot/Perks_Panel_BotRight/PerkTemplate/ThrowIndicator:UIPanel",
		"HUD_3DRoot/HUD_PauseButton:UIButton", "HUD_3DRoot/HUD_Shield", "HUD_3DRoot/HUD_Shield/Shield_Shell:ShieldShell",
		"-HUD_3DRoot/HUD_Shield/Shield_Impact:MeshRenderer,ShieldImpact", "HUD_3DRoot/HUD_Shield/Shield_Particles:ParticleSystem,AudioSource",
		"HUD_3DRoot/HUD_PopUpMessage/HUD_Panel_PopUpMessage:UIPanel", "HUD_3DRoot/HUD_PopUpMessage/Label_PopUpMessage:UILabel",
		"HUD_3DRoot/HUD_PopUpMessage/PopUpMessageFrame:UISprite", "-HUD_3DRoot/HUD_ReloadHelper:HUDFloatingTutorialBox",
		"HUD_3DRoot/HUD_ReloadHelper/Label:TweenScale", "-HUD_3DRoot/HUD_MeleeHelper:HUDFloatingTutorialBox",
		"HUD_3DRoot/HUD_MeleeHelper/Label:TweenScale", "-HUD_2DRoot/HUD_ShootTheTarget:HUDFloatingTutorialBox",
		"HUD_2DRoot/HUD_ShootTheTarget/Label:TweenScale", "-HUD_2DRoot/HUD_AimingTutorial:HUDFloatingTutorialBox",
		"HUD_2DRoot/HUD_AimingTutorial/Label:TweenScale,AudioSource",
		"HUD_2DRoot/HUD_ScoreFloaters", "-HUD_2DRoot/HUD_ScoreFloater:HUDScoreFloater", "-HUD_2DRoot/HUD_ScoreFloater_Coin:HUDScoreFloater",
		"-HUD_2DRoot/HUD_ScoreFloater_BadHit:HUDScoreFloater", "-HUD_2DRoot/HUD_ScoreFloater_Miss:HUDScoreFloater",
		"-HUD_2DRoot/HUD_ScoreFloater_HPDebug:HUDScoreFloater", "HUD_2DRoot/HUD_ScoreFloater/m_LabelObj:UILabel",
		"HUD_2DRoot/HUD_ScoreFloater_Coin/m_LabelObj:UILabel", "HUD_2DRoot/HUD_ScoreFloater_BadHit/m_LabelObj:UILabel",
		"HUD_2DRoot/HUD_ScoreFloater_Miss/m_LabelObj:UILabel", "HUD_2DRoot/HUD_ScoreFloater_HPDebug/m_LabelObj:UILabel",
		"HUD_2DRoot/HUD_HealthBars", "-HUD_2DRoot/HUD_HealthBar:HUDHealthBar",
		"HUD_2DRoot/HUD_TargetIndicators", "-HUD_2DRoot/HUD_TargetIndicator:HUDTargetIndicator",
		"HUD_2DRoot/HUD_ClawmarksAnim", "HUD_2DRoot/HUD_ClawmarksAnim/HUD_Clawmarks:UISprite",
		"HUD_2DRoot/HUD_BloodSplats/HUD_BloodSplat1:UISprite,HUDBloodSplat", "HUD_2DRoot/HUD_BloodSplats/HUD_BloodSplat2:UISprite,HUDBloodSplat",
		"HUD_2DRoot/HUD_BloodSplats/HUD_BloodSplat3:UISprite,HUDBloodSplat",
		"HUD_2DRoot/HUD_SniperScope/SniperScope_Outer", "HUD_2DRoot/HUD_SniperScope/SniperScope_Crosshair_Top:MeshRenderer",
		"HUD_2DRoot/HUD_SniperScope/SniperScope_Crosshair_Right:MeshRenderer", "HUD_2DRoot/HUD_SniperScope/SniperScope_Crosshair_Bottom:MeshRenderer",
		"HUD_2DRoot/HUD_SniperScope/SniperScope_Crosshair_Left:MeshRenderer",
		"HUD_2DRoot/HUD_Crosshairs", "-HUD_2DRoot/HUDCrosshair_BulletHole:HUDCrosshair", "-HUD_2DRoot/HUDCrosshair_Basic:HUDCrosshair",
		"-HUD_2DRoot/HUDCrosshair_Shotgun:HUDCrosshair", "-HUD_2DRoot/HUDCrosshair_MachineGun:HUDCrosshair",
		"-HUD_2DRoot/HUD_MiniDialog_Top:HUDMiniDialogPopup", "-HUD_2DRoot/HUD_MiniDialog_Left:HUDMiniDialogPopup",
		"-HUD_2DRoot/HUD_MiniDialog_Right:HUDMiniDialogPopup",
		"HUD_KillCam", "HUDCamera2D:Camera", "HUDCamera3D:Camera",
		"HUD_Combos/HUD_Panel_Combos:UIPanel", "HUD_Combos/HUD_Panel_Combos/Combo_Box:UISprite",
		"HUD_Combos/HUD_Panel_Combos/Label_ComboText:UILabel", "HUD_Combos/HUD_Panel_Combos/Label_ComboCurrScore:UILabel,TweenScale",
		"HUD_Combos/HUD_Panel_Combos/Label_ComboMultiplier:UILabel", "HUD_Combos/HUD_Panel_Combos/Combo_Multiplier:UISprite",
		"HUD_Combos/HUD_Panel_Combos/Label_ComboTotalScore:UILabel,TweenScale",
		"HUD_Combos/HUD_Panel_Combos/Label_ComboTotalScore/Particles:ParticleSystem",
	};

	static void HUDLayout(GameObject hud)
	{
		foreach (string entry in s_HUDObjects)
		{
			string[] parts = entry.TrimStart('-').Split(':');
			Transform parent = hud.transform;
			string[] names = parts[0].Split('/');
			for (int i = 0; i < names.Length - 1; i++)
			{
				parent = parent.Find(names[i]) ?? Child(parent.gameObject, names[i]).transform;
			}
			string[] components = parts.Length > 1 ? parts[1].Split(',') : new string[0];
			Transform existing = parent.Find(names[names.Length - 1]);
			GameObject go = existing == null ? Child(parent.gameObject, names[names.Length - 1], components) : existing.gameObject;
			for (int i = 0; existing != null && i < components.Length; i++)
			{
				Wire(Add(go, Type(components[i])), 0);
			}
			go.SetActive(entry[0] != '-');
		}
		// the first-shot and aiming tutorial boxes point at the target that the level XML tags with their name, their
		// label in the box
		foreach (string tutorial in new[] { "ShootTheTarget", "AimingTutorial" })
		{
			HUDFloatingTutorialBox box = hud.transform.Find("HUD_2DRoot/HUD_" + tutorial).GetComponent<HUDFloatingTutorialBox>();
			box.ObjectChallengeTag = tutorial;
			box.Label.transform.SetParent(box.BoxRoot.transform, false);
		}
		// the HUD's cameras draw its own layer only
		foreach (Camera camera in hud.GetComponentsInChildren<Camera>())
		{
			camera.cullingMask = 0;
		}
	}

	// the failed screen's window that its tween sequence brings in, and its buttons in their two bars: with the
	// revive for gold (after the first stage) and without
	static void ChallengeFailedLayout(Transform screen)
	{
		UIScreen_ChallengeFailed failed = screen.GetComponent<UIScreen_ChallengeFailed>();
		failed.m_TweenSequencer.m_TweenObjects = new[] { Child(screen.gameObject, "Window", "TweenScale") };
		GameObject revive = MethodButton(failed.m_ButtonsWithRevive, "ReviveButton", screen.gameObject, "ReviveButtonPressed");
		failed.m_ReviveButtonLabel.transform.SetParent(revive.transform, false);
		List<UILabel> retryLabels = new List<UILabel>();
		foreach (GameObject bar in new[] { failed.m_ButtonsWithRevive, failed.m_ButtonsWithoutRevive })
		{
			retryLabels.Add(Child(MethodButton(bar, "RetryButton", screen.gameObject, "RetryButtonPressed"), "RetryLabel", "UILabel").GetComponent<UILabel>());
			MethodButton(bar, "ExitButton", screen.gameObject, "ExitButtonPressed");
		}
		failed.m_aRetryButtonLabels = retryLabels.ToArray();
	}

	// prefabs that play spawns by name (the zombies' foot shadows, the kill-cam's bullet, the coins that kills drop, the
	// weapons' effects), and the loading message that the fader shows on a restart
	static void PlayPrefabs(GameObject global)
	{
		Child(global, "AnimManager", "AnimManager");
		GlobalPrefabs prefabs = global.transform.Find("GlobalPrefabs").GetComponent<GlobalPrefabs>();
		List<GlobalPrefabs.GlobalPrefabDef> list = new List<GlobalPrefabs.GlobalPrefabDef>
		{
			PrefabDef("FootBlobShadow", 6, "MeshRenderer", "PTFootBlobShadow"),
			PrefabDef("KillCam_Bullet", 1, "MeshRenderer", "PTKillCam_Bullet"),
		};
		foreach (int value in s_CoinValues)
		{
			GlobalPrefabs.GlobalPrefabDef coin = PrefabDef("Coin_" + value, 2, "SphereCollider", "AudioSource", "PTCoinPickUp");
			coin.Prefab.layer = LayerMask.NameToLayer("TappablePickup");
			coin.Prefab.GetComponent<PTCoinPickUp>().CurrencyValue = value;
			list.Add(coin);
		}
		prefabs.PrefabList = list.ToArray();
		PickupPrefabs(prefabs);
	}

	static GlobalPrefabs.GlobalPrefabDef PrefabDef(string name, int iPoolSize, params string[] components)
	{
		GlobalPrefabs.GlobalPrefabDef def = new GlobalPrefabs.GlobalPrefabDef();
		def.Name = name;
		def.Prefab = EngineLoop.BuildAsset(() => Make(name, components));
		def.UsePoolManager = true;
		def.InitialPoolSize = iPoolSize;
		return def;
	}

	// what a gun's prefab holds for play: its shot's sound, and its damage falling to half at the end of its range
	static void GunInPlay(Weapon gun)
	{
		if (gun != null)
		{
			gun.m_SoundFire = new[] { new AudioClip() };
			gun.m_DamageFalloff = new AnimationCurve(new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 0.5f));
		}
	}
}
