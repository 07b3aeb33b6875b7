using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The behaviours of a level where the game places them: the level's prefab list that pools the spawners' dust,
// the weapon effect manager that pools the impacts, the gate that a spawner opens, the yard's swinging lantern and
// its glow, the windmill, the weather vane, the beacon, the chimney's smoke, the trough's ripple, the scarecrow
// that a festive event swaps, the crows that fly in late, the rooster that calls when the player comes into the
// yard, and the fence that zombies break through in a wave's cutscene; the zombie's skin and shirt swaps and its
// head's extended hit box; in the shared scene the festive events, the info bar's one-shot energy effects and
// the kill-cam bullet's spin while the game is paused.
public static partial class SceneTable
{
	// the zombie's body materials: the skin, whose texture varies (the list's texture swaps), and the shirt, one of several
	const string ZombieSkin = "ZombieFarmer_Skin";
	static readonly string[] s_ZombieShirts = { "ZombieFarmer_Shirt", "ZombieFarmer_Shirt_Red", "ZombieFarmer_Shirt_Blue" };
	static readonly string[] s_ZombieSkinTextures = { "ZombieFarmer_Skin1", "ZombieFarmer_Skin2", "ZombieFarmer_Skin3" };

	// the festive events (ID, first and last day as day, month, year: 0 this year), off unless the server's settings
	// turn them on, and the level props that each swaps for its own
	static readonly object[][] s_FestiveEvents =
	{
		new object[] { "Halloween", new Vector3(24.0f, 10.0f, 0.0f), new Vector3(2.0f, 11.0f, 0.0f), "Scarecrow" },
		new object[] { "Christmas", new Vector3(18.0f, 12.0f, 0.0f), new Vector3(31.0f, 12.0f, 0.0f), "Scarecrow" },
	};

	const float c_fSpawnDustLength = 1.0f;
	const float c_fEnergyEffectLength = 0.5f;

