/*
 * Builds each scene's objects in code rather than loading them from scene files. Build looks up a
 * scene name in s_Scenes and runs its builder, which makes root objects with Make, nests children
 * with Child and calls the layout methods of the partial class's other files. Child resolves each
 * component name with Type, adds it through Add, which gives NGUI buttons a collider, and passes
 * it to Wire, which fills empty references to the game's own MonoBehaviours with new holder
 * objects. Asset serves prefabs requested by path: a level asset if there is one, otherwise a gun
 * or gun model built from the s_Assets prefix table.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// What each scene of the game holds: the named objects that the code looks up and the game's own start
// components, as Unity's scene files would. The game's code decides which scene comes next.
public static partial class SceneTable
{
	/// <summary>
	/// the scene the table starts from; its builder makes only a PTOBBManager object.
	/// </summary>
	public const string FirstScene = "OBBScene";

	/// <summary>
	/// Type searches this assembly first, and Wire only walks types and field types declared in it.
	/// </summary>
	static readonly Assembly s_Game = typeof(PTOBBManager).Assembly;

	// front-end screens: object name as the code activates it, and the screen class
	static readonly string[,] s_FrontEndScreens =
	{
		{ "MainMenu", "UIScreen_MainMenu" },
		{ "ChallengeMap", "UIScreen_ChallengeMap" },
		{ "ChallengeDetails", "UIScreen_ChallengeDetails" },
		{ "EnergyRefill", "UIScreen_RefillEnergy" },
		{ "SpecialAgentEnergyRefill", "UIScreen_RefillEnergy" },
		{ "VIP", "UIScreen_VIP" },
		{ "LuckDraw", "UIScreen_LuckDraw" },
		{ "Liveness", "UIScreen_Liveness" },
		{ "PlayerProfile", "UIScreen_PlayerProfile" },
		{ "WeaponSelect", "UIScreen_WeaponSelect" },
		{ "WeaponDetails", "UIScreen_WeaponDetails" },
		{ "ShopSelect", "UIScreen_ShopSelect" },
		{ "CurrencyModShop", "UIScreen_CurrencyModShop" },
		{ "FreeGold", "UIScreen_FreeGold" },
		{ "Achievements", "UIScreen_WPAchievements" },
		{ "Credits", "UIScreen_Credits" },
		{ "Options", "UIScreen_Options" },
		{ "Announcement", "UIScreen_Announcement" },
		{ "SignEveryday", "UIScreen_SignEveryday" },
		{ "OnlineChallenges", "UIScreen_OnlineChallenges" },
		{ "DailyChallenge", "UIScreen_DailyChallenge" },
		{ "CoopChallenge", "UIScreen_CoopChallenge" },
		{ "ScanForPriorityMissions", "UIScreen_ScanForPriorityMissions" },
		{ "RewardsInfo", "UIScreen_RewardsInfo" },
		{ "RewardPopup", "UIScreen_RewardPopup" },
		{ "Interstitial", "UIScreen_Interstitial" },
		{ "DealInterstitial", "UIScreen_DealInterstitial" },
		{ "CurrencyDealInterstitial", "UIScreen_CurrencyDealInterstitial" },
	};

	// screens of the shared UI: dialogs over the front end and the game
	static readonly string[,] s_GlobalScreens =
	{
		{ "MessageBox", "UIScreen_Dialog_MessageBox" },
		{ "Dialog_MessageBoxMedium", "UIScreen_Dialog_MessageBoxMedium" },
		{ "Dialog_MessageBoxLarge", "UIScreen_Dialog_MessageBoxLarge" },
		{ "Dialog_AllFontTest", "UIScreen_Dialog_AllFontTestMessageBox" },
		{ "Dialog_Achievement", "UIScreen_Dialog_AchievementPrev" },
	};

	// screens of the in-game UI
	static readonly string[,] s_InGameScreens =
	{
		{ "PauseMenu", "UIScreen_PauseMenu" },
		{ "ChallengeResults", "UIScreen_ChallengeResults" },
		{ "StageResults", "UIScreen_ChallengeResults" },
		{ "ChallengeFailed", "UIScreen_ChallengeFailed" },
		{ "LevelUp", "UIScreen_LevelUp" },
		{ "Dialog_Tutorial", "UIScreen_Dialog_Tutorial" },
		{ "Dialog_PerkSelect", "UIScreen_Dialog_PerkSelect" },
		{ "EndlessContinue", "UIScreen_EndlessContinue" },
	};

	// buttons of the screens: "Name" reaches the screen's ButtonPressed("Name"), "Name:Method" calls the method
	static readonly string[][] s_ScreenButtons =
	{
		new[] { "MainMenu", "Play", "Options", "FrontEnd_MainMenu_DevMenu:DevMenu" },
		new[] { "ChallengeMap", "Back", "EnergyRefill", "GotoShop", "WeaponsButton:WeaponsButtonPressed", "ProfileButton:ProfileButtonPressed" },
		new[] { "CurrencyDealInterstitial", "ActionButton:ActionButtonPressed", "IgnoreButton:IgnoreButtonPressed" },
		new[] { "EnergyRefill", "Back", "GotoShop", "BuyButton:BuyButtonPressed" },
		new[] { "PlayerProfile", "Back", "OkButton:OkButtonPressed" },
		new[] { "Options", "Back", "Credits", "Achievements" },
		new[] { "Credits", "ExitEarly" },
		new[] { "Achievements", "Back" },
		new[] { "ShopSelect", "Back" },
		new[] { "WeaponSelect", "Back", "GotoShop", "EnergyRefill" },
		new[] { "WeaponDetails", "Back", "GotoShop", "EnergyRefill" },
		new[] { "VIP", "Back" },
		new[] { "OnlineChallenges", "Back" },
		new[] { "Liveness", "Back" },
	};

	/// <summary>
	/// Has and Build read only this map, so any scene missing from it is reported as not held; the
	/// three levels share BuildLevel.
	/// </summary>
	static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>
	{
		{ FirstScene, () => Make("PTOBBManager", "PTOBBManager") },
		{ "BootScene", BuildBootScene },
		{ "FrontEnd", BuildFrontEnd },
		{ "Global", BuildGlobal },
		{ "HUD", BuildHUD },
		{ "InGameUI", BuildInGameUI },
		{ Globals.SCENE_LOADING_SCREEN, () => LoadingScreenBehaviours(Make("[LoadingScreen]", "LoadingScreen")) },
		{ "Barn", BuildLevel },
		{ "Farm", BuildLevel },
		{ "Stables", BuildLevel },
	};

	// prefabs that the code loads by name: path prefix, and the components that the code gets from them
	static readonly string[,] s_Assets =
	{
		{ "GunPrefabs/GunModels/GunModel_", "GunModel,Animation" },
		{ "GunPrefabs/", "Weapon" },
	};

	/// <summary>
	/// LevelAsset takes priority. The s_Assets prefixes are tried in order and the first match
	/// wins, so the longer GunModel_ prefix must stay ahead of "GunPrefabs/", which would also
	/// match it.
	/// </summary>
	public static UnityEngine.Object Asset(string path, Type type)
	{
		UnityEngine.Object level = LevelAsset(path);
		if (level != null)
		{
			return level;
		}
		// the table is used only when the requested type can hold a GameObject, such as Object or
		// GameObject; a request for a component type falls through to null.
		for (int i = 0; i < s_Assets.GetLength(0) && type.IsAssignableFrom(typeof(GameObject)); i++)
		{
			if (path.StartsWith(s_Assets[i, 0]))
			{
				string[] components = s_Assets[i, 1].Split(',');
				// the object is named after the path's last segment, so
				// "GunPrefabs/GunModels/GunModel_X" becomes "GunModel_X" with GunModel and
				// Animation.
				GameObject asset = EngineLoop.BuildAsset(() => Make(path.Substring(path.LastIndexOf('/') + 1), components));
				GunInPlay(asset.GetComponent<Weapon>());
				// a gun model carries no Weapon, so WeaponInPlay only adds its clips and upgrade
				// parts; a "GunPrefabs/" gun has no GunModel, so it only gets its class and firing
				// settings.
				WeaponInPlay(asset);
				return asset;
			}
		}
		return null;
	}

	public static bool Has(string scene)
	{
		return s_Scenes.ContainsKey(scene);
	}

	public static bool Build(string scene)
	{
		Action build;
		// an unknown scene builds nothing and returns false.
		if (!s_Scenes.TryGetValue(scene, out build))
		{
			return false;
		}
		build();
		return true;
	}

	static void BuildBootScene()
	{
		GameObject booter = Make("[Booter]", "BootManager");
		Child(booter, "Splash", "UITexture", "PlatformSplashScreen");
		BuildPlatformServices();
		Make("[Initialisers]", "Sky_setting", "PTInAppPurchasing");
		Make("font_ch", "font_ch");
	}

	static void BuildFrontEnd()
	{
		GameObject frontEnd = Make("[FrontEnd]", "FrontEnd");
		GameObject root = Child(frontEnd, "FrontEnd_Root", "UIRoot");
		Child(frontEnd, "FrontEnd_Camera_2D", "Camera");
		GameObject defaultBackground = Child(frontEnd, "Background_Default", "UIPanel");
		defaultBackground.SetActive(false);
		GameObject blurBackground = Child(frontEnd, "Background_ScreenBlur", "UIPanel");
		Child(blurBackground, "ScreenBlurQuad", "UITexture");
		blurBackground.SetActive(false);
		// the screens must exist before the layout calls that follow, because those calls find
		// them by name under root.
		Screens(root, s_FrontEndScreens);
		MapScene(root);
		ArmouryLayout(root);
		ScreenButtons(root);
		OnlineLayout(frontEnd, root);
		ExtrasFrontEnd(root);
		ShopLayout(root);
		BehavioursFrontEnd(root);
	}

	static void BuildGlobal()
	{
		GameObject global = Make("[Global]");
		GameObject root = Child(global, "Global_Root", "UIRoot");
		// the camera renders only the "UI" layer; 1 << index turns the layer number into its mask
		// bit.
		Child(global, "Global_Camera_2D", "Camera").GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("UI");
		Screens(root, s_GlobalScreens);
		Child(root, "Global_Dialog_Achievement", "Dialog_Achievement").SetActive(false);
		Child(global, "GlobalInfoBar", "PTGlobalInfoBar");
		Child(global, "GlobalButtonBar", "PTGlobalButtonBar");
		MessageBoxButtons(root);
		ExtrasGlobal(global, root);
		BehavioursGlobal(global, root);
		PlayPrefabs(global);
		GlobalLevelBehaviours(global);
	}

	static void BuildHUD()
	{
		GameObject hud = Make("[HUD]");
		Child(hud, "HUD_2DRoot");
		Child(hud, "HUD_3DRoot");
		HUDLayout(hud);
		PerkButtons(hud);
		HUDCrosshairs(hud);
	}

	static void BuildInGameUI()
	{
		GameObject inGame = Make("[InGameUI]");
		GameObject root = Child(inGame, "InGameUI_Root", "UIRoot");
		Child(inGame, "InGameUI_Camera", "Camera", "ScreenBlur");
		Child(inGame, "InGameUI_BlurredScreenCapture", "UITexture");
		// the in-game screens are created and laid out while the root is still active, and the
		// root is turned off at the end so this UI starts hidden.
		Screens(root, s_InGameScreens);
		PerkSelectLayout(root.transform.Find("Dialog_PerkSelect"));
		BehavioursInGameUI(root);
		ChallengeFailedLayout(root.transform.Find("ChallengeFailed"));
		InGameScreensLayout(root);
		EndlessContinueLayout(root.transform.Find("EndlessContinue"));
		TutorialDialogLayout(root.transform.Find("Dialog_Tutorial"));
		root.SetActive(false);
	}

	// the buttons of the message boxes call their screen's methods, as UIScreenButton does
	static void MessageBoxButtons(GameObject root)
	{
		// a box can be absent because Screens skips any screen whose class does not resolve, and
		// then Find returns null.
		Transform box = root.transform.Find("MessageBox");
		if (box != null)
		{
			UIScreen_Dialog_MessageBox messageBox = box.GetComponent<UIScreen_Dialog_MessageBox>();
			MethodButton(messageBox.m_YesNoButtons, "YesButton", box.gameObject, "YesButtonPressed");
			MethodButton(messageBox.m_YesNoButtons, "NoButton", box.gameObject, "NoButtonPressed");
			MethodButton(messageBox.m_OKCancelButtons, "OKButton", box.gameObject, "OKButtonPressed");
			MethodButton(messageBox.m_OKCancelButtons, "CancelButton", box.gameObject, "CancelButtonPressed");
			MethodButton(messageBox.m_OKOnlyButtons, "OKButton", box.gameObject, "OKButtonPressed");
		}
		Transform medium = root.transform.Find("Dialog_MessageBoxMedium");
		if (medium != null)
		{
			Child(medium.gameObject, "WindowTitle", "UILabel");
			Child(medium.gameObject, "Message", "UILabel");
			MethodButton(medium.gameObject, "OkButton", medium.gameObject, "OkButtonPressed");
			MethodButton(medium.gameObject, "RetryButton", medium.gameObject, "OkButtonPressed");
			MethodButton(medium.gameObject, "XButton", medium.gameObject, "QuitButtonPressed");
			MethodButton(medium.gameObject, "QuitButton", medium.gameObject, "QuitButtonPressed");
		}
	}

	/// <summary>
	/// an entry without a colon becomes a Button whose name is also its button name. "Name:Method"
	/// becomes a MethodButton only when the method starts with a capital and ends in "Pressed". So
	/// "WeaponsButton:WeaponsButtonPressed" calls that method, while
	/// "FrontEnd_MainMenu_DevMenu:DevMenu" becomes a Button that reports "DevMenu".
	/// </summary>
	static void ScreenButtons(GameObject root)
	{
		foreach (string[] buttons in s_ScreenButtons)
		{
			Transform screen = root.transform.Find(buttons[0]);
			// a screen that was not built is skipped along with all its buttons.
			for (int i = 1; screen != null && i < buttons.Length; i++)
			{
				string[] parts = buttons[i].Split(':');
				if (parts.Length == 1 || !char.IsUpper(parts[1][0]) || !parts[1].EndsWith("Pressed"))
				{
					Button(screen.gameObject, parts[0], buttons[0], parts.Length == 1 ? parts[0] : parts[1]);
				}
				else
				{
					MethodButton(screen.gameObject, parts[0], screen.gameObject, parts[1]);
				}
			}
		}
	}

	/// <summary>
	/// column 0 is the object name and column 1 its screen class, so two names can share one class,
	/// as EnergyRefill and SpecialAgentEnergyRefill do.
	/// </summary>
	static void Screens(GameObject root, string[,] screens)
	{
		for (int i = 0; i < screens.GetLength(0); i++)
		{
			if (Type(screens[i, 1]) != null)
			{
				Child(root, screens[i, 0], screens[i, 1]);
			}
		}
	}

	// a button whose click reaches its screen's ButtonPressed through UIButtonPressedNotifier
	public static GameObject Button(GameObject parent, string name, string screen, string button)
	{
		GameObject go = Child(parent, name, "UIScreenButton", "UIButtonPressedNotifier");
		UIButtonPressedNotifier notifier = go.GetComponent<UIButtonPressedNotifier>();
		// these are set after Child has already wired the notifier, so they are not reset by that
		// fill.
		notifier.m_UIScreenName = screen;
		notifier.m_ButtonName = button;
		return go;
	}

	// a button whose click calls a method on a target, as UIScreenButton's onClickTarget does
	public static GameObject MethodButton(GameObject parent, string name, GameObject target, string method)
	{
		GameObject go = Child(parent, name);
		OnClick(go, target, method);
		return go;
	}

	// makes a scene object a button whose click calls a method on a target, as UIScreenButton's onClickTarget does
	static void OnClick(GameObject go, GameObject target, string method)
	{
		// an existing UIScreenButton is reused, so calling this again on the same object retargets
		// it instead of adding a second button.
		UIScreenButton button = go.GetComponent<UIScreenButton>() ?? (UIScreenButton)Add(go, typeof(UIScreenButton));
		button.onClickTarget = target;
		button.onClickFunctionName = method;
		EngineLoop.FillSerializedFields(button);
	}

	static Type Type(string name)
	{
		// the lookup order is the game, then UnityEngine's namespace, then the assembly holding
		// UIWidget; a game type with the same name shadows the others, and a name found nowhere
		// gives null.
		return s_Game.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name) ?? typeof(UIWidget).Assembly.GetType(name);
	}

	public static GameObject Make(string name, params string[] components)
	{
		return Child(null, name, components);
	}

	public static GameObject Child(GameObject parent, string name, params string[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		foreach (string component in components)
		{
			Type type = Type(component);
			// an unresolved name logs a warning and is skipped, so the object is still built with
			// its other components.
			if (type == null)
			{
				Debug.LogWarning("Scene table: no component " + component + " for " + name);
				continue;
			}
			Wire(Add(go, type), 0);
		}
		return go;
	}

	// NGUI buttons take touches through their collider, as every button of the scenes has one
	static Component Add(GameObject go, Type type)
	{
		// the collider is added first and only if the object has none, so a collider that is
		// already present is kept.
		if (typeof(UIButtonColor).IsAssignableFrom(type) && go.GetComponent<Collider>() == null)
		{
			go.AddComponent<BoxCollider>();
		}
		return go.AddComponent(type);
	}

	// fills a scene object's fields as the scene file would: engine and NGUI references with blank
	// placeholders, and the game's own components it refers to with objects that carry them
	static void Wire(Component component, int depth)
	{
		// engine fields are filled at every depth. Holders are created for depths 0 to 2 only: a
		// component at depth 0 gets holders wired at 1, those get holders at 2, and those holders'
		// own holders at depth 3 only have their engine fields filled, which stops the recursion.
		EngineLoop.FillSerializedFields(component);
		if (depth > 2)
		{
			return;
		}
		// the walk climbs base types while they belong to the game, and DeclaredOnly makes each
		// field come up once, from the type that declares it.
		for (Type t = component.GetType(); t != null && t.Assembly == s_Game; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// only concrete MonoBehaviour types from the game get holders; engine and NGUI
				// references are left to FillSerializedFields.
				if (!typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) || f.FieldType.Assembly != s_Game || f.FieldType.IsAbstract)
				{
					continue;
				}
				// the test follows Unity's serialization rule: the field must be public or marked
				// with SerializeField.
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
				{
					continue;
				}
				// the cast goes through Unity's null comparison, so a destroyed object counts as
				// empty, while a live reference set earlier is kept.
				if ((f.GetValue(component) as UnityEngine.Object) != null)
				{
					continue;
				}
				// each holder is named after its field and parented under the component's object,
				// so it can be found later by that name.
				GameObject holder = new GameObject(f.Name);
				holder.transform.parent = component.transform;
				Component referenced = Add(holder, f.FieldType);
				Wire(referenced, depth + 1);
				f.SetValue(component, referenced);
			}
		}
	}
}
