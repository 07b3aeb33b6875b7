using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The behaviours that the scenes' objects carry for the engine to run, where the game's code looks for them: in
// the shared scene the letterbox manager and the global prefab, resource and weapon effect lists (single copies
// for the whole game), the festive event manager and the info bar's anchors, glow and segmented energy bar; in
// the front end the UI roots' resizer, the backgrounds' panel helpers, the map's letterboxed camera, underlines
// and star gate fragments, and the debug tools of [SceneDebug] (the one that the preloader keeps); in the in-game
// UI the level-up medal's sparkles and particles; the loading screen's spinner and cycling tips.
public static partial class SceneTable
{
	// the pooled weapon effects that the code spawns by name, how long each plays and how many the pool starts with
	static readonly string[] s_WeaponEffects = { "Tracer", "BulletImpact_Standard", "MetalImpact_Hit", "ZombieImpact_Hit", "ZombieImpact_Kill", "ZombieImpact_HeadPop" };
	const float c_fWeaponEffectLength = 0.5f;
	const int c_iWeaponEffectPool = 5;

	// the resources that the code looks up by name
	static readonly string[] s_GlobalResources = { "LoadingTexture", "NightVisionMaterial" };

	// the energy bar's segment sprites in its atlas, side by side
	static readonly string[] s_EnergySegmentSprites = { "StaminaBar_SegmentLit", "StaminaBar_SegmentUnlit", "StaminaBar_SegmentAvailable" };
	const int c_iEnergySegmentSize = 32;

	// the tips that the loading screen cycles through under its own
	static readonly string[] s_LoadingTipIDs = { "STR_TIPB_RANGE", "STR_TIPB_RELOADM", "STR_TIPB_AIMEDSHOTS" };

	// the performance test's buttons (PerformanceTestButton_<name>)
	static readonly string[] s_PerformanceButtons = { "BiteToggler", "ExtraZombieToggler", "FPSLimitToggler", "FogToggler", "LODSwitcher", "LoSpecToggler", "NightVToggler", "ObjToggler", "RagDollToggler", "ResToggler", "ShaderToggler", "ShadowToggler", "SkinnedToggler", "T4MToggler" };

	static Component On(GameObject go, string component)
	{
		Component c = Add(go, Type(component));
		Wire(c, 0);
		return c;
	}

	// the UI root's height follows the screen's shape (FrontEndResizer), as a root of fixed height
	static void Resizer(GameObject root)
	{
		UIRoot uiRoot = root.GetComponent<UIRoot>();
		uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
		uiRoot.manualHeight = 640;
		On(root, "FrontEndResizer");
	}

	static void BehavioursGlobal(GameObject global, GameObject root)
	{
		Child(global, "ScreenResizeManager", "Camera", "ScreenResizeManager");
		Resizer(root);
		Child(global, "GlobalPrefabs", "GlobalPrefabs");

		GlobalResources resources = Child(global, "GlobalResources", "GlobalResources").GetComponent<GlobalResources>();
		resources.ResourceList = new GlobalResources.GlobalResourceDef[s_GlobalResources.Length];
		for (int i = 0; i < s_GlobalResources.Length; i++)
		{
			resources.ResourceList[i] = new GlobalResources.GlobalResourceDef { Name = s_GlobalResources[i], Obj = Resources.Load(s_GlobalResources[i], i == 0 ? typeof(Texture2D) : typeof(Material)) };
		}

		GlobalWeaponEffects effects = Child(global, "GlobalWeaponEffects", "GlobalWeaponEffects").GetComponent<GlobalWeaponEffects>();
		effects.PrefabList = new GlobalWeaponEffects.GlobalWeaponEffectDef[s_WeaponEffects.Length];
		for (int i = 0; i < s_WeaponEffects.Length; i++)
		{
			string name = s_WeaponEffects[i];
			GameObject prefab = EngineLoop.BuildAsset(() => i == 0 ? Tracer(name) : Impact(name));
			effects.PrefabList[i] = new GlobalWeaponEffects.GlobalWeaponEffectDef { Name = name, Prefab = prefab, UsePoolManager = true, InitialPoolSize = c_iWeaponEffectPool };
		}

		Child(global, "FestiveEventManager", "FestiveEventManager");
		InfoBarBehaviours(global.transform.Find("GlobalInfoBar").GetComponent<PTGlobalInfoBar>(), root.GetComponent<UIRoot>());
	}

