using UnityEngine;

// The challenge map's 3D scene ([MapScene]: camera, pins, links, star gates, backdrop), the mission details
// screen, the pre-mission perk choice and the loading screen, as the FrontEnd, InGameUI and LoadingScreen
// scenes hold them.
public static partial class SceneTable
{
	// the map's pins in map order, and the stars that the gate on the link to the next pin asks for
	static readonly string[] s_MapChallenges = { "BarnI", "BarnII", "FarmI", "FarmII", "StablesII", "StablesIII" };
	static readonly int[] s_MapGateStars = { 1, 7, 9, 12, 13 };

	const float c_fMapPinSpacing = 600.0f;

	static void MapScene(GameObject frontEndRoot)
	{
		GameObject map = Make("[MapScene]");
		GameObject cameraTransform = Child(map, "MapCameraTransform");
		GameObject mapCamera = Child(cameraTransform, "MapCamera", "Camera", "FEScreenBlur", "TweenTransformByObjects", "MainMenuCamera");
		mapCamera.tag = "MainCamera";
		// the 640 units of the map's height fill the screen from the camera's distance of 4
		mapCamera.GetComponent<Camera>().fieldOfView = 2.0f * Mathf.Atan(0.25f) * Mathf.Rad2Deg;
		mapCamera.GetComponent<TweenTransformByObjects>().enabled = false;
		mapCamera.GetComponent<MainMenuCamera>().m_MapCamera = cameraTransform;

		GameObject origin = Child(map, "Origin", "UIRoot", "ChallengeMapGrid");
		origin.GetComponent<UIRoot>().manualHeight = 640;
		ChallengeMapGrid grid = origin.GetComponent<ChallengeMapGrid>();
		grid.m_NewFeaturePicNames = new[] { "MachineGun" };
		grid.m_NewFeaturePicTexts = new[] { Resources.Load("MachineGun", typeof(Texture2D)) as Texture2D };
		MapBackground(map, origin, cameraTransform);

		Transform screen = frontEndRoot.transform.Find("ChallengeMap");
		UIScreen_ChallengeMap mapScreen = screen.GetComponent<UIScreen_ChallengeMap>();
		screen.gameObject.AddComponent<AudioSource>();
		screen.gameObject.AddComponent<AudioSource>();
		mapScreen.BackgroundType = EUIBackground.Map;
		mapScreen.m_MainMenuCamera = mapCamera;
		mapScreen.m_MapCameraTransform = cameraTransform;
		mapScreen.m_MapRoot = origin;

		FrontEndMapChallenge previous = null;
		for (int i = 0; i < s_MapChallenges.Length; i++)
		{
			FrontEndMapChallenge pin = MapPin(origin, s_MapChallenges[i], cameraTransform);
			pin.transform.localPosition = new Vector3(i * c_fMapPinSpacing, 0.0f, 0.0f);
			if (previous != null)
			{
				previous.m_aLinks = new[] { new ChallengeMapLink { Target = pin, StarRequirement = s_MapGateStars[i - 1] } };
			}
			previous = pin;
		}

		GameObject bounds = Child(origin, "MapScrollBounds", "BoxCollider");
		bounds.layer = 2;
		bounds.GetComponent<BoxCollider>().size = new Vector3(2.0f * s_MapChallenges.Length * c_fMapPinSpacing, 640.0f, 1.0f);
		mapScreen.m_MapScrollBounds = bounds;
		Child(origin, "MapLabels", "UIPanel", "MapLabelsFader");

		// the links between the pins and their star gates, as the editor's link builder leaves them in the scene
		GameObject links = Child(origin, "[ChallengeMapLinks]");
		GameObject link = Child(links, "LinkTemplate", "MeshRenderer");
		GameObject stargate = Child(links, "StargateTemplate", "BoxCollider");
		stargate.GetComponent<BoxCollider>().size = new Vector3(100.0f, 100.0f, 1.0f);
		FrontEndMapLink linkTemplate = link.AddComponent<FrontEndMapLink>();
		linkTemplate.m_StargateTemplate = stargate.AddComponent<FrontEndMapStargate>();
		linkTemplate.m_StargateTemplate.m_AssociatedLink = linkTemplate;
		Wire(linkTemplate, 0);
		Wire(linkTemplate.m_StargateTemplate, 0);
		link.SetActive(false);
		stargate.SetActive(false);
		FrontEndMapLinkBuilder builder = links.AddComponent<FrontEndMapLinkBuilder>();
		builder.m_LinkTemplate = linkTemplate;
		builder.m_MapOrigin = origin;
		GameObject pinTemplate = Child(links, "ChallengeTemplate");
		pinTemplate.SetActive(false);
		builder.m_ChallengeTemplate = pinTemplate.AddComponent<FrontEndMapChallenge>();
		Wire(builder, 0);
		FrontEndMapLinkBuilder.Build();
		mapScreen.m_LinksRoot = links;

		ChallengeDetailsLayout(frontEndRoot.transform.Find("ChallengeDetails"));
		InterstitialButtons(frontEndRoot.transform.Find("Interstitial"));

		// away from the 2D screens, so that the map camera's rays only meet the map
		map.transform.position = new Vector3(0.0f, 100.0f, 0.0f);
	}

