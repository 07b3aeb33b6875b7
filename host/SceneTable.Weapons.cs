using System;
using UnityEngine;

// What the player's weapons and other actions need of the level's scenes and prefabs: the guns by their class,
// the gun models' reload and melee clips and their upgrade parts, the HUD's perk buttons under its 3D camera, the
// grenade and the pickups that play spawns by name.
public static partial class SceneTable
{
	// the gun model's clips (name, seconds): the reload, and the melee swings that deal their blow halfway
	static readonly object[,] s_GunModelClips = { { "Reload", 1.0f }, { "Melee_Left", 0.6f }, { "Melee_Right", 0.6f } };

	// the pickups that a level spawns by name: name, contents, amount
	static readonly object[,] s_ConsumablePickups = { { "Pickup_Grenade", PTConsumablePickUp.EPickupContents.Grenade, 1 } };

	// a crate that breaks when shot, among the other targets that a level spawns by name
	const string c_strBreakable = "Crate";

	// the HUD's perk button nearest the bottom right corner: its centre from the screen's centre, and its size (NGUI units)
	static readonly Vector3 s_vPerkButton = new Vector3(498.0f, -250.0f, 0.0f);
	const float c_fPerkButtonSize = 60.0f;

	// a gun is of the class that its prefab's name begins with; the machine gun fires while held, the sniper rifle
	// aims through its scope; a gun model has its clips, and parts shown from an upgrade level on
	static void WeaponInPlay(GameObject asset)
	{
		Weapon gun = asset.GetComponent<Weapon>();
		if (gun != null)
		{
			foreach (EWeaponClass weaponClass in Enum.GetValues(typeof(EWeaponClass)))
			{
				if (asset.name.StartsWith(weaponClass.ToString()))
				{
					gun.m_Class = weaponClass;
				}
			}
			gun.m_Automatic = gun.m_Class == EWeaponClass.MachineGun;
			gun.m_ZoomType = gun.m_Class == EWeaponClass.SniperRifle ? EZoomType.FixedCrosshair : EZoomType.FloatingCrosshair;
		}
		GunModel model = asset.GetComponent<GunModel>();
		if (model == null)
		{
			return;
		}
		for (int i = 0; i < s_GunModelClips.GetLength(0); i++)
		{
			model.animation.AddClip(Clip((string)s_GunModelClips[i, 0], (float)s_GunModelClips[i, 1]), (string)s_GunModelClips[i, 0]);
		}
		EngineLoop.BuildAsset(() =>
		{
			foreach (EGunModelUpgrade upgrade in Enum.GetValues(typeof(EGunModelUpgrade)))
			{
				GunModelComponent part = Child(asset, upgrade + "Upgrade", "MeshRenderer", "GunModelComponent").GetComponent<GunModelComponent>();
				part.UpgradeType = upgrade;
				part.FirstVisibleLevel = 1;
			}
			return asset;
		});
	}

	// the perk buttons take touches through the HUD's 3D camera, which sees the HUD's root of 2 units high as NGUI's does
	static void PerkButtons(GameObject hud)
	{
		Camera camera = hud.transform.Find("HUDCamera3D").GetComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 1.0f;
		camera.transform.position = hud.transform.Find("HUD_3DRoot").position - Vector3.forward * 10.0f;
		Transform template = hud.transform.Find("HUD_3DRoot/Perks_Panel_BotRight/PerkTemplate");
		template.localPosition = s_vPerkButton;
		GameObject icon = template.Find("Button/Icon").gameObject;
		icon.layer = LayerMask.NameToLayer("NGUI - HUD 3D");
		icon.AddComponent<BoxCollider>().size = new Vector3(c_fPerkButtonSize, c_fPerkButtonSize, 1.0f);
	}