	static GameObject Tracer(string name)
	{
		GameObject tracer = Make(name, "PTTracer");
		tracer.GetComponent<PTTracer>().TrailMesh = Child(tracer, "TrailMesh", "MeshRenderer");
		return tracer;
	}

	// an impact: particles and a sound that go back to their pool when they have played
	static GameObject Impact(string name)
	{
		GameObject impact = Make(name, "ParticleSystem", "AudioSource", "PTParticleAutoDestroyPooled");
		impact.GetComponent<PTParticleAutoDestroyPooled>().m_ParticleSystems = new[] { OneShot(impact.GetComponent<ParticleSystem>(), c_fWeaponEffectLength) };
		impact.GetComponent<AudioSource>().clip = Sound(name, 0.0f);
		return impact;
	}

	// the info bar in its panel: back and buy buttons at the screen's edges with the energy between, the buy
	// button's glow and icon, and the energy bar's segments in their atlas
	static void InfoBarBehaviours(PTGlobalInfoBar infoBar, UIRoot uiRoot)
	{
		Add(infoBar.gameObject, typeof(UIPanel));
		BarAnchor(infoBar.m_BackButton.gameObject, uiRoot, FrontEndBarAnchor.FrontEndBarAnchorMode.Left);
		BarAnchor(infoBar.m_BuyButton.gameObject, uiRoot, FrontEndBarAnchor.FrontEndBarAnchorMode.Right);
		FrontEndBarAnchorBetween between = (FrontEndBarAnchorBetween)Add(infoBar.m_EnergyButton.gameObject, typeof(FrontEndBarAnchorBetween));
		between.m_LeftAnchor = infoBar.m_BackButton.gameObject;
		between.m_RightAnchor = infoBar.m_BuyButton.gameObject;

		UIWidget buyBackground = (UIWidget)Add(infoBar.m_BuyButton.gameObject, typeof(UISprite));
		UIGlowPulse glow = (UIGlowPulse)Add(infoBar.m_BuyButtonGlow.gameObject, typeof(UIGlowPulse));
		glow.ParentWidget = buyBackground;
		UIInheritColor icon = (UIInheritColor)Add(Child(infoBar.m_BuyButton.gameObject, "Icon", "UISprite"), typeof(UIInheritColor));
		icon.ParentWidget = buyBackground;

		GameObject locked = infoBar.m_EnergySegmentsLocked.gameObject;
		Object.DestroyImmediate(infoBar.m_EnergySegmentsLocked);
		infoBar.m_EnergySegmentsLocked = (UISprite)Add(locked, typeof(UISlicedSprite));

		UIAtlas atlas = (UIAtlas)Add(Child(infoBar.gameObject, "EnergyAtlas"), typeof(UIAtlas));
		atlas.spriteMaterial = new Material();
		atlas.spriteMaterial.mainTexture = new Texture2D(c_iEnergySegmentSize * s_EnergySegmentSprites.Length, c_iEnergySegmentSize);
		List<UISpriteData> sprites = new List<UISpriteData>();
		for (int i = 0; i < s_EnergySegmentSprites.Length; i++)
		{
			int border = c_iEnergySegmentSize / 4;
			sprites.Add(new UISpriteData { name = s_EnergySegmentSprites[i], x = i * c_iEnergySegmentSize, width = c_iEnergySegmentSize, height = c_iEnergySegmentSize, borderLeft = border, borderRight = border, borderTop = border, borderBottom = border });
		}
		atlas.spriteList = sprites;
		PTUISegmentedStaminaBar energyBar = infoBar.m_EnergyBar;
		energyBar.atlas = atlas;
		energyBar.litSpriteName = s_EnergySegmentSprites[0];
		energyBar.unlitSpriteName = s_EnergySegmentSprites[1];
		energyBar.focusSpriteName = s_EnergySegmentSprites[2];
		energyBar.width = 240;
		energyBar.height = c_iEnergySegmentSize;
	}