	static FrontEndMapChallenge MapPin(GameObject origin, string id, GameObject cameraTransform)
	{
		GameObject go = Child(origin, id, "BoxCollider");
		go.GetComponent<BoxCollider>().size = new Vector3(120.0f, 120.0f, 1.0f);
		FrontEndMapChallenge pin = go.AddComponent<FrontEndMapChallenge>();
		pin.m_ChallengeID = id;
		pin.m_Collider = go.GetComponent<Collider>();
		pin.m_MapCameraTransform = cameraTransform;
		pin.m_Root = Child(go, "Root");
		pin.m_Label = Child(pin.m_Root, "Label", "UILabel").GetComponent<UILabel>();
		pin.m_HorizBar = Child(pin.m_Root, "HorizBar", "UISprite").GetComponent<UISprite>();
		pin.m_NewBox = Child(pin.m_Root, "NewBox", "UISprite", "NewOverlay").GetComponent<UISprite>();
		pin.m_Lock = Child(pin.m_Root, "Lock", "UISprite", "Rigidbody").GetComponent<UISprite>();
		pin.m_Lock.GetComponent<Rigidbody>().isKinematic = true;
		pin.m_Lock.gameObject.SetActive(false);
		pin.m_aStars = new UISprite[3];
		for (int star = 0; star < 3; star++)
		{
			pin.m_aStars[star] = Child(pin.m_Root, "Star" + star, "UISprite").GetComponent<UISprite>();
		}
		// a new feature's picture and its changing text, shown while the mission is unplayed
		pin.m_NewFeaturePanel = Child(go, "NewFeature");
		Child(pin.m_NewFeaturePanel, "Picture", "UITexture").GetComponent<UITexture>().material = new Material();
		Child(pin.m_NewFeaturePanel, "Text", "UILabel", "NewFeatureChangingText");
		pin.m_newFeatureGlow = Child(go, "NewFeatureGlow", "UISprite");
		Wire(pin, 0);
		return pin;
	}

	// the backdrop in the map's UI units, which its scroll and the moon's arc read; the sky gradient's segments in
	// world units, where it looks up the camera
	static void MapBackground(GameObject map, GameObject origin, GameObject cameraTransform)
	{
		GameObject background = Child(origin, "MapBG", "FrontEndMapBackground");
		background.GetComponent<FrontEndMapBackground>().AttachedTo = cameraTransform;
		GameObject sky = Child(background, "SkyQuad", "UITexture");
		sky.GetComponent<UITexture>().material = new Material();
		GameObject gradient = Child(map, "SkyGradient", "MapSkyGradient");
		MapSkyGradient skyGradient = gradient.GetComponent<MapSkyGradient>();
		skyGradient.m_MapCamera = cameraTransform;
		skyGradient.m_SkyQuad = sky.GetComponent<UITexture>();
		for (int i = 0; i < 2; i++)
		{
			GameObject segment = Child(gradient, "Segment" + i, "UITexture");
			segment.transform.localPosition = new Vector3(i * 4.0f, 0.0f, 0.0f);
			segment.GetComponent<UITexture>().width = 2;
		}
		Child(background, "Moon", "MoonOnAStick");
	}

	// the mission details: its panels as the screen switches them, and its buttons in their bars
	static void ChallengeDetailsLayout(Transform screen)
	{
		UIScreen_ChallengeDetails details = screen.GetComponent<UIScreen_ChallengeDetails>();
		details.m_StoryFace.material = new Material();
		details.m_Stars = new UISprite[3];
		for (int star = 0; star < 3; star++)
		{
			details.m_Stars[star] = Child(details.m_MainPanel, "Star" + star, "UISprite").GetComponent<UISprite>();
		}
		foreach (GameObject bar in new[] { details.m_ButtonBarPlay, details.m_ButtonBarBoth })
		{
			MethodButton(bar, "PlayButton", screen.gameObject, "PlayButtonPressed");
		}
		foreach (GameObject bar in new[] { details.m_ButtonBarUpgrade, details.m_ButtonBarBoth })
		{
			MethodButton(bar, "UpgradeButton", screen.gameObject, "UpgradeButtonPressed");
		}
		Button(screen.gameObject, "Back", "ChallengeDetails", "Back");
		Button(screen.gameObject, "EnergyRefill", "ChallengeDetails", "EnergyRefill");
	}

	// the story snippet's page buttons
	static void InterstitialButtons(Transform screen)
	{
		UIScreen_Interstitial interstitial = screen.GetComponent<UIScreen_Interstitial>();
		MethodButton(interstitial.m_NextButton, "NextButton", screen.gameObject, "NextButtonPressed");
		MethodButton(interstitial.m_ActionButton, "ActionButton", screen.gameObject, "ActionButtonPressed");
		MethodButton(interstitial.m_CloseButton, "CloseButton", screen.gameObject, "CloseButtonPressed");
	}

	// the perk choice before a mission: the panel that the dialog copies for each unlocked perk, the
	// blessing's panel and the start button
	static void PerkSelectLayout(Transform screen)
	{
		UIScreen_Dialog_PerkSelect dialog = screen.GetComponent<UIScreen_Dialog_PerkSelect>();
		PerkPanel template = dialog.PerkItemTemplate.AddComponent<PerkPanel>();
		template.m_PerkPanelType = PerkPanelType.Perk;
		template.SelectButton = MethodButton(template.gameObject, "SelectButton", template.gameObject, "SelectButtonPressed");
		template.DeselectButton = MethodButton(template.gameObject, "DeselectButton", template.gameObject, "DeselectButtonPressed");
		MethodButton(template.gameObject, "BuyButton", template.gameObject, "BuyButtonPressed");
		Wire(template, 0);
		MethodButton(dialog.BlessPricePanel.gameObject, "BlessButton", dialog.BlessPricePanel.gameObject, "BlessBuyButtonPressed");
		MethodButton(dialog.Button_LetsGo, "LetsGoButton", screen.gameObject, "ContinueButtonPressed");
	}
}
