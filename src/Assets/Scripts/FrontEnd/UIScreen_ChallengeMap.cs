/*
 * Runs a horizontally scrolling level map. Init collects the active challenge nodes, links and
 * stargates from the layout, gives each challenge a left-to-right positional ID if none exists
 * yet, registers the stargates, then calls PrepareMap to refresh their state. Each frame, Process
 * runs at most one of three things in priority order: the star fill animation, the padlock drop,
 * or the unlock sequence. If none of them is running, it processes rewards and steps the touch
 * state machine (idle, dragging, auto-scrolling). UpdateCamera then eases m_vCamLookAt toward
 * m_vCamTarget, clamps it to the scroll bounds and moves the camera. The unlock sequence repeats
 * hold, link-scroll and item-display phases until CheckForUnlocks finds nothing new, then restores
 * the button bars and rebuilds the bookmarks that the prev/next chapter buttons step through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using com.outlinegames.sounds;


/// <summary>
/// A UIScreen that owns the map camera, touch scrolling, unlock animations and the map's buttons;
/// other code reaches the single instance through s_Instance.
/// </summary>
public class UIScreen_ChallengeMap : UIScreen
{
	/* editor properties */
	public GameObject m_Map;
	
	public GameObject m_MainMenuCamera;
	public GameObject m_MapCameraTransform;
	public GameObject m_MapScrollBounds;
	
	public GameObject m_MapRoot;
	public GameObject m_LinksRoot;
	
	public UITweener m_ButtonBarTweener;
	public UITweener m_NavButtonsTweener;
	
	public GameObject m_DailyChallengeButton;

	public UILabel m_ChapterTitle;
	
	/// <summary>
	/// Map units per second added to m_vCamLookAt.x in UpdateCamera. It decays each frame and is
	/// zeroed when the camera hits a scroll limit while moving toward it.
	/// </summary>
	private float m_fScrollVelocity;
	
	/// <summary>
	/// Position the camera is actually centred on, in map-local units; UpdateCamera scales it by
	/// the map root's scale and adds m_vCamOffset.
	/// </summary>
	private Vector3 m_vCamLookAt;
	/// <summary>
	/// Position a drag or ScrollTo wants the camera at; the prev/next and priority buttons measure
	/// from this value, not from m_vCamLookAt.
	/// </summary>
	private Vector3 m_vCamTarget;
	private Vector3 m_vCamOffset;
	
	/// <summary>
	/// Replaced in Init by the UIRoot manual height; multiplied by the screen aspect it gives the
	/// visible width in map units.
	/// </summary>
	private float m_fMapRootHeight = 640f;
	
	/// <summary>
	/// Start and end X for the camera move during the link phase of the unlock sequence; both are
	/// set by RefreshUnlockedLinks or UpdateUnlockSequence.
	/// </summary>
	private float m_fUnlockCamStartX;
	private float m_fUnlockCamEndX;

	private static UIScreen_ChallengeMap s_Instance;
	
	private List<FrontEndMapChallenge> m_Challenges = new List<FrontEndMapChallenge>();
	private List<FrontEndMapLink> m_ChallengeLinks = new List<FrontEndMapLink>();
	private List<FrontEndMapStargate> m_Stargates = new List<FrontEndMapStargate>();
	
	/// <summary>
	/// Index in the sorted m_Stargates of the first stargate that is not unlocked, or -1 when every
	/// stargate is unlocked; computed in Init.
	/// </summary>
	private int m_iFirstLockedStarGate = -1;
	
	/// <summary>
	/// Chapter index the title currently shows; -1 until UpdateChapterName first runs.
	/// </summary>
	private int m_iDisplayedChapterName = -1;
	private int m_iDisplayedNumPriorityMissions = -1;
	private bool m_bDisplayNotificationPopups = false;
	private bool m_bGPLoggedIn = false;
	
	/// <summary>
	/// Title opacity in the 0..1 range; it drops to 0 before the chapter text changes and rises
	/// back afterwards.
	/// </summary>
	private float m_fChapterNameFade = 1;
	/// <summary>
	/// Seconds since the screen became free of animations; rewards are processed only once this
	/// reaches c_fSmallDelayBeforeRewards.
	/// </summary>
	private float m_fDelayBeforeRewards = 0;
	
	/// <summary>
	/// Set by the static setters and consumed by Process when the screen is active, idle and
	/// untouched; at most one prompt is shown per frame.
	/// </summary>
	private static bool s_bRateThisApp;
	private static bool s_bAskForPush;
		
	/// <summary>
	/// Counts down from 1 at three units per second, so an auto-scroll takes about a third of a
	/// second.
	/// </summary>
	private float m_fAutoScrollTimer;
	private float m_fAutoScrollX0;
	private float m_fAutoScrollX1;
	
	/// <summary>
	/// Drag bookkeeping: the touch start position and the camera target at that moment, whether a
	/// held touch may still count as a tap, the total distance moved, and the time since the press.
	/// </summary>
	private EInputState m_eInputState;
	private Vector3 m_vDragStartTouchPos;
	private Vector3 m_vDragStartCamTarget;
	private bool m_bCanPressIfNotDragged;
	private float m_fDistDragged;
	private float m_fTouchSelectTimer;
	
	/// <summary>
	/// Set at the start of a drag if the map was moving faster than 500 units/s, so the touch that
	/// catches a fast scroll never selects anything.
	/// </summary>
	private bool m_DontPressDueToScrollSpeed = false;
	
	/// <summary>
	/// Leftmost camera edge, a quarter of a screen width left of the first entry in m_Challenges.
	/// </summary>
	private float m_fLeftScrollLimit;
	
	/// <summary>
	/// Unlock sequence phase timers: the hold before starting, the link scroll (counting down from
	/// m_fUnlockLinkTime) and the item display.
	/// </summary>
	private float m_fHoldUnlockSequenceTimer;
	private float m_fUnlockLinkTimer;
	private float m_fUnlockLinkTime;
	private float m_fUnlockItemTimer;
	public const float c_fHoldUnlockSequenceTime = 0.2f;			// How long to wait at start
	private const float c_fSmallDelayBeforeRewards = 0.25f;			// Wait this short time before presenting rewards in animation
	public const float c_fUnlockLinkTime = 1.75f;					// How long to spend scolling in a new link
	public const float c_fUnlockItemTime = 1.25f;					// How long to display new item (look at it before continuing)
	/// <summary>
	/// Also used as the minimum gap for the chapter and priority-mission scroll targets.
	/// </summary>
	private const float c_fScrollButtonThreshold = 64f;				// Only show scroll buttons if at least this much space

	public GameObject m_UnlockParticlesTemplate;
	public GameObject m_StarParticlesTemplate;
	public GameObject m_LinkUnlockEffectTemplate;
	
	public GameObject m_DealButton;
	public UILabel m_DealText;
	public UILabel m_DealTimer;

	public GameObject m_FacebookButton;
	public GameObject m_FreeGoldButton;
	public GameObject m_GiftButton;
	public GameObject m_SpecialAgentButton;

	public GameObject m_AchievementsButton;
	public GameObject m_LeaderboardsButton;

	public GameObject m_GPButton;

	public GameObject m_SignboardButton;

	public UIScreenButton m_NextChapterButton;
	public UIScreenButton m_PrevChapterButton;
	
	public UIScreenButton m_PriorityMissionButton;
	public UIScreenButton m_NoPriorityMissionButton;
	
	public UILabel m_PriorityMissionCount;
	
	/// <summary>
	/// When true, the next RefreshMapState centres the camera on the focus challenge and clears the
	/// unlock hold timer, then resets this flag.
	/// </summary>
	public static bool s_bFocusOnCurrentChallenge = true;

	public AudioClip m_AudioUnlockWhoosh;
	public AudioClip m_AudioUnlockChallenge;
	public AudioClip m_AudioFillStargate;
	public AudioClip m_AudioUnlockStargate;
	public AudioClip m_AudioUnlockPadlock;
	public AudioClip m_AudioMiniStar;
	public AudioClip m_AudioFeatureSqueak;

	/// <summary>
	/// Star sounds use their own source, so changing their pitch does not retune other front-end
	/// sounds.
	/// </summary>
	private AudioSource m_FEAudio;
	private AudioSource m_FEAudioMiniStar;

	/// <summary>
	/// Maximum time in seconds between press and release for a quick tap; a touch held longer can
	/// still count as a tap if it has barely moved.
	/// </summary>
	private static float s_fTouchDelay = 0.15f;

	/// <summary>
	/// Cleared after the automatic deal press, so that press fires at most once until something
	/// sets this back to true.
	/// </summary>
	public static bool isDealShow = true;

	public static void SetAskForReview()
	{
		s_bRateThisApp = true;
	}

	public static void SetAskForPush()
	{
		s_bAskForPush = true;
	}

	/// <summary>
	/// Pitch is a property of the shared source, so it applies to the clip started here and to any
	/// other clips played on that source.
	/// </summary>
	public void FEPlaySound(AudioClip clip, float pitch)
	{
		m_FEAudio.pitch = pitch;
		m_FEAudio.PlayOneShot(clip);
	}

	public void FEPlayStarSound(AudioClip clip, float pitch)
	{
		m_FEAudioMiniStar.pitch = pitch;
		m_FEAudioMiniStar.PlayOneShot(clip);
	}
	
	public override void Init()
	{
		s_Instance = this;
		
		// Reads the UIRoot height so that the scroll limits and drag scaling use the map's virtual
		// resolution.
		m_fMapRootHeight = m_MapRoot.GetComponent<UIRoot>().manualHeight;

		// Index 0 is the general effects source and index 1 the mini-star source, so two
		// AudioSource components are needed on this object.
		var audioSources = GetComponents<AudioSource>();
		DebugUtil.Assert(audioSources.Length >= 1, "Expected two audiosources on this object!");
		m_FEAudio = audioSources[0];
		m_FEAudioMiniStar = audioSources[1];

		// Get all challenge nodes from the map layout
		m_Challenges.Clear();
		// Only active children that carry FrontEndMapChallenge are collected, in hierarchy order.
		for (int i = 0; i < m_MapRoot.transform.childCount; i++)
		{
			GameObject challengeNode = m_MapRoot.transform.GetChild(i).gameObject;
			if (challengeNode.activeInHierarchy)
			{
				FrontEndMapChallenge challenge = challengeNode.GetComponent<FrontEndMapChallenge>();
				if (challenge != null) m_Challenges.Add(challenge);
			}
		}
		
		// Get all link nodes from the map layout
		m_ChallengeLinks.Clear();
		m_Stargates.Clear();
		// One link node may carry both a link and a stargate component; it is then added to both
		// lists.
		for (int i = 0; i < m_LinksRoot.transform.childCount; i++)
		{
			GameObject linkNode = m_LinksRoot.transform.GetChild(i).gameObject;
			if (linkNode.activeInHierarchy)
			{
				FrontEndMapLink link = linkNode.GetComponent<FrontEndMapLink>();
				if (link != null) m_ChallengeLinks.Add(link);

				FrontEndMapStargate star = linkNode.GetComponent<FrontEndMapStargate>();
				if (star != null) m_Stargates.Add(star);
			}
		}
		
		// Check if we've build a positional map yet
		if (m_Challenges[0].GetChallenge().GetPositionalID() == -1)
		{
			// Build initial positional map of the level order, from the left
			m_Challenges.Sort((FrontEndMapChallenge c1, FrontEndMapChallenge c2) => c1.transform.position.x.CompareTo(c2.transform.position.x));
			int iPosID = 0;
			foreach (FrontEndMapChallenge c in m_Challenges)
			{
				if (c.GetChallenge() != null)
				{
					c.GetChallenge().SetPositionalID(iPosID++);
				}
			}
		}

		// Initialise stargates
		m_Stargates.Sort((FrontEndMapStargate s1, FrontEndMapStargate s2) => s1.transform.position.x.CompareTo(s2.transform.position.x));		
		m_iFirstLockedStarGate = -1;
		int iStarGate = 0;
		foreach (FrontEndMapStargate stargate in m_Stargates)
		{
			GameData.GetInstance().RegisterStarGate(iStarGate, stargate.m_StarsRequired);
			stargate.Init(GameData.GetInstance().GetStarGate(iStarGate));

			if (!stargate.IsUnlocked() &&
				m_iFirstLockedStarGate < 0)
			{
				// Use this for jumping to chapters
				m_iFirstLockedStarGate = iStarGate;
			}

			iStarGate++;
		}

		// Visible width equals height times aspect. With a height of 640 and aspect 1.5 that is
		// 960, so the left limit sits 240 units left of the first challenge.
		float fScreenWidth = m_fMapRootHeight * ScreenResizeManager.Aspect;
		m_fLeftScrollLimit = m_Challenges[0].transform.position.x - fScreenWidth * 0.25f;
		
		// The camera sits four units back along z from the point it centres on.
		m_vCamOffset = new Vector3(0f, 0f, -4f);
		
		m_fScrollVelocity = 0f;
		
		s_bFocusOnCurrentChallenge = true;

		NGUITools.SetActive(m_GPButton, false);
		NGUITools.SetActive(m_FreeGoldButton, false);
		NGUITools.SetActive(m_AchievementsButton, false);
        NGUITools.SetActive(m_LeaderboardsButton, false);

        bool isSignDataSucceed = SignEverydayDataStore.Instance().isDataLoadSucceed && NetTimeUtil.flag;
		UIScreenButton sign = m_SignboardButton.GetComponent<UIScreenButton>();
		sign.isEnabled = isSignDataSucceed;
		
		// PrepareMap reads s_Instance, which is assigned at the top of this method.
		PrepareMap();
	}
	
	public static UIScreen_ChallengeMap GetInstance()
	{
		return s_Instance;
	}
	
	/// <summary>
	/// Falls back to the "BarnI" challenge when nothing is focused, then centres on the local x of
	/// the map node whose data matches. If several match, the last one wins; if none match, the
	/// target stays at 0. Setting the look-at to the same value means the camera jumps there
	/// without easing.
	/// </summary>
	private void SetCameraTarget()
	{
		m_vCamTarget = new Vector3(0f, 0f, 0f);

		if (GameData.GetInstance().GetFocusChallenge() == null)
		{
			GameDataChallenge focusChallenge = GameData.GetInstance().FindChallengeByID("BarnI");
			GameData.GetInstance().SetCurrentChallenge(focusChallenge);
		}

		foreach (FrontEndMapChallenge c in m_Challenges)
		{
			if (c.GetChallenge() != null &&
				c.GetChallenge() == GameData.GetInstance().GetFocusChallenge())
			{
				m_vCamTarget = new Vector3(c.transform.localPosition.x, 0f, 0f);
			}
		}
		
		m_vCamLookAt = m_vCamTarget;
	}
	
	/// <summary>
	/// Picks a screen to show instead of this one. A pending dialog snippet comes first; it is only
	/// shown when no unlock hold is pending or the snippet asks to appear before the sequence. Next
	/// comes a currency deal, which needs a connection and a platform other than mi. Otherwise a
	/// weapon deal is offered, unless the interstitial flag is set, in which case the flag is
	/// cleared so a later entry can show the deal. Returning null keeps this screen and schedules
	/// DealShow.
	/// </summary>
	public override UIScreen RedirectOnEnter()
	{
		// Check for interstitial
		List<GameDataDialogSnippet> snippets = GameData.GetInstance().GetNewDialogSnippets();
		if (snippets.Count > 0 && (m_fHoldUnlockSequenceTimer <= 0f || snippets[0].ShouldDisplayBeforeUnlockSequence()))
		{
			UIScreen_Interstitial interstitial = m_ScreenManager.FindScreenByName("Interstitial") as UIScreen_Interstitial;
			interstitial.Setup(snippets[0]);
			snippets.Remove(snippets[0]);
			
			return interstitial;
		}
		
		if (CurrencyDealManager.IsDealAvailable())
		{
			CurrencyDealDetails details = new CurrencyDealDetails();
			if (CurrencyDealManager.GetDealDetails(ref details) && PTInternet.IsConnected() && Sky_setting.pla != PhonePlatform.mi)
			{
				UIScreen_CurrencyDealInterstitial interstitial = m_ScreenManager.FindScreenByName("CurrencyDealInterstitial") as UIScreen_CurrencyDealInterstitial;
				interstitial.Setup(details);
				m_ScreenManager.ActivateScreen("CurrencyDealInterstitial");
				return interstitial;
			}
		}
		else
		{
			DealInterstitialDetails details = WeaponDealManager.GetDealDetails();
			if (details != null)
			{
				if (!UIScreen_Interstitial.s_bInterstitialActive)
				{
					if (PTInternet.IsConnected())
					{
						UIScreen_DealInterstitial interstitial = m_ScreenManager.FindScreenByName("DealInterstitial") as UIScreen_DealInterstitial;
						interstitial.Setup(details);
						m_ScreenManager.ActivateScreen("DealInterstitial");
						return interstitial;
					}
				}
				else
				{
					UIScreen_Interstitial.s_bInterstitialActive = false;
				}
			}
		}
		DealShow();
		return null;
	}

	/// <summary>
	/// Invoke finds the target by its name string, so renaming InvokeDealShow would silently stop
	/// the delayed call.
	/// </summary>
	public void DealShow() {
		Invoke("InvokeDealShow", 0.5f);
	}

	public void InvokeDealShow() {
		// All four conditions must hold. Both flags are then cleared, so one level failure
		// triggers at most one automatic deal press.
		if(GameObject.Find("FrontEnd_ChallengeMap_DealButton") != null && isDealShow && Sky_setting.DealOpen && Sky_setting.LevelFail){
			DealButtonPressed();
			isDealShow = false;
			Sky_setting.LevelFail = false;
		}
	}

	/// <summary>
	/// Re-evaluates snippet unlocks and shows the first new snippet as the Interstitial screen.
	/// This only happens once the hold timer has run out and the platform is not mi. Returns true
	/// only when that screen was activated, which lets UpdateUnlockSequence stop before restoring
	/// the buttons. With no snippets (or a running hold), DealShow is scheduled instead.
	/// </summary>
	protected bool CheckForSnippets()
	{
		GameData.GetInstance().CheckDialogSnippetUnlocks();


		List<GameDataDialogSnippet> snippets = GameData.GetInstance().GetNewDialogSnippets();
		if (snippets.Count > 0 && m_fHoldUnlockSequenceTimer <= 0f)
		{
			
			if (Sky_setting.pla != PhonePlatform.mi)
			{
				UIScreen_Interstitial interstitial = m_ScreenManager.FindScreenByName("Interstitial") as UIScreen_Interstitial;
				interstitial.Setup(snippets[0]);
				snippets.Remove(snippets[0]);
				m_ScreenManager.ActivateScreen("Interstitial");
				return true;
			}
		}
		else
		{
			DealShow();
		}

		return false;
	}


	/// <summary>
	/// The star animation is idle whenever animatedStarFrom is greater than animatedStarTo; the
	/// defaults 0 and -1 start it idle.
	/// </summary>
	int animatedStarFrom = 0;
	int animatedStarTo = -1;
	UISprite[] animatedStars = new UISprite[3];
	UIPanel starsPanel;
	float animatedStarsTimer = 0;

	/// <summary>
	/// Called from outside to fill stars from index animatedStarFrom to animatedStarTo inclusive;
	/// resets the shared timer.
	/// </summary>
	public void SetStarAnimation(int animatedStarFrom, int animatedStarTo, UISprite[] animatedStars, UIPanel starsPanel)
	{
		this.animatedStarFrom = animatedStarFrom;
		this.animatedStarTo = animatedStarTo;
		this.animatedStars = animatedStars;
		this.starsPanel = starsPanel;
		this.animatedStarsTimer = 0;
	}

	/// <summary>
	/// Fills at most one star per frame, once the timer passes (0.5 + index) * 0.5 seconds.
	/// Starting from 0, stars fill at 0.25, 0.75 and 1.25 seconds, with pitch rising 0.07 per
	/// index. The return value reflects the state before this step, so the frame that fills the
	/// last star still reports active.
	/// </summary>
	private bool UpdateStarAnimation(float fTimeStep)
	{
		bool active = animatedStarFrom <= animatedStarTo;
		if (active) {
			animatedStarsTimer += fTimeStep;

			if (animatedStarsTimer > (0.5f + animatedStarFrom) * 0.5f) {
				FEPlayStarSound (m_AudioMiniStar, 1f + 0.07f * animatedStarFrom);
				animatedStars [animatedStarFrom].spriteName = "Star_Filled";
				SpawnStarParticles (animatedStars [animatedStarFrom].transform.localPosition);
				animatedStarFrom++;
			}
		}
		return active;
	}


	/// <summary>
	/// State for one padlock that waits until startUnlockTime on the shared clock, then falls under
	/// physics for maxTimeFalling seconds before being reset.
	/// </summary>
	public class PadlockAnim
	{
		public enum State
		{
			stillLocked,
			falling
		}
		public static float maxTimeFalling = 3.0f;

		public UISprite sprite;
		public State state;
		public float startUnlockTime;
		public float mass;
		public Vector3 force;
		public Vector3 torque;
		public Vector3 originalPosition;
		public Quaternion originalRotation;
		public float timeFalling;
		

		/// <summary>
		/// Records the sprite's local pose so the padlock can be put back after its fall.
		/// </summary>
		public PadlockAnim(UISprite sprite, float startUnlockTime, float mass, Vector3 force, Vector3 torque)
		{
			this.sprite					= sprite;
			this.state					= State.stillLocked;
			this.startUnlockTime		= startUnlockTime;
			this.mass					= mass;
			this.force					= force;
			this.torque					= torque;
			this.originalPosition		= sprite.transform.localPosition;
			this.originalRotation		= sprite.transform.localRotation;
		}

	}

	/// <summary>
	/// Finished padlocks are gathered in animationsToStop and removed after the loop, because a
	/// list cannot be changed while foreach walks it.
	/// </summary>
	List<PadlockAnim> padlocksToUnlock = new List<PadlockAnim> ();
	List<PadlockAnim> animationsToStop = new List<PadlockAnim> ();
	/// <summary>
	/// Shared clock for all queued padlocks; it only resets on a call where the queue is empty.
	/// </summary>
	float timePadUnlock = 0;
	

	public void SetPadlockUnlockAnimation(PadlockAnim padLockAnim)
	{
		padlocksToUnlock.Add (padLockAnim);
	}

	/// <summary>
	/// Returns true only while some padlock is still waiting to drop, so Process can move on to the
	/// unlock sequence and input while padlocks are falling. This method still runs every frame the
	/// star animation is idle, so falling padlocks keep being timed and reset.
	/// </summary>
	private bool UpdatePadlockUnlockAnimation(float fTimeStep)
	{
		int notUnlockedYetAnims = 0;
		bool active = padlocksToUnlock.Count != 0;
		if(active) {
			timePadUnlock += fTimeStep;

			foreach (var anim in padlocksToUnlock) {
				switch (anim.state) {
				case PadlockAnim.State.stillLocked:
					if (timePadUnlock >= anim.startUnlockTime) {
						
						FEPlaySound(m_AudioUnlockPadlock, UnityEngine.Random.Range(0.8f, 1.2f));
						
						anim.sprite.spriteName = "Map_Location_Icons_UnLocked";
						// The sprite needs a Rigidbody. Turning off kinematic hands the sprite to
						// physics, and VelocityChange applies the kick and spin regardless of
						// mass.
						var rigid = anim.sprite.gameObject.GetComponent<Rigidbody>();
						rigid.isKinematic = false;
						rigid.mass = anim.mass;
						rigid.AddForce(anim.force, ForceMode.VelocityChange);
						rigid.AddTorque(anim.torque, ForceMode.VelocityChange);
						anim.state = PadlockAnim.State.falling;
					} else {
						notUnlockedYetAnims++;
					}
					break;
				case PadlockAnim.State.falling: {
						anim.timeFalling += fTimeStep;
						if (anim.timeFalling >= PadlockAnim.maxTimeFalling) {
							animationsToStop.Add(anim);
						}
						break;
					}
				}
			}

			foreach (var anim in animationsToStop) {
				
				// Puts the padlock back to a hidden, kinematic, locked state at its original pose
				// so it can be used again.
				anim.sprite.gameObject.GetComponent<Rigidbody>().isKinematic = true;
				anim.sprite.gameObject.SetActive(false);
				anim.sprite.transform.localPosition = anim.originalPosition;
				anim.sprite.transform.localRotation = anim.originalRotation;
				anim.sprite.spriteName = "Map_Location_Icons_Locked";
				padlocksToUnlock.Remove(anim);
			}
			animationsToStop.Clear();
		}

		if (!active) {
			timePadUnlock = 0;
		}
		return notUnlockedYetAnims > 0;
	}

	/// <summary>
	/// Filled by CheckForUnlocks and consumed by the link and item phases of the unlock sequence.
	/// </summary>
	List<FrontEndMapChallenge> m_UnlockedChallenges = new List<FrontEndMapChallenge>();
	List<FrontEndMapStargate> m_UnlockedStargates = new List<FrontEndMapStargate>();
	/// <summary>
	/// Camera x stops for the prev/next buttons, built in UpdateBookmarks from the left limit
	/// rightward and searched in both directions.
	/// </summary>
	List<float> m_BookmarkPositions = new List<float>();
	
	public override void Process(float fTimeStep)
	{
		UpdateNavButtons();
		UpdateGPlayLayout();

		// Set on Enter so pending push notifications are shown once, on the first frame the screen
		// is fully active.
		if (m_bDisplayNotificationPopups &&
			m_eState == EUIScreenState.Active)
		{
			// Show any push notifications we had pending
			PTBackEnd.DisplayNotificationPopups();
			m_bDisplayNotificationPopups = false;
		}
		
		// Don't process input from here if we're running another screen as modal
		if (m_ScreenManager.GetCurrentModalDialog() != null)
		{
			UpdateCamera();
			return;
		}
		
		// Run any animations in progress
		if (UpdateStarAnimation (fTimeStep)) {
		} else if (UpdatePadlockUnlockAnimation (fTimeStep)) {
		} else if (UpdateUnlockSequence ()) {
		} else {
				// No animations in progress
			if (m_eState == EUIScreenState.Active) {
				// Gradually process any resulting rewards
				m_fDelayBeforeRewards += Time.deltaTime;
				if (m_fDelayBeforeRewards >= c_fSmallDelayBeforeRewards) {
					PTBackEnd.GetRewards ().ProcessRewards ();
				}
			}
		
			m_fTouchSelectTimer += fTimeStep;
		
			switch (m_eInputState) {
			case EInputState.AutoScrolling:
				
				// The timer goes from 1 to below 0, so 1 - timer passes 1 and SmoothStep clamps to
				// 1. The last frame therefore lands exactly on m_fAutoScrollX1, and at timer 0.5
				// the camera is halfway.
				m_fAutoScrollTimer -= Time.deltaTime * 3f;
				float f = Mathf.SmoothStep(0f, 1f, 1f - m_fAutoScrollTimer);
				float fXTarget = Mathf.Lerp(m_fAutoScrollX0, m_fAutoScrollX1, f);
				m_vCamLookAt.x = fXTarget;
			
				if (m_fAutoScrollTimer < 0f) {
					m_fScrollVelocity = 0;
					m_eInputState = EInputState.Idle;
				}
			
				break;
			
			case EInputState.Idle:
			
				// A new press that is not on a UI button starts a drag. The initial screen
				// position is used, so movement before the press was detected still counts.
				if (TouchUtil.GetNumTouches() >= 1) {
					TouchUtil.Touch t = TouchUtil.GetTouch(0);
					bool bJustTouched = t.bPressed;
				
					if (bJustTouched &&
						!FrontEnd.IsScreenPointOverUIButton(t.vScreenPos)) {
						// Start drag
						m_fTouchSelectTimer = 0f;
						m_vDragStartTouchPos = t.vInitialScreenPos;
						m_bCanPressIfNotDragged = true;
						m_fDistDragged = 0;
						
						// Both the drag origin and the target snap to the current look-at, so the
						// drag continues from where the camera is shown, not from an older target.
						m_vDragStartCamTarget = m_vCamTarget = m_vCamLookAt;
						m_eInputState = EInputState.Dragging;
					
						m_DontPressDueToScrollSpeed = (Mathf.Abs(m_fScrollVelocity) > 500f);
					
					}
				} else {
					// Non-touch ones
					if (m_eState == EUIScreenState.Active) {
						if (s_bRateThisApp) {
							PTRating.RateGame(false);
							s_bRateThisApp = false;
						} else if (s_bAskForPush) {
							PTNotifications.RegisterForRemoteNotificationsBravaDex(Text.Get("STR_PUSHFAILSAFE_TITLE"), Text.Get("STR_PUSHFAILSAFE_BODY"));
							s_bAskForPush = false;
						} else {
							PTNotifications.ProcessRemoteNotifications();
						}	
					}
				}
							
				break;
			
			case EInputState.Dragging:
			{
				int iTouches = TouchUtil.GetNumTouches();
				TouchUtil.Touch t = TouchUtil.GetTouch(0);			

				if (iTouches == 1 &&
					!FrontEnd.IsScreenPointOverUIButton(t.vScreenPos)) {

					// A tap is either a release within s_fTouchDelay, or a touch held longer that
					// has moved less than 16 units. The held case latches once per drag. Taps are
					// ignored during or right after fast scrolling.
					float fTapThreshold = 16f;
					bool bTap = t.bReleased && m_fTouchSelectTimer <= s_fTouchDelay;
					bool bLatchedTap = (m_bCanPressIfNotDragged && (m_fTouchSelectTimer > s_fTouchDelay && m_fDistDragged < fTapThreshold));
					
					if (bLatchedTap) m_bCanPressIfNotDragged = false;
					
					bool bScrollVelocityTooHigh = Mathf.Abs(m_fScrollVelocity) > 500f;
					
					if ((bTap || bLatchedTap) && !m_DontPressDueToScrollSpeed && !bScrollVelocityTooHigh) {						
						// Selecting a challenge ends the drag and stops the map; taps that select
						// nothing leave the drag running.
						if (CheckForSomethingTapped(t.vScreenPos)) {
							m_fScrollVelocity = 0;
							m_eInputState = EInputState.Idle;
						}
					} else {					
						// Converts finger movement into map units, negated so the map follows the
						// finger. On a 960-unit-wide view, moving 25% of the screen to the right
						// puts the target 240 units left of the drag start.
						float fAspect = (float)Screen.width / (float)Screen.height;
						float fDeltaX = (t.vScreenPos.x - m_vDragStartTouchPos.x) / Screen.width;
						float fWidthOfScreen = fAspect * m_fMapRootHeight;
						float fDeltaCamPos = -fWidthOfScreen * fDeltaX;
						float fNewX = m_vDragStartCamTarget.x + fDeltaCamPos;
					
						// Sums the per-frame change in target, so back-and-forth movement still
						// counts toward the tap threshold.
						m_fDistDragged += Mathf.Abs(fNewX - m_vCamTarget.x);
					
						m_vCamTarget.x = fNewX;
					}
				} else if (iTouches == 0) {
					m_eInputState = EInputState.Idle;	
				}
				break;
			}
			}
		}
		
		UpdateCamera();		
		UpdateChapterName(false);

		GameData.GetInstance().GetPlayerData().TestLevelReachedAchievements();
	}
	
	/// <summary>
	/// Raycasts from the main menu camera up to 1000 units and returns true only when an unlocked
	/// challenge was selected. A locked challenge animates its feature panel; a stargate runs its
	/// unlock-now action. A "RotationCenter" object whose first child is active animates the panel
	/// of the challenge two levels above it.
	/// </summary>
	private bool CheckForSomethingTapped(Vector3 vScreenPos)
	{
		Ray ray = m_MainMenuCamera.camera.ScreenPointToRay(vScreenPos);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000))
		{
			GameObject hitObject = hit.collider.gameObject;
			
			FrontEndMapChallenge challenge = hitObject.GetComponent<FrontEndMapChallenge>();
			FrontEndMapStargate stargate = hitObject.GetComponent<FrontEndMapStargate>();
			
			if (challenge != null)
			{
				if (challenge.GetChallenge() != null)
				{

					if (!challenge.GetChallenge().IsUnlocked())
					{
						challenge.AnimateNewFeaturePanel();
					}
					
					if (challenge.GetChallenge().IsUnlocked())
					{
						// Stores the challenge ID in Sky_setting before the details screen opens.
						Sky_setting.levelName = challenge.m_ChallengeID;
						return SelectChallenge(challenge);
					}
				}
			}
			else if (stargate != null)
			{
				stargate.UnlockNowClicked();
			}
			else if (hitObject.name == "RotationCenter" && hitObject.transform != null && hitObject.transform.parent.parent != null)
			{
				var unlockAnim = hitObject.transform.GetChild(0);
				if (unlockAnim != null && unlockAnim.gameObject.activeInHierarchy)
				{
					FrontEndMapChallenge fchallenge = hitObject.transform.parent.parent.GetComponent<FrontEndMapChallenge> ();
					if (fchallenge != null)
					{
						fchallenge.AnimateNewFeaturePanel ();
					}
				}
			}

		}

		return false;
	}
	
	private void UpdateCamera(bool bSmooth = true)
	{

			// While dragging, velocity is the gap between target and look-at divided by 0.05. A
			// 10-unit gap gives 200 units/s, so the look-at chases the finger, and after release
			// the remaining velocity carries the map on.
			if (m_eInputState == EInputState.Dragging) {
				float prevCamTargetX = m_vCamTarget.x;
				float vel = (prevCamTargetX - m_vCamLookAt.x) / 0.05f;
				m_fScrollVelocity = vel;
			}

		// Decay factor per frame: at 60 fps it is about 0.95, so momentum mostly dies within about
		// a second.
		m_fScrollVelocity *= 1f - Time.deltaTime * 3f;

		m_vCamLookAt.x += m_fScrollVelocity * Time.deltaTime;

		m_vCamLookAt.y = 0;
		m_vCamLookAt.z = 0;
		
		float fAspect = (float)Screen.width / (float)Screen.height;
		float fWidthOfScreen = fAspect * m_fMapRootHeight;
		
		float fScrollMin = m_fLeftScrollLimit;
		// The right limit comes from the scroll bounds collider's world max x, divided by the map
		// scale to convert it to map-local units.
		float fScrollMax = m_MapScrollBounds.collider.bounds.max.x / m_MapRoot.transform.localScale.x;
		
		// The limits apply to the camera centre, so each is pulled in by half a screen width. If
		// the map is narrower than the view, the left clamp runs last and wins.
		fScrollMin += fWidthOfScreen * 0.5f;
		fScrollMax -= fWidthOfScreen * 0.5f;
		
		if (m_vCamLookAt.x > fScrollMax)
		{
			m_vCamLookAt.x = fScrollMax;

			if (m_fScrollVelocity > 0f) {
				m_fScrollVelocity = 0;
			}
		}

		if (m_vCamLookAt.x < fScrollMin)
		{
			m_vCamLookAt.x = fScrollMin;
			
			if (m_fScrollVelocity < 0f) {
				m_fScrollVelocity = 0;
			}
		}
		
		// Turns the map-local look-at into the camera's local position by applying the map root's
		// scale and the z offset.
		Vector3 vCamPos = m_vCamLookAt * m_MapRoot.transform.localScale.x + m_vCamOffset;
		
		m_MapCameraTransform.transform.localPosition = vCamPos;
	}
	
	/// <summary>
	/// Ignored while this screen is fading. Otherwise it plays feedback, passes the challenge and
	/// its viewport position to the details screen, and opens it; returns true on success.
	/// </summary>
	private bool SelectChallenge(FrontEndMapChallenge ch)
	{
		if (IsFading() == false) {
			UIScreen_ChallengeDetails details = UIScreen_ChallengeDetails.GetInstance();

			if (ch.GetChallenge() != null)
			{

				Vector3 ch_ScreenPos = m_MainMenuCamera.camera.WorldToViewportPoint(ch.transform.position);
				SoundManager.Play(SoundManager.ESound.UI_Navigate);
				ch.Bounce();
				
				details.Setup(ch.GetChallenge(), ch_ScreenPos);
				
				m_ScreenManager.ActivateScreen("ChallengeDetails");

				if (ch.GetChallenge().GetID().CompareTo("BarnI") == 0) {
					PTAnalytics.UJEvent("J_05_ClickFirstButton");
				}

				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Checks run in order: lockout message, then login (or a no-network message when offline),
	/// then a one-time intro snippet chosen by whether the daily challenge was ever played. Showing
	/// one of the pair marks the other as displayed, so at most one of them appears. Showing a
	/// snippet cancels opening the screen.
	/// </summary>
	public void OnlineChallengesPressed()
	{
		if ( GameDataPlayer.IsLockedOut( EPlayerLockouts.OnlineChallenges ) )
		{
			UIScreen_Dialog_MessageBox.GetInstance().ShowMessageBox(
				Text.Get( "STR_ONLINECHALLENGE_LOCKED" ),
				Text.Get( "STR_ONLINECHALLENGE_LOCKEDBODY" ),
				EMessageBoxButtons.OkOnly,
				null );
		}
		else if ( PTBackEnd.IsLoggedIn() == false  )
		{
			if ( PTInternet.IsConnected() == false )
			{
				UIScreen_Dialog_MessageBox.GetInstance().ShowMessageBox(
					Text.Get( "STR_NETWORKUNAVAILABLE" ), 
					Text.Get( "STR_NETWORKUNAVAILABLE_GENERIC" ),
					EMessageBoxButtons.OkOnly,
					null );
			}
			else
			{
				PTBackEnd.RequestLogin();
			}
		}
		else
		{
			if ( GameData.GetInstance().GetDailyData().HasEverPlayed() )
			{
				if ( GameData.GetInstance().UnlockAndDisplaySnippet( "OnlineChallenges_HasPlayedDaily" ) )
				{
					GameData.GetInstance().MarkSnippetAsDisplayed( "OnlineChallenges_NeverPlayed" );
					return;
				}
			}
			else if ( GameData.GetInstance().UnlockAndDisplaySnippet( "OnlineChallenges_NeverPlayed" ) )
			{
				GameData.GetInstance().MarkSnippetAsDisplayed( "OnlineChallenges_HasPlayedDaily" );
				return;
			}
			
		   m_ScreenManager.ActivateScreen("OnlineChallenges");
		}
	}
	
	public override void Enter()
	{
		GameData.GetInstance().GetCoopData().DisplayProgressPopup();
		
		Globals.SetFirstFrontEndScreen("ChallengeMap");

		// Places the camera from the current look-at straight away, so the first visible frame is
		// already within bounds.
		UpdateCamera(false);

		// Fires at most one journey event per entry, checking the latest milestone first.
		if (!PTAnalytics.HasFiredUJEvent("J_17_ReturnToFEPostFarm1"))
		{
			if (PTAnalytics.HasFiredUJEvent("J_16_Farm1Complete"))
			{
				PTAnalytics.UJEvent("J_17_ReturnToFEPostFarm1");
			}
			else if (PTAnalytics.HasFiredUJEvent("J_13_Stables1Complete"))
			{
				PTAnalytics.UJEvent("J_14_ReturnToFEPostStables1");
			}
			else if (PTAnalytics.HasFiredUJEvent("J_10_EndFirstMission"))
			{
				PTAnalytics.UJEvent("J_11_ReturntoFEPostBarn1");
			}
		}

		// Bookmarks are rebuilt before UpdateNavButtons because the button states are computed
		// from them.
		UpdateBookmarks();
		UpdateNavButtons();

		m_bDisplayNotificationPopups = true;
		m_fDelayBeforeRewards = 0;
		
		GameData.GetInstance().GetPlayerData().TestLevelCompletedAchievements();
	}
	/// <summary>
	/// Unity start hook. Shows the details of the last weapon once when requested. An empty or null
	/// ID returns early and leaves the request flag set.
	/// </summary>
	void Start()
	{
		if (Sky_setting.showWeaponPanel)
		{
			string itemID = Sky_setting.lastWeaponID;
			if (itemID == string.Empty || itemID == null)
			{
				return;
			}
			
			GameDataStoreWeaponItem item = GameData.GetInstance().GetStoreData().GetWeapon(itemID);
			
			UIScreen_WeaponSelect.GetInstance().ShowWeaponDetails(item);
			
			Sky_setting.showWeaponPanel = false;
		}
	}

	/// <summary>
	/// Unity per-frame hook. The deal button shows only when there is a deal, both labels exist,
	/// time remains and product data is loaded. The countdown turns red under six hours, and
	/// showing the deal hides the Facebook and special agent buttons.
	/// </summary>
	public void Update() {
		IAPDealItem deal = PTInAppPurchasing.GetAvailableDeal();
		if (m_DealButton != null) {
			if (deal != null &&
			    m_DealText != null &&
				m_DealTimer != null) {
				DateTime expireTime;
				deal.GetExpiryTime(out expireTime);
				var timeRemaining = expireTime - PTServerTime.GetDeviceDateTime();
				bool bDataAvailable = PTInAppPurchasing.ProductDataAvailable();
				if (timeRemaining.Ticks > 0 && bDataAvailable) {
					string title = PTInAppPurchasing.GetProductTitle(deal.GameID);
					string uppercaseTitle = null;
					if (title == null) {
						uppercaseTitle = Text.Get("STR_DEAL").ToUpper();
					} else {
						uppercaseTitle = title.ToUpper();
					}
					m_DealText.text = uppercaseTitle;

					// Formats the Hours, Minutes and Seconds components of the remaining time as
					// two-digit fields.
					string timerTxt = System.String.Format("{0:D2}:{1:D2}:{2:D2}", timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);

					if (timeRemaining.Hours < 6) {
						m_DealTimer.text = Text.Red() + timerTxt;
					} else {
						m_DealTimer.text = Text.White() + timerTxt;
					}

					m_DealButton.SetActive(true);

					if(m_FacebookButton != null){
						m_FacebookButton.SetActive(false);
					}
					if(m_SpecialAgentButton != null){
						m_SpecialAgentButton.SetActive(false);
					}


				} else {
					m_DealButton.SetActive(false);
				}
			} else {
				m_DealButton.SetActive(false);
			}

		}
		// The special agent button is also hidden whenever the deal button is not showing and the
		// device is online.
		if (!m_DealButton.activeInHierarchy && PTInternet.IsConnected() && m_FacebookButton != null) {

			m_SpecialAgentButton.SetActive(false);
		}
	}

	void showFreeGoldButton(bool show)
	{
		if (m_FreeGoldButton == null)
		{
			return;
		}
	}
	/// <summary>
	/// Static entry point that acts through s_Instance, so Init must have run first. It refreshes
	/// the map, then optionally re-initialises every node.
	/// </summary>
	public static void PrepareMap(bool bForceReset = false)
	{
		GameData.GetInstance().GetPlayerData().RefreshWeaponStats();
		s_Instance.RefreshMapState();
		
		if (bForceReset)
			s_Instance.ForceResetMap();
	}

	/// <summary>
	/// Re-initialises all nodes and refreshes them without animation. Stargates are re-registered
	/// by their index in the sorted list, matching the numbering used in Init.
	/// </summary>
	public void ForceResetMap()
	{
		foreach (FrontEndMapChallenge c in m_Challenges)
		{
			c.Init();
		}
		
		foreach (FrontEndMapLink l in m_ChallengeLinks)
		{
			l.RefreshState(false);
		}
		
		int iSG = 0;
		foreach (FrontEndMapStargate s in m_Stargates)
		{
			GameData.GetInstance().RegisterStarGate(iSG, s.m_StarsRequired);
			s.Init(GameData.GetInstance().GetStarGate(iSG));
			s.RefreshState(false);
			
			iSG++;
		}
	}
	
	/// <summary>
	/// Node refresh and the unlock check only run when no unlock hold is in progress. Refocusing
	/// clears the hold, so a refocus always leads to a refresh.
	/// </summary>
	public void RefreshMapState()
	{
		if (s_bFocusOnCurrentChallenge)
		{
			SetCameraTarget();
			s_bFocusOnCurrentChallenge = false;
			m_fHoldUnlockSequenceTimer = 0f;
		}
		
		UpdateCamera();
		UpdateChapterName(true);

		if (m_fHoldUnlockSequenceTimer <= 0f)
		{
			foreach (FrontEndMapChallenge c in m_Challenges)
			{
				c.RefreshState();
			}
			
			foreach (FrontEndMapLink l in m_ChallengeLinks)
			{
				l.RefreshState();
			}
			
			foreach (FrontEndMapStargate s in m_Stargates)
			{
				s.RefreshState();
			}

			BeginUnlockSequence();
		}
	}
	
	/// <summary>
	/// Compares challenge data by reference and refreshes every map node showing it.
	/// </summary>
	public void RefreshChallenge(GameDataChallenge ch)
	{
		foreach (FrontEndMapChallenge c in m_Challenges)
		{
			if (c.GetChallenge() == ch)
				c.RefreshState();
		}
	}
	
	/// <summary>
	/// Resets all phase timers. If CheckForUnlocks found anything, it starts the 0.2 s hold and
	/// hides both button bars until UpdateUnlockSequence brings them back.
	/// </summary>
	public void BeginUnlockSequence()
	{
		m_fHoldUnlockSequenceTimer = 0f;
		m_fUnlockLinkTimer = 0f;
		m_fUnlockItemTimer = 0f;
		
		bool bHaveUnlocks = CheckForUnlocks();
		if (bHaveUnlocks)
		{
			m_fHoldUnlockSequenceTimer = c_fHoldUnlockSequenceTime;
			
			NGUITools.SetActive(m_ButtonBarTweener.gameObject, false);
			NGUITools.SetActive(m_NavButtonsTweener.gameObject, false);			
		}
	}
	
	/// <summary>
	/// Runs hold, then link scroll, then item display, returning true while any phase is running so
	/// Process skips input. The hold countdown pauses while this screen fades, a modal dialog is
	/// open or a full-screen fade is active.
	/// </summary>
	public bool UpdateUnlockSequence()
	{
		bool bComplete = false;
	
		if (m_fHoldUnlockSequenceTimer > 0f)
		{
			bComplete = true;
			
			// Don't allow if active modal dialog
			if (IsFading())
				return bComplete;
				
			if (m_ScreenManager.IsModalDialogActive())
				return bComplete;
				
			if (FrontEnd.GetInstance().IsFullScreenFadeActive())
				return bComplete;
				
			m_fHoldUnlockSequenceTimer -= Time.deltaTime;
				
			if (m_fHoldUnlockSequenceTimer <= 0f)
			{
				// Initial delay done
				m_fHoldUnlockSequenceTimer = 0f;
			
				// See if we need to expose further areas of the map
				if (RefreshUnlockedLinks())
				{
					// Bring new links into view
					m_fUnlockLinkTime = c_fUnlockLinkTime;
					m_fUnlockLinkTimer = m_fUnlockLinkTime;
				}
				else if (m_UnlockedStargates.Count > 0)
				{
					m_fUnlockCamEndX = m_UnlockedStargates[0].transform.localPosition.x;
					float fDistToMove = Mathf.Abs(m_fUnlockCamStartX - m_fUnlockCamEndX);
					// Duration grows half a second per 960 units, limited to 0.5–3 s. A 960-unit
					// move takes 1.0 s and a 4800-unit move takes 3.0 s.
					m_fUnlockLinkTime = Mathf.Clamp(0.5f + fDistToMove / 960f * 0.5f, 0.5f, 3f);
					m_fUnlockLinkTimer = m_fUnlockLinkTime;
				}
				else
				{
					// A tiny link timer skips the scroll and moves on to the item phase on the
					// next frame.
					m_fUnlockLinkTimer = 0.01f;
				}
			}
		}
		
		if (m_fUnlockLinkTimer > 0f)
		{
			bComplete = true;
			
			m_fUnlockLinkTimer -= Time.deltaTime;
			m_fScrollVelocity = 0f;
			m_eInputState = EInputState.Idle;
			
			// The blend weight falls from 1 to 0 as the timer runs down, so the camera eases from
			// the start X to the end X. Input is frozen meanwhile.
			m_vCamLookAt.x = Mathf.Lerp(m_fUnlockCamEndX, m_fUnlockCamStartX, Mathf.SmoothStep(0f, 1f, m_fUnlockLinkTimer / m_fUnlockLinkTime));
			
			if (m_fUnlockLinkTimer <= 0f)
			{
				// Link phase complete, now display unlock items
				m_fUnlockLinkTimer = 0f;
				
				m_fUnlockItemTimer = c_fUnlockItemTime;
				
				RefreshUnlockedItems();
			}
		}
		else if (m_fUnlockItemTimer > 0f)
		{
			bComplete = true;
				
			m_fUnlockItemTimer -= Time.deltaTime;
			
			if (m_fUnlockItemTimer <= 0f)
			{
				m_fUnlockItemTimer = 0f;
				
				// Checks again so chained unlocks play one after another; for example, challenges
				// held back while a stargate opened get their own pass.
				bool bAnotherUnlock = CheckForUnlocks();
				if (bAnotherUnlock)
				{
					if (RefreshUnlockedLinks())
					{
						m_fUnlockLinkTime = c_fUnlockLinkTime;
						m_fUnlockLinkTimer = m_fUnlockLinkTime;
					}
					else
					{
						m_fUnlockLinkTimer = 0.01f; // This allows it to trigger next unlocks instantly showing items
					}
				}
				else
				{
					// If a snippet screen opens, the buttons stay hidden for now. On a later frame
					// all timers are zero, and the block at the end of this method restores them.
					if (CheckForSnippets())
						return bComplete;
					
					NGUITools.SetActive(m_ButtonBarTweener.gameObject, true);
					m_ButtonBarTweener.Play(true);
					// Hack to force reset tween to start, so we don't see it already offscreen if error in SetStartToCurrentValue occurs
					m_ButtonBarTweener.Reset();
					m_ButtonBarTweener.Play(true);
					
					NGUITools.SetActive(m_NavButtonsTweener.gameObject, true);
					m_NavButtonsTweener.Play(true);
					// Hack to force reset tween to start, so we don't see it already offscreen if error in SetStartToCurrentValue occurs
					m_NavButtonsTweener.Reset();
					m_NavButtonsTweener.Play(true);
					
					// Marks the sequence finished, then updates priority missions, saves,
					// refreshes back-end support and rebuilds the bookmarks.
					bComplete = false;
					
					GameData.GetInstance().GetCoopData().UpdatePriorityMissions();
					
					GameData.GetInstance().Save();
					PTBackEnd.UpdateBackEndSupported();
					
					UpdateBookmarks();
				}
			}
		}

		// Make sure the overlay is visible if we're at the top-level
		if (m_eState != EUIScreenState.FadingOut &&
			bComplete == false &&
			m_ButtonBarTweener.gameObject.activeInHierarchy == false)
		{
			NGUITools.SetActive(m_ButtonBarTweener.gameObject, true);
			m_ButtonBarTweener.Play(true);			
			NGUITools.SetActive(m_NavButtonsTweener.gameObject, true);
			m_NavButtonsTweener.Play(true);
		}
		
		return bComplete;
	}
	
	/// <summary>
	/// Stargates refresh with animation. One that is now unlocked gets particles and the unlock
	/// sound; one still locked only plays the fill sound. Newly unlocked challenges each get
	/// particles and a randomly pitched sound.
	/// </summary>
	private bool RefreshUnlockedItems()
	{
		foreach (FrontEndMapStargate s in m_UnlockedStargates)
		{
			s.RefreshState(true);

			if (s.IsUnlocked())
			{
				SpawnUnlockParticles(s.transform.localPosition);
				FEPlaySound(m_AudioUnlockStargate, 1f);
			}
			else
			{
				FEPlaySound(m_AudioFillStargate, 1f);
			}
		}
		
		foreach (FrontEndMapChallenge c in m_UnlockedChallenges)
		{
			c.RefreshState(true);
			SpawnUnlockParticles(c.transform.localPosition);
			FEPlaySound(m_AudioUnlockChallenge, UnityEngine.Random.Range(0.8f, 1.2f));
		}
		
		return true;
	}
	
	/// <summary>
	/// Refreshes the links of unlocked stargates and the links that lead to unlocked challenges.
	/// The scroll end is the largest x among those nodes; because it starts at 0, only positive
	/// positions can be chosen. Returns true only when a still-locked stargate link or a challenge
	/// link was refreshed.
	/// </summary>
	private bool RefreshUnlockedLinks()
	{
		bool bRefresh = false;
		float fEndX = 0f;

		foreach (FrontEndMapStargate s in m_UnlockedStargates)
		{
			if (s.m_AssociatedLink != null)
			{
				s.m_AssociatedLink.RefreshState(true);
				
				// Hack to use link positions to find out where to scroll when we unlock another stargate
				if (!s.IsUnlocked())
					bRefresh = true;
					
				float fX = s.transform.localPosition.x;
				if (fX > fEndX) fEndX = fX;
			}
		}
		
		foreach (FrontEndMapChallenge c in m_UnlockedChallenges)
		{
			foreach (FrontEndMapLink l in m_ChallengeLinks)
			{
				if (l.m_Link.Target == c)
				{
					l.RefreshState(true);
					bRefresh = true;
				
					float fX = c.transform.localPosition.x;
					if (fX > fEndX) fEndX = fX;
				}
			}
		}
		
		// With nothing to reveal, start and end are both the current look-at, so a link phase
		// would not move the camera.
		m_fUnlockCamStartX = m_vCamLookAt.x;
		m_fUnlockCamEndX = m_vCamLookAt.x;
		
		if (bRefresh)
		{
			m_fUnlockCamEndX = fEndX;
			FEPlaySound(m_AudioUnlockWhoosh, UnityEngine.Random.Range(0.8f, 1.2f));
		}

		return bRefresh;
	}
	
	public void SpawnUnlockParticles(Vector3 vLocalPosition)
	{
		// Saves the template's local scale and rotation before reparenting, because setting parent
		// keeps the world transform and would change the local values.
		GameObject go = Instantiate(m_UnlockParticlesTemplate) as GameObject;
		
		Vector3 vLocalScale = go.transform.localScale;
		Quaternion ltmp = go.transform.localRotation;
		
		go.transform.parent = m_MapRoot.transform;
		go.transform.localPosition = vLocalPosition;
		
		go.transform.localScale = vLocalScale;
		go.transform.localRotation = ltmp;
		go.SetActive(true);
	}

	public void SpawnStarParticles(Vector3 vLocalPosition)
	{
		GameObject go = Instantiate(m_StarParticlesTemplate) as GameObject;
		
		Vector3 vLocalScale = go.transform.localScale;
		Quaternion rot = go.transform.localRotation;
		
		// Parents to the panel passed to SetStarAnimation, so that must have been called first.
		go.transform.parent = starsPanel.transform;
		go.transform.localPosition = vLocalPosition;
		
		go.transform.localScale = vLocalScale;
		go.transform.localRotation = rot;
		go.SetActive(true);
	}
	
	/// <summary>
	/// Fills the unlock lists for the sequence. Stargates are checked first; if any of them became
	/// fully unlocked, challenge unlocks wait for the next pass. When nothing is found, stargate
	/// visuals are refreshed without animation.
	/// </summary>
	private bool CheckForUnlocks()
	{
		bool bFoundUnlock = false;
		bool bStarUnlock = false;
		
		m_UnlockedStargates.Clear();
		m_UnlockedChallenges.Clear();
		
		foreach (FrontEndMapStargate s in m_Stargates)
		{
			if (s.CheckForUnlock())
			{
				m_UnlockedStargates.Add(s);
				bFoundUnlock = true;
				bStarUnlock |= s.IsUnlocked();
			}
		}
		
		// If we've unlocked stargates, hold off normal missions until we've displayed those
		if (!bStarUnlock)
		{
			foreach (FrontEndMapChallenge c in m_Challenges)
			{
				if (c.CheckForUnlock())
				{
					m_UnlockedChallenges.Add(c);
					bFoundUnlock = true;
				}
			}
		}
		
		if (!bFoundUnlock)
		{
			// Make sure stars visuals are up to date
			foreach (FrontEndMapStargate s in m_Stargates)
			{
				s.RefreshState();
			}
		}
		
		return bFoundUnlock;
	}
	
	/// <summary>
	/// Linear search that returns the first link with the given source and target, or null when
	/// none matches.
	/// </summary>
	public FrontEndMapLink FindFELink(FrontEndMapChallenge src, FrontEndMapChallenge target)
	{
		foreach (FrontEndMapLink l in m_ChallengeLinks)
		{
			if (l.m_Link.Source == src &&
				l.m_Link.Target == target)
			{
				return l;
			}
		}
		
		return null;
	}
	
	public override void Exit()
	{
		
	}
	
	/// <summary>
	/// The chapter number is how many stargates lie left of the camera in world x. With the camera
	/// between gate 0 and gate 1 it is 1, which reads the STR_CHAPTER_2 text. A change fades the
	/// title out at 3.5 per second (about 0.29 s), swaps the text at zero, then fades it back in.
	/// Passing true swaps the text instantly at full opacity.
	/// </summary>
	private void UpdateChapterName(bool bInstant)
	{
		float dt = Time.deltaTime;
		
		int iNewChapter = 0;
		for (int i = 0; i < m_Stargates.Count; i++)
		{
			if (m_MapCameraTransform.transform.position.x > m_Stargates[i].transform.position.x)
			{
				iNewChapter = i + 1;
			}
		}
		
		bool bTitleChanged = false;
		
		if (bInstant)
		{
			m_iDisplayedChapterName = iNewChapter;
			m_fChapterNameFade = 1f;
			bTitleChanged = true;
		}
		else
		{
			if (m_iDisplayedChapterName != iNewChapter)
			{
				m_fChapterNameFade = Mathf.Max(0f, m_fChapterNameFade - dt * 3.5f);
				
				if (m_fChapterNameFade <= 0f)
				{
					m_iDisplayedChapterName = iNewChapter;
					bTitleChanged = true;
				}
			}
			else
			{
				m_fChapterNameFade = Mathf.Min(1f, m_fChapterNameFade + dt * 3.5f);
			}					
		}
		
		if (bTitleChanged)
		{
			// Chapter 0 always counts as open; any other chapter is shown as locked in grey until
			// the stargate before it is unlocked.
			if (m_iDisplayedChapterName == 0 || m_Stargates[m_iDisplayedChapterName - 1].IsUnlocked())
			{
				m_ChapterTitle.text = Text.Get(System.String.Format("STR_CHAPTER_{0}", m_iDisplayedChapterName + 1));
				m_ChapterTitle.color = Color.white;
			}
			else
			{
				m_ChapterTitle.text = System.String.Format(Text.Get("STR_CHAPTER_LOCKED"), m_iDisplayedChapterName + 1);
				m_ChapterTitle.color = Color.gray * 0.75f;
			}
		}
		
		m_ChapterTitle.alpha = Mathf.SmoothStep(0f, 1f, m_fChapterNameFade);
	}
	
	/// <summary>
	/// Scrolls to the first bookmark more than 64 units right of the target; does nothing if none
	/// qualifies.
	/// </summary>
	public void NextChapterPressed()
	{
		for (int i = 0; i < m_BookmarkPositions.Count; i++)
		{
			if (m_BookmarkPositions[i] > m_vCamTarget.x + c_fScrollButtonThreshold)
			{
				ScrollTo(m_BookmarkPositions[i]);
				return;
			}
		}
	}
	
	/// <summary>
	/// Scrolls to the nearest bookmark more than 64 units left of the target, searching from the
	/// right end.
	/// </summary>
	public void PrevChapterPressed()
	{
		for (int i = m_BookmarkPositions.Count - 1; i >= 0; i--)
		{
			if (m_BookmarkPositions[i] < m_vCamTarget.x - c_fScrollButtonThreshold)
			{
				ScrollTo(m_BookmarkPositions[i]);
				return;
			}
		}
	}
	
	/// <summary>
	/// Prefers the first priority mission in list order that lies more than 64 units right of the
	/// target, and otherwise the leftmost one. If there is none, it opens the scan dialog, but only
	/// when the coop data reports zero priority missions.
	/// </summary>
	public void PriorityMissionsPressed()
	{
		FrontEndMapChallenge leftmostLocked = null;
		FrontEndMapChallenge nextOff = null;
		
		foreach (FrontEndMapChallenge c in m_Challenges)
		{
			if (c.GetChallenge().GetPriorityMission())
			{
				float fX = c.transform.localPosition.x;
				
				if (fX > m_vCamTarget.x + c_fScrollButtonThreshold &&
					nextOff == null)
				{
					nextOff = c;
				}
				
				if (leftmostLocked == null ||
					c.transform.localPosition.x < leftmostLocked.transform.localPosition.x)
				{
					leftmostLocked = c;
				}
			}		
		}
		
		// Uses the Unity object-to-bool conversion, which is false for null or destroyed objects.
		if(nextOff) 
		{
			ScrollTo(nextOff.transform.localPosition.x);
		}
		else if (leftmostLocked != null)
		{
			ScrollTo(leftmostLocked.transform.localPosition.x);
		}
		// If there are no active priority missions check for new ones
		else if(GameData.GetInstance().GetCoopData().GetNumPriorityMissions() == 0)
		{
			m_ScreenManager.ActivateScreen("ScanForPriorityMissions", EUIScreenActivate.ActivateModalDialog);
		}
	}
	
	/// <summary>
	/// Starts an eased auto-scroll from the current look-at to fX; Process then drives it through
	/// the AutoScrolling state.
	/// </summary>
	private void ScrollTo(float fX)
	{
		m_vCamTarget.x = fX;
		
		m_fAutoScrollTimer = 1f;
		m_fAutoScrollX0 = m_vCamLookAt.x;
		m_fAutoScrollX1 = fX;
		
		m_eInputState = EInputState.AutoScrolling;
	}
	
	/// <summary>
	/// Dispatches by button name; unknown names do nothing.
	/// </summary>
	public override void ButtonPressed(string strButton)
	{
		if (strButton == "Back" || strButton == "HWBack")
		{
			m_ScreenManager.ActivateScreen("MainMenu");
		}
		else if (strButton == "GotoShop")
		{
			m_ScreenManager.ActivateScreen("ShopSelect");
		}
		else if (strButton == "EnergyRefill")
		{
			Energy.DisplayRefillScreen();
		}
	}
	
	public void LuckdrawButtonPress()
	{
		m_ScreenManager.ActivateScreen ("LuckDraw");
	}
	
	/// <summary>
	/// Opens the sign-in screen only when online; otherwise shows the generic network message as a
	/// modal dialog.
	/// </summary>
	public void SignboardButtonPressed()
	{
		if (PTInternet.IsConnected())
		{
			m_ScreenManager.ActivateScreen ("SignEveryday");
		}
		else
		{
			string sTitle = Text.Get ("STR_NETWORKUNAVAILABLE");
			string sBody = Text.Get ("STR_NETWORKUNAVAILABLE_GENERIC");
			UIScreen_Dialog_MessageBoxMedium.GetInstance ().Setup (
				sTitle, sBody, true, true, null, null);
			UIScreenManager.GetInstance ().ActivateScreen ("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
		}
	}
	
	/// <summary>
	/// Each snippet that is shown cancels opening the weapon screen for this press.
	/// </summary>
	public void WeaponsButtonPressed()
	{
		if (GameData.GetInstance().UnlockAndDisplaySnippet("PremiumWeapons"))
		{
			return;
		}
		
		if (GameData.GetInstance().UnlockAndDisplaySnippet("WeaponMods"))
		{
			return;
		}
		
		m_ScreenManager.ActivateScreen("WeaponSelect");
	}
	
	public void LeaderboardsButtonPressed()
	{
		UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup(
				"Leaderboards", 
				"Not implemented on this platform",
				true,
				false,				
				null,
				null);
				
			UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
	}
	
	/// <summary>
	/// Only reacts when offline, showing a modal network message; when online this does nothing.
	/// </summary>
	public void AchievementsButtonPressed()
	{
		if ( PTInternet.IsConnected() == false )
		{
			string sTitle = Text.Get("STR_NETWORKUNAVAILABLE").ToUpper();
			string sBody = Text.Get("STR_NETWORKUNAVAILABLE_GAMECENTERLOGIN");
			UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup(sTitle, sBody, true, true, null, null);
			UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
		}
	}
	
	public void ProfileButtonPressed()
	{
		UIScreenManager.GetInstance().ActivateScreen("PlayerProfile");
	}
	public void LivenessButtonPressed()
	{
		UIScreenManager.GetInstance().ActivateScreen("Liveness");
	}

	public void VIPButtonPressed()
	{
		UIScreenManager.GetInstance().ActivateScreen("VIP");
	}
	public void FreeGoldButtonPressed()
	{

		// The daily limit defaults to 1. The stored dates default to two consecutive days, so on
		// first use the counter reset below runs.
		int TotalTimesOneDay = PlayerPrefs.GetInt("TOTALTIMESPERDAY", 1);
		DateTime lastWatchDate = DateTime.Parse(PlayerPrefs.GetString("lastWatchDate", "01/01/2000 00:00:00"));
		DateTime currentWatchDate = DateTime.Parse(PlayerPrefs.GetString("currentDateTime", "01/02/2000 00:00:00"));
		
		// Resets the count when the stored current date is later than the last watch and falls on
		// a different day of the year.
		if (currentWatchDate.CompareTo(lastWatchDate)>0&&currentWatchDate.DayOfYear!=lastWatchDate.DayOfYear)
		{
			PlayerPrefs.SetInt("FREEGOLDTIMES", -1);
		}

		int FreeGoldTimes = PlayerPrefs.GetInt("FREEGOLDTIMES", -1);
		
		
		// -1 marks an uninitialised counter. It is stored as 0, but the local value stays -1 for
		// the comparison below.
		if(FreeGoldTimes == -1)
		{
			PlayerPrefs.SetInt("FREEGOLDTIMES", 0);
			
		}
		
		Debug.Log("UIScreen_ChallengeMap:TOTALTIMESPERDAY="+PlayerPrefs.GetInt("TOTALTIMESPERDAY"));
		Debug.Log("UIScreen_ChallengeMap:FREEGOLDNUMBER="+PlayerPrefs.GetInt("FREEGOLDNUMBER"));

		// Once today's count reaches the limit, a fixed modal message is shown.
		if (FreeGoldTimes >= TotalTimesOneDay)
		{

			string sTitle = "免费金条";
			string sBody = "本日"+TotalTimesOneDay+"次机会已用完\n"+"请明天再来";
			UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup(sTitle, sBody, true, true, null, null);
			UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
		}

		
	}

	/// <summary>
	/// Always unmutes the music. On success it shows the reward amount (default 1), adds it as
	/// gold, records today's date as the last watch date and increments the daily counter.
	/// </summary>
	public void FreeGoldCallback(bool flag)
	{
		SoundManager.UnMuteTune();
		if(flag==false)
			return;

		int valueGold=PlayerPrefs.GetInt("FREEGOLDNUMBER", 1);
		string sTitle = "免费金条";
		string sBody = "获得:GOLD:"+valueGold;
		UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup(sTitle, sBody, true, true, null, null);
		UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
	
		Sky_setting.setGameData("Gold",valueGold);
		
		PlayerPrefs.SetString("lastWatchDate", PlayerPrefs.GetString("currentDateTime"));

		int currentFreeGoldTimes=PlayerPrefs.GetInt("FREEGOLDTIMES")+1;
		PlayerPrefs.SetInt("FREEGOLDTIMES",currentFreeGoldTimes);
	}
	
	public void GiftButtonPressed()
	{
		Debug.Log("SKY_GIFT");
		// Calls StartGift on the current Android activity through the Java bridge, so this only
		// works on Android.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");   
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("StartGift");
		Debug.Log("SKY_GIFTAFTER");
	}

	public void onGiftCallback(string item)
	{
		Debug.Log("SK_giftcallback");
		
	}

	
	/// <summary>
	/// For tier deals 1 to 3, shows that tier's snippet first and stops if it appears; otherwise
	/// opens the shop.
	/// </summary>
	public void DealButtonPressed()
	{
		IAPDealItem deal = PTInAppPurchasing.GetAvailableDeal();
		bool bDeal1 = deal != null && deal.GameID == "Deal_1";
		if (bDeal1)
		{
			if (GameData.GetInstance().UnlockAndDisplaySnippet("Tier1Deal", true))
			{
				return;
			}
		}
		
		bool bDeal2 = deal != null && deal.GameID == "Deal_2";
		if (bDeal2)
		{
			if (GameData.GetInstance().UnlockAndDisplaySnippet("Tier2Deal", true))
			{
				return;
			}
		}
		
		bool bDeal3 = deal != null && deal.GameID == "Deal_3";
		if (bDeal3)
		{
			if (GameData.GetInstance().UnlockAndDisplaySnippet("Tier3Deal", true))
			{
				return;
			}
		}
		
		m_ScreenManager.ActivateScreen("ShopSelect");
	}

	public void SpecialAgentButtonPressed()
	{

		// Non-special agents see the snippet once; after that, or for special agents, the button
		// opens the shop.
		if (!GameData.GetInstance().IsSpecialAgent())
		{
			if (GameData.GetInstance().UnlockAndDisplaySnippet("SpecialAgent", true))
			{
				return;
			}
		}
		m_ScreenManager.ActivateScreen("ShopSelect");
	}
	
	/// <summary>
	/// The first stop shows the left limit. Each stargate adds the midpoint between the gate and
	/// the next challenge, shifted half a screen right, but only if it lies left of the rightmost
	/// unlocked challenge. For example, a gate at 2000 with the next challenge at 2200 and a half
	/// width of 480 gives 2580. The final stop is the rightmost unlocked challenge.
	/// </summary>
	private void UpdateBookmarks()
	{
		m_BookmarkPositions.Clear();
		
		float fHalfScreenWidth = m_MapRoot.GetComponent<UIRoot>().manualHeight * ScreenResizeManager.Aspect * 0.5f;
		
		m_BookmarkPositions.Add(m_fLeftScrollLimit + fHalfScreenWidth);
		
		float fLastPriorityX = 0f;
		for (int i = 0; i < m_Challenges.Count; i++)
		{
			if (m_Challenges[i].GetChallenge().IsUnlocked())
			{
				fLastPriorityX = Mathf.Max(fLastPriorityX, m_Challenges[i].transform.localPosition.x);
			}
		}
		
		foreach (FrontEndMapStargate s in m_Stargates)
		{
			// Add position of X before stargate
			float fX = s.transform.localPosition.x;
			
			float fXNext = GetNextChallengeXAfter(fX);
			fX = 0.5f * (fX + fXNext);
			
			fX += fHalfScreenWidth;
			
			if (fX < fLastPriorityX)
				m_BookmarkPositions.Add(fX);
		}
		
		// Final stop is to show all unlocked missions
		m_BookmarkPositions.Add(fLastPriorityX);
	}
	
	/// <summary>
	/// Returns the first challenge in list order whose x is greater than fX, or 0 when none is.
	/// </summary>
	private float GetNextChallengeXAfter(float fX)
	{
		foreach (FrontEndMapChallenge c in m_Challenges)
		{
			if (c.transform.localPosition.x > fX)
				return c.transform.localPosition.x;
		}
		
		return 0f;
	}
	
	private void UpdateNavButtons()
	{
		// Check for LHS button display
		if (m_BookmarkPositions.Count > 0)
		{
			// The prev button is enabled only when the target is more than 64 units right of the
			// first stop; the next button only when it is more than 64 units left of the last.
			bool bAllowLHSButton = m_vCamTarget.x > (m_BookmarkPositions[0] + c_fScrollButtonThreshold);
			bool bAllowRHSButton = m_vCamTarget.x < (m_BookmarkPositions[m_BookmarkPositions.Count - 1] - c_fScrollButtonThreshold);
			
			if (m_PrevChapterButton.isEnabled != bAllowLHSButton)
			{
				m_PrevChapterButton.isEnabled = bAllowLHSButton;
			}
			
			if (m_NextChapterButton.isEnabled != bAllowRHSButton)
			{
				m_NextChapterButton.isEnabled = bAllowRHSButton;
			}
		}
		
		// Check for priority missions button display
		GameDataCoopChallenge cData = GameData.GetInstance().GetCoopData();
		
		bool bActive = cData.IsChallengeActive();
		bool bDisplayPM = cData.GetNumPriorityMissions() > 0;
		
		// Only one of the two priority buttons can be visible, and neither is visible while the
		// coop challenge is inactive.
		bool bGotPriorityMissions = bActive && bDisplayPM;
		bool bGotNoPriorityMissions = bActive && !bDisplayPM;
		
		if (m_PriorityMissionButton.gameObject.activeSelf != bGotPriorityMissions)
		{
			NGUITools.SetActive(m_PriorityMissionButton.gameObject, bGotPriorityMissions);
		}
		
		if (m_NoPriorityMissionButton.gameObject.activeSelf != bGotNoPriorityMissions)
		{
			NGUITools.SetActive(m_NoPriorityMissionButton.gameObject, bGotNoPriorityMissions);
		}
		
		if (bGotPriorityMissions)
		{
			int iPM = cData.GetNumPriorityMissions();
			
			if (iPM != m_iDisplayedNumPriorityMissions)
			{
				m_PriorityMissionCount.text = System.String.Format(": {0}", iPM);
			}
		}
	}
	
	private void GPlayButtonPressed()
	{
		// Sets the returning-from-third-party flag when online, so leaving for the web view keeps
		// the current login.
		if (PTInternet.IsConnected())
		{
			// Don't log out of Google+ on entering webview
			FrontEnd.s_ReturningFromThirdParty = true;
		}
	}
	
	private void UpdateGPlayLayout(bool bForce = false)
	{
	}
	
	private void UpdateGCLayout()
	{
		// bShowGC is never true here, so both buttons end up disabled; the checks only avoid
		// redundant writes.
		bool bShowGC = false;
		
		UIScreenButton achievementsButton = m_AchievementsButton.GetComponent<UIScreenButton>();
		UIScreenButton leaderboardsButton = m_LeaderboardsButton.GetComponent<UIScreenButton>();
		
		if (achievementsButton.isEnabled != bShowGC)
		{
			achievementsButton.isEnabled = bShowGC;
		}
		
		if (leaderboardsButton.isEnabled != bShowGC)
		{
			leaderboardsButton.isEnabled = bShowGC;
		}
	}
	
	/// <summary>
	/// Touch modes for the map: Idle waits for a press, Dragging follows the finger, AutoScrolling
	/// eases toward a ScrollTo target.
	/// </summary>
	private enum EInputState
	{
		Idle,
		Dragging,
		AutoScrolling
	}
}