	static void LevelBehaviours()
	{
		// the spawners' dust, pooled by the level's prefab list; the middle spawner of the first stage comes out of the gate
		GameObject dust = EngineLoop.BuildAsset(SpawnDust);
		PrefabList prefabs = (PrefabList)Add(Make("PrefabList"), typeof(PrefabList));
		prefabs.prefabs = new[] { new PrefabListDef { Prefab = dust, UsePoolManager = true, InitialPoolSize = 3 } };
		GameObject environment = Make("[Environment]", "StaticBatch", "FakeSpecularUpdater");
		GameObject gate = Child(environment, "Gate", "Animation", "PTDoorOpener");
		gate.transform.position = new Vector3(0.0f, 0.0f, s_afSpawnerDistance[0] + 0.5f);
		gate.GetComponent<Animation>().clip = Clip("Gate_Open", 1.0f);
		gate.GetComponent<Animation>().playAutomatically = false;
		foreach (PTShootableSpawner spawner in GameObject.Find("[Zones]").GetComponentsInChildren<PTShootableSpawner>())
		{
			spawner.m_EffectToSpawn = dust;
		}
		GameObject.Find("[Zones]/Stage1/Spawners/Spawner1").GetComponent<PTShootableSpawner>().m_TriggerOnSpawn = gate;

		// the level's impacts, pooled as the weapon effect manager starts
		WeaponEffectManager impacts = (WeaponEffectManager)Add(Make("WeaponEffectManager"), typeof(WeaponEffectManager));
		impacts.m_ImpactStandard = WeaponEffect("BulletImpact_Standard");
		impacts.m_ImpactZombieFlesh = WeaponEffect("ZombieImpact_Hit");
		impacts.m_ImpactZombieHeadshot = WeaponEffect("ZombieImpact_HeadPop");

		// the yard: a lantern that swings, its glow facing the camera; the windmill turning into the wind with its
		// blades spinning; the weather vane swinging; the beacon flashing and pulsing; the chimney's smoke lit by the
		// ambient light; a ripple on the trough; the scarecrow with its outline; the crows, hidden until they fly in
		RenderSettings.ambientLight = new Color(0.6f, 0.55f, 0.45f, 1.0f);
		GameObject lantern = Child(environment, "Lantern", "Light", "SwingingLight");
		lantern.transform.position = new Vector3(-2.0f, 3.0f, 4.0f);
		PTCameraFacingGlow glow = (PTCameraFacingGlow)Add(Child(lantern, "Glow", "MeshRenderer"), typeof(PTCameraFacingGlow));
		glow.Rotate = true;
		glow.RotationSpeed = 30.0f;
		GameObject windmill = Child(environment, "Windmill", "RotateAroundY");
		windmill.transform.position = new Vector3(8.0f, 6.0f, 20.0f);
		GameObject blades = Child(windmill, "Blades", "MeshRenderer", "RotateAroundZ");
		blades.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		blades.GetComponent<RotateAroundZ>().m_Speed = 45.0f;
		GameObject vane = Child(environment, "WeatherVane", "MeshRenderer", "RotatePickup");
		vane.transform.position = new Vector3(6.0f, 5.0f, 15.0f);
		vane.GetComponent<RotatePickup>().m_Oscillate = true;
		PulseColor beacon = Child(environment, "Beacon", "MeshRenderer", "Flash", "PulseColor").GetComponent<PulseColor>();
		beacon.transform.position = new Vector3(10.0f, 4.0f, 25.0f);
		beacon.Col1 = new Color(0.4f, 0.1f, 0.0f, 1.0f);
		beacon.Col2 = new Color(1.0f, 0.3f, 0.0f, 1.0f);
		beacon.Rate = 0.5f;
		Child(environment, "ChimneySmoke", "ParticleSystem", "MeshRenderer", "PTLitParticleSystem").transform.position = new Vector3(-6.0f, 5.0f, 18.0f);
		Child(environment, "TroughRipple", "MeshRenderer", "WaterRipples").transform.position = new Vector3(3.0f, 0.5f, 5.0f);
		GameObject scarecrow = Child(environment, "Scarecrow", "MeshRenderer", "SwitchablePrefab");
		scarecrow.transform.position = new Vector3(-4.0f, 0.0f, 9.0f);
		scarecrow.GetComponent<SwitchablePrefab>().SwitchablePrefabID = "Scarecrow";
		Add(Child(scarecrow, "Outline", "MeshRenderer"), typeof(PTOutlinePushBack));
		GameObject sign = Child(scarecrow, "Sign");
		sign.transform.localPosition = new Vector3(0.0f, 2.2f, 0.0f);
		Add(Child(sign, "Label", "MeshRenderer"), typeof(CameraFacingUIElement));
		GameObject crows = Child(environment, "Crows");
		GameObject flock = Child(crows, "CrowFlock", "MeshRenderer", "DeactivateOnLoad");
		TimeDelayedActivate flyIn = (TimeDelayedActivate)Add(crows, typeof(TimeDelayedActivate));
		flyIn.ObjectToActivate = ((EnableObject)Add(crows, typeof(EnableObject))).objectToEnable = flock;
		flyIn.TimeDelay = 3.0f;

		// the rooster calls as the player's head comes into the yard
		GameObject rooster = Child(environment, "RoosterCall", "BoxCollider", "AudioSource", "AudioTrigger");
		rooster.transform.position = s_vPlayerCamera;
		rooster.GetComponent<BoxCollider>().isTrigger = true;
		rooster.GetComponent<AudioSource>().clip = Sound("Rooster", 2.0f);

		// the wave's cutscene: the fence breaks, its splinters fly and its dust settles
		GameObject cutscene = Child(GameObject.Find("[Cutscenes]"), "Cutscene_Fence");
		GameObject fence = Child(cutscene, "Fence", "MeshRenderer", "Animation", "AnimatedCutsceneObject");
		fence.transform.position = new Vector3(0.0f, 0.0f, 8.0f);
		fence.GetComponent<Animation>().clip = Clip("Fence_Break", 1.0f);
		Fragments(fence, "Splinter", 0.5f);
		GameObject fenceDust = Child(fence, "Dust", "ParticleSystem", "ParticleAutoDestroy");
		fenceDust.transform.localPosition = Vector3.zero;
		OneShot(fenceDust.GetComponent<ParticleSystem>(), 0.75f);
		fenceDust.SetActive(false);
	}

	static AnimationClip Clip(string name, float length)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	// particles that come out for the length given and live as long, then end (no loop)
	static ParticleSystem OneShot(ParticleSystem particles, float length)
	{
		particles.loop = false;
		particles.duration = length;
		particles.startLifetime = length;
		return particles;
	}

	static AudioClip Sound(string name, float length)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	// the shared scene's effect, or (a level started directly, before the shared scene) one of its own
	static GameObject WeaponEffect(string name)
	{
		GlobalWeaponEffects global = Object.FindObjectOfType<GlobalWeaponEffects>();
		foreach (GlobalWeaponEffects.GlobalWeaponEffectDef def in global == null ? new GlobalWeaponEffects.GlobalWeaponEffectDef[0] : global.PrefabList)
		{
			if (def.Name == name)
			{
				return def.Prefab;
			}
		}
		return global == null ? EngineLoop.BuildAsset(() => Impact(name)) : null;
	}

	// a spawner's dust: its particles and its thud, replayed each time it comes out of its pool, back when they end
	static GameObject SpawnDust()
	{
		GameObject dust = Make("SpawnDust", "PTPoolableSpawnAnim");
		OneShot(Child(dust, "Particles", "ParticleSystem").GetComponent<ParticleSystem>(), c_fSpawnDustLength);
		Child(dust, "Thud", "AudioSource").GetComponent<AudioSource>().clip = Sound("SpawnThud", c_fSpawnDustLength / 2.0f);
		return dust;
	}