	static void BarAnchor(GameObject go, UIRoot uiRoot, FrontEndBarAnchor.FrontEndBarAnchorMode mode)
	{
		FrontEndBarAnchor anchor = (FrontEndBarAnchor)Add(go, typeof(FrontEndBarAnchor));
		anchor.m_UIRoot = uiRoot;
		anchor.m_Mode = mode;
	}

	static void BehavioursFrontEnd(GameObject root)
	{
		Resizer(root);
		GameObject frontEnd = root.transform.parent.gameObject;
		foreach (string background in new[] { "Background_Default", "Background_ScreenBlur" })
		{
			On(frontEnd.transform.Find(background).gameObject, "ZeroPanelAlpha");
		}
		Child(frontEnd.transform.Find("Background_Default").gameObject, "Backdrop", "UITiledSprite");
		Transform blur = frontEnd.transform.Find("Background_ScreenBlur");
		FrontEndAlphaBlendOnlyWhenNeeded blend = (FrontEndAlphaBlendOnlyWhenNeeded)Add(blur.gameObject, typeof(FrontEndAlphaBlendOnlyWhenNeeded));
		blend.m_UITexture = blur.Find("ScreenBlurQuad").GetComponent<UITexture>();
		Wire(blend, 0);

		// the map as the game's scene holds it: [MapScene]/ChallengeMap/Origin, a letterboxed camera, each pin's
		// underline sized to its label, and the fragments that each star gate throws when it opens
		GameObject map = GameObject.Find("[MapScene]");
		Transform origin = map.transform.Find("Origin");
		origin.parent = Child(map, "ChallengeMap").transform;
		On(map.transform.Find("MapCameraTransform/MapCamera").gameObject, "ScreenResizeCamera");
		foreach (string pin in s_MapChallenges)
		{
			On(origin.Find(pin).gameObject, "UnderlineAdjust");
			Add(origin.Find(pin + "/NewFeatureGlow").gameObject, typeof(UIGlowPulse));
		}
		foreach (FrontEndMapStargate gate in map.GetComponentsInChildren<FrontEndMapStargate>(true))
		{
			if (gate.name != "StargateTemplate" && (gate.m_AssociatedLink == null || gate.m_AssociatedLink.m_Stargate != gate))
			{
				continue;
			}
			gate.m_aFragments = new StargateFragment[4];
			for (int i = 0; i < gate.m_aFragments.Length; i++)
			{
				GameObject fragment = Child(gate.m_ExplodingElements, "Fragment" + i, "UISprite", "StargateFragment");
				fragment.transform.localPosition = new Vector3(i % 2 == 0 ? -20.0f : 20.0f, i < 2 ? 20.0f : -20.0f, 0.0f);
				gate.m_aFragments[i] = fragment.GetComponent<StargateFragment>();
			}
			gate.m_ExplodingElements.SetActive(false);
		}
		On(root.transform.Find("ChallengeMap").GetComponent<UIScreen_ChallengeMap>().m_GPButton, "PlatformShow");

		UIScreen_PlayerProfile profile = root.transform.Find("PlayerProfile").GetComponent<UIScreen_PlayerProfile>();
		GameObject nameInput = profile.m_NameInput.gameObject;
		Object.DestroyImmediate(profile.m_NameInput);
		profile.m_NameInput = (UIInput)On(nameInput, "UIInputSaved");

		SceneDebug();
	}

