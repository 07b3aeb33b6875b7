using UnityEngine;

// The front end's extras as the scenes hold them: the options' music and sound toggles, the credits group and
// the front-end camera that it moves, the profile's avatar buttons, the achievements list's rows; and in the
// shared scene the music and sound object, the notifications object (which saves the game when the phone
// leaves it) and the achievement banner.
public static partial class SceneTable
{
	// seconds that the credits camera's animation runs
	const float c_fCreditsLength = 30.0f;

	// the tunes that the code plays by name: the front end's and the challenges' (GameData.xml)
	static readonly string[] s_TuneNames = { "FrontEnd", "Farm" };

	static void ExtrasFrontEnd(GameObject root)
	{
		UIScreen_Options options = root.transform.Find("Options").GetComponent<UIScreen_Options>();
		OptionsToggle(options.m_MusicToggle, "MusicToggle", "MuteMusic", "STR_OPTIONS_MUSIC");
		OptionsToggle(options.m_SoundToggle, "SoundToggle", "MuteSound", "STR_OPTIONS_SOUND");

		GameObject profile = root.transform.Find("PlayerProfile").gameObject;
		MethodButton(profile, "NextAvatar", profile, "Button_NextAvatar");
		MethodButton(profile, "PrevAvatar", profile, "Button_PrevAvatar");
		UIScreen_PlayerProfile profileScreen = profile.GetComponent<UIScreen_PlayerProfile>();
		Child(profileScreen.m_NameChangeOfflineError, "OfflineMessage", "UILabel").GetComponent<UILabel>().text = Text.Get("STR_PROFILE_NAMECHANGE_OFFLINE");

		UIScreen_WPAchievements achievements = root.transform.Find("Achievements").GetComponent<UIScreen_WPAchievements>();
		achievements.m_UIGrid.transform.parent = achievements.m_ScrollView.transform;
		achievements.m_AchievementPanelParent = achievements.m_UIGrid.gameObject;
		GlobalWPAchievementPanel panel = (GlobalWPAchievementPanel)Add(achievements.m_AchievementPanelTemplate, typeof(GlobalWPAchievementPanel));
		Wire(panel, 0);
		panel.m_AchievementSprite.AddComponent<UISprite>();
		panel.m_QuestionMarkSprite.AddComponent<UISprite>();

		GameObject scene3D = GameObject.Find("[3DScene]") ?? Make("[3DScene]");
		GameObject mainMenuCamera = Child(scene3D, "MainMenuCamera", "Camera", "TweenTransformByObjects", "MainMenuCamera");
		GameObject credits = Make("[Credits]");
		GameObject creditsCamera = Child(credits, "Camera", "Camera", "Animation", "CreditsCamera");
		creditsCamera.GetComponent<Animation>().clip = Clip("Credits", c_fCreditsLength);
		creditsCamera.GetComponent<CreditsCamera>().m_MainMenuCamera = mainMenuCamera;
		creditsCamera.SetActive(false);
		Child(credits, "Credits_Panel").SetActive(false);
	}

	static void OptionsToggle(UIToggleLabelIcon toggle, string name, string method, string text)
	{
		toggle.name = name;
		toggle.label.name = name + "Label";
		toggle.onClickTarget = toggle.transform.parent.gameObject;
		toggle.onClickFunctionName = method;
		toggle.checkedLocalisedText = text + "_ON";
		toggle.uncheckedLocalisedText = text + "_OFF";
	}

	static void ExtrasGlobal(GameObject global, GameObject root)
	{
		GameObject musics = Child(global, "Musics", "AudioSource", "AudioSource", "AudioSource", "SoundManager", "ThemeTune");
		AudioSource[] sources = musics.GetComponents<AudioSource>();
		sources[0].loop = true;
		sources[1].loop = true;
		ThemeTune themeTune = musics.GetComponent<ThemeTune>();
		themeTune.m_TuneNames = s_TuneNames;
		themeTune.m_Tunes = new AudioClip[s_TuneNames.Length];
		for (int i = 0; i < s_TuneNames.Length; i++)
		{
			themeTune.m_Tunes[i] = Sound(s_TuneNames[i], 0.0f);
		}

		Make("PTNotifications", "PTNotifications");

		Dialog_Achievement banner = root.transform.Find("Global_Dialog_Achievement").GetComponent<Dialog_Achievement>();
		banner.m_Tweener.duration = 0.5f;
		banner.m_Tweener.onFinished.Add(new EventDelegate(banner, "AnimationEnded"));
		banner.m_iconImages = new GameObject[4];
		for (int i = 0; i < banner.m_iconImages.Length; i++)
		{
			banner.m_iconImages[i] = Child(banner.gameObject, ((Dialog_Achievement.Style)i).ToString() + "Icon", i == (int)Dialog_Achievement.Style.ScoreBeaten ? "UITexture" : "UISprite");
		}
	}
}