	// the grenade that the grenade perk throws, the pickups and the other targets
	static void PickupPrefabs(GlobalPrefabs prefabs)
	{
		int count = prefabs.PrefabList.Length;
		Array.Resize(ref prefabs.PrefabList, count + 2 + s_ConsumablePickups.GetLength(0));
		GlobalPrefabs.GlobalPrefabDef crate = PrefabDef(c_strBreakable, 1, "BoxCollider", "MeshRenderer", "AudioSource", "PTShootableBreakable");
		crate.Prefab.GetComponent<BoxCollider>().center = new Vector3(0.0f, 0.5f, 0.0f);
		crate.Prefab.GetComponent<PTShootableBreakable>().m_InitialHitPoints = 10;
		crate.Prefab.GetComponent<PTShootableBreakable>().m_Score = 50;
		EngineLoop.BuildAsset(() => BreakableParts(crate.Prefab));
		prefabs.PrefabList[count + 1 + s_ConsumablePickups.GetLength(0)] = crate;
		FlyingTargets(prefabs);
		GlobalPrefabs.GlobalPrefabDef grenade = PrefabDef("Grenade", 2, "Rigidbody", "SphereCollider", "MeshRenderer", "Grenade");
		grenade.Prefab.GetComponent<SphereCollider>().radius = 0.05f;
		prefabs.PrefabList[count] = grenade;
		for (int i = 0; i < s_ConsumablePickups.GetLength(0); i++)
		{
			GlobalPrefabs.GlobalPrefabDef def = PrefabDef((string)s_ConsumablePickups[i, 0], 1, "SphereCollider", "AudioSource", "PTConsumablePickUp");
			def.Prefab.layer = LayerMask.NameToLayer("TappablePickup");
			SphereCollider collider = def.Prefab.GetComponent<SphereCollider>();
			collider.radius = 0.4f;
			PTConsumablePickUp pickup = def.Prefab.GetComponent<PTConsumablePickUp>();
			pickup.m_Contents = (PTConsumablePickUp.EPickupContents)s_ConsumablePickups[i, 1];
			pickup.m_Amount = (int)s_ConsumablePickups[i, 2];
			EngineLoop.BuildAsset(() => PickupLooks(pickup));
			prefabs.PrefabList[count + 1 + i] = def;
		}
	}

	// a breakable's fragments and the larger box around it
	static GameObject BreakableParts(GameObject breakable)
	{
		Fragments(breakable, "Fragment", 0.25f);
		ExtendedHitBox(breakable, "ExtHitBox", new Vector3(0.0f, 0.5f, 0.0f), new Vector3(1.6f, 1.6f, 1.6f));
		return breakable;
	}

	// two fragments either side of a target, shown and flung when it breaks
	static void Fragments(GameObject parent, string name, float x)
	{
		for (int i = 0; i < 2; i++)
		{
			GameObject fragment = Child(parent, name + i, "MeshRenderer", "Rigidbody", "PTDebrisFragment");
			fragment.transform.localPosition = new Vector3(i == 0 ? -x : x, 0.5f, 0.0f);
			fragment.SetActive(false);
		}
	}

	// a larger box around a target that takes the shots that miss it from far away, shrinking as the player comes near
	static GameObject ExtendedHitBox(GameObject parent, string name, Vector3 centre, Vector3 size)
	{
		GameObject box = Child(parent, name, "BoxCollider", "MeshRenderer", "PTExtendedHitBox");
		box.tag = "ExtHitBox";
		box.transform.localPosition = centre;
		box.GetComponent<BoxCollider>().size = size;
		box.GetComponent<PTExtendedHitBox>().FullSizeDist = 15.0f;
		box.GetComponent<PTExtendedHitBox>().ZeroSizeDist = 2.0f;
		return box;
	}

	// a pickup's model turns and bobs in its scale node with its outline behind it, and its glow faces the camera
	static GameObject PickupLooks(PTConsumablePickUp pickup)
	{
		Add(pickup.m_ScaleNode, typeof(MeshRenderer));
		Add(pickup.m_ScaleNode, typeof(RotatePickup));
		Add(Child(pickup.m_ScaleNode, "Outline", "MeshRenderer"), typeof(PTOutlinePushBack));
		Add(pickup.m_GlowMesh, typeof(MeshRenderer));
		Add(pickup.m_GlowMesh, typeof(PTCameraFacingGlow));
		return pickup.gameObject;
	}
}