	// the zombie's look: its body's skin (its texture swapped by the list's swaps) and shirt (one of several), and a
	// hit box around its head that is its full size from far away and shrinks as the player comes near
	static void ZombieLooks(GameObject zombie)
	{
		Renderer body = zombie.transform.Find("Body").GetComponent<Renderer>();
		Material[] shirts = new Material[s_ZombieShirts.Length];
		for (int i = 0; i < shirts.Length; i++)
		{
			shirts[i] = new Material();
			shirts[i].name = s_ZombieShirts[i];
		}
		Material skin = new Material();
		skin.name = ZombieSkin;
		body.sharedMaterials = new[] { skin, shirts[0] };
		PTTextureSwapper skinSwapper = zombie.AddComponent<PTTextureSwapper>();
		skinSwapper.m_SrcMaterial = skin;
		skinSwapper.m_IDString = "Skin";
		PTMaterialSwapper shirtSwapper = zombie.AddComponent<PTMaterialSwapper>();
		shirtSwapper.m_SrcMaterial = shirts[0];
		shirtSwapper.m_TargetMaterials = shirts;
		shirtSwapper.m_RandomizeOnStart = true;

		GameObject head = zombie.transform.Find(BonePath("Head")).gameObject;
		ExtendedHitBox(head, "HeadExtHitBox", Vector3.zero, new Vector3(0.5f, 0.55f, 0.5f)).layer = LayerMask.NameToLayer("Ragdoll");
	}

	static PTSpawnablePrefabTextureSwapper[] ZombieTextureSwaps()
	{
		PTSpawnablePrefabTextureSwapper skins = new PTSpawnablePrefabTextureSwapper();
		skins.IDString = "Skin";
		skins.TexturePath = "Zombies/Textures";
		skins.Textures = new PTSpawnablePrefabTexture[s_ZombieSkinTextures.Length];
		for (int i = 0; i < skins.Textures.Length; i++)
		{
			skins.Textures[i] = new PTSpawnablePrefabTexture { ResourceFileName = s_ZombieSkinTextures[i] };
		}
		return new[] { skins };
	}

	// the shared scene's: the festive events with the props that they swap, the info bar's energy effects that go
	// when their particles have ended, and the kill-cam bullet's spin, which plays on while the kill-cam holds the game still
	static void GlobalLevelBehaviours(GameObject global)
	{
		FestiveEventManager festive = global.transform.Find("FestiveEventManager").GetComponent<FestiveEventManager>();
		List<FestiveEvent> events = new List<FestiveEvent>();
		foreach (object[] def in s_FestiveEvents)
		{
			string prop = (string)def[3];
			GameObject replacement = EngineLoop.BuildAsset(() => Make(prop + "_" + def[0], "MeshRenderer"));
			FestiveItem item = new FestiveItem();
			Serialized(item, "strSwitchablePrefabID", prop);
			Serialized(item, "festiveReplacementPrefab", replacement);
			FestiveEvent festiveEvent = new FestiveEvent();
			Serialized(festiveEvent, "strID", def[0]);
			Serialized(festiveEvent, "startDateDMY", def[1]);
			Serialized(festiveEvent, "endDateDMY", def[2]);
			Serialized(festiveEvent, "festiveItemList", new List<FestiveItem> { item });
			events.Add(festiveEvent);
		}
		Serialized(festive, "eventsList", events);

		PTGlobalInfoBar infoBar = global.transform.Find("GlobalInfoBar").GetComponent<PTGlobalInfoBar>();
		foreach (GameObject effect in new[] { infoBar.m_EnergyUsedEffectTemplate, infoBar.m_EnergyRefilledEffectTemp })
		{
			OneShot(effect.AddComponent<ParticleSystem>(), c_fEnergyEffectLength);
			effect.AddComponent<PTParticleAutoDestroy>();
			effect.SetActive(false);
		}

		foreach (GlobalPrefabs.GlobalPrefabDef def in global.transform.Find("GlobalPrefabs").GetComponent<GlobalPrefabs>().PrefabList)
		{
			PTKillCam_Bullet bullet = def.Prefab.GetComponent<PTKillCam_Bullet>();
			if (bullet != null)
			{
				EngineLoop.BuildAsset(() =>
				{
					Animation spin = bullet.Bullet.AddComponent<Animation>();
					spin.clip = Clip("Bullet_Spin", 0.5f);
					spin.clip.wrapMode = WrapMode.Loop;
					return bullet.Bullet.AddComponent<UpdateAnimWhenPaused>().gameObject;
				});
			}
		}
	}

	// a value that the scene file holds in a private serialized field
	static void Serialized(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}
}