	// the debug tools that a scene carries in [SceneDebug]: file and version number tests, touch and light probe
	// views, the debug log, and the performance test's toggles over its hi- and lo-spec objects
	static void SceneDebug()
	{
		GameObject debug = Make("[SceneDebug]");
		Child(debug, "PTFileTest", "PTFileTest");
		Child(debug, "PTVersionNumberDebugTesting", "PTVersionNumberDebugTesting");
		Child(debug, "MultiTouchDebug", "MultiTouchDebug");
		Child(debug, "LightProbeTest", "MeshRenderer", "LightProbeTest");
		Child(debug, "sky_static", "sky_static");

		GameObject test = Child(debug, "PerformanceTest");
		GameObject hiSpec = Child(test, "HiSpecObjs", "DisableOnLowPerformanceDevices");
		GameObject loSpec = Child(test, "LoSpecObjs");
		GameObject legacy = Child(test, "LegacyObjs");
		Child(hiSpec, "Zombie", "Animator", "PerformanceTest_AnimSpeedModifier");
		GameObject floor = Child(test, "Floor", "MeshRenderer");
		((ShadowSetup)On(test, "ShadowSetup")).ShadowRecievers = new[] { floor };
		GameObject camera = Child(test, "Camera", "Camera", "LowResCamera");
		camera.GetComponent<Camera>().enabled = false;
		GameObject light = Child(test, "Light", "Light");
		foreach (string name in s_PerformanceButtons)
		{
			Component button = Add(Child(test, name, "BoxCollider"), Type("PerformanceTestButton_" + name));
			FieldInfo label = button.GetType().GetField("Name");
			if (label != null)
			{
				label.SetValue(button, name);
			}
			PerformanceTestButton_LoSpecToggler loSpecToggler = button as PerformanceTestButton_LoSpecToggler;
			if (loSpecToggler != null)
			{
				loSpecToggler.HiSpecObjs = hiSpec;
				loSpecToggler.LoSpecObjs = loSpec;
				loSpecToggler.LegacyObjs = legacy;
			}
			if (button is PerformanceTestButton_ShadowToggler)
			{
				((PerformanceTestButton_ShadowToggler)button).LightToToggle = light.GetComponent<Light>();
			}
			if (button is PerformanceTestButton_ResToggler)
			{
				((PerformanceTestButton_ResToggler)button).LRC = camera.GetComponent<LowResCamera>();
			}
			Wire(button, 0);
		}
	}

	// the level-up medal's sparkles and the particles that play on while the game is paused behind it
	static void BehavioursInGameUI(GameObject root)
	{
		UIScreen_LevelUp levelUp = root.transform.Find("LevelUp").GetComponent<UIScreen_LevelUp>();
		On(levelUp.m_Particles.gameObject, "UpdateParticlesWhenPaused");
		for (int i = 0; i < 3; i++)
		{
			GameObject go = Child(levelUp.m_Medal.m_Sparkles, "Sparkle" + i, "UISprite");
			((Sparkle)Add(go, typeof(Sparkle))).m_Sprite = go.GetComponent<UISprite>();
		}
	}

	static void LoadingScreenBehaviours(GameObject loading)
	{
		GameObject indicator = Child(loading, "LoadingIndicator");
		LoadingIndicator spinner = (LoadingIndicator)Add(indicator, typeof(LoadingIndicator));
		spinner.m_LoadingIndicatorFill = (UISprite)Add(Child(indicator, "Fill"), typeof(UIFilledSprite));
		spinner.m_LoadingIndicator = (UISprite)Add(Child(indicator, "Spinner"), typeof(UISprite));

		GameObject label = Child(loading, "MoreTips", "UILabel");
		LabelCycler tips = (LabelCycler)Add(label, typeof(LabelCycler));
		tips.m_Label = label.GetComponent<UILabel>();
		tips.m_aTextIDs = s_LoadingTipIDs;
	}
}
