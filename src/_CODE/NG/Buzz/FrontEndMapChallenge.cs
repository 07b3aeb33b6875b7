/*
 * Controls one challenge node on the front-end map. It looks up its game data by m_ChallengeID and
 * draws the label, lock, icon, stars, "new" badge and new-feature panel. It hides its widgets
 * whenever the map camera is more than 2.5 units away horizontally. RefreshState redraws
 * everything from the data, and CheckForUnlock unlocks the node once the source of its incoming
 * link has stars and any stargate on that link allows it. Padlock and star animations, sounds and
 * link lookups go through the UIScreen_ChallengeMap singleton. UpdateEditorView previews a node in
 * the editor without game data, and ChallengeMapLink holds the serialized link data.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrontEndMapChallenge : MonoBehaviour 
{
	private const string c_IconTypeChallenge = "Map_Location_Icons_Bulb";
	private const string c_IconTypeStory = "Map_Location_Icons_Story";
	private const string c_IconTypePistol = "Mission_Pistol";
	private const string c_IconTypeShotgun = "Mission_Shotgun";
	private const string c_IconTypeMachineGun = "Mission_MachineGun";
	private const string c_IconTypeRifle = "Mission_Sniper";

	private const string c_IconStory = "Map_Location_Icon_Story_UnLit";
	private const string c_IconChallenge = "Map_Location_Icon_SideMission_UnLit";
	private const string c_IconStoryLocked = "Map_Location_Icon_Story_Greyed";
	private const string c_IconChallengeLocked = "Map_Location_Icon_SideMission_greyed";

	private const float f_FBReelDelay = 2.0f;

	public string m_ChallengeID;
	public ChallengeMapLink[] m_aLinks;
	public ChallengeMapLink m_LinkTo;
	public UILabel m_Label;
	public UISprite m_HorizBar;
	public UISprite[] m_aStars;
	public UISprite m_NewBox;
	public UISprite m_NewGlow;
	public GameObject m_NewSuperPhotonTorpedoGlow;
	public GameObject m_newFeatureGlow;
	public UISprite m_Lock;
	public UISprite m_ChallengeIconFrame;
	public UISprite m_ChallengeIcon;
	public UITweener m_BounceTweener;
	public UITweener m_RotationTweener;
	public UIPanel m_Panel;
	public Collider m_Collider;
	public GameObject m_MapCameraTransform;
	public GameObject m_Root;

	public FrontEndMapFriend m_FacebookFriend;
	public GameObject m_NewFeaturePanel;

	public Texture2D m_NewFeatureNormalFrame;
	public Texture2D m_NewFeatureReducedFrame;

	public GameObject m_PriorityMission;
	public UILabel m_PriorityMissionLabel;

	private GameDataChallenge m_Challenge;
	private bool m_bUnlocked;
	/// <summary>
	/// Starts as true so that the first Update can hide distant nodes through SetVisible.
	/// </summary>
	private bool m_bVisible = true;

	private	PTFriendOnMap[] v_facebookShowReel;
	private bool m_bGSFriends;

	private float f_FBReelCurrentDelay = f_FBReelDelay;
	private bool m_bShowNewBox;

	private int i_FBfriendShowing;
	private GameDataChallengeNewFeature newFeature;
	private bool reducedNewFeaturePanel = false;

	
	void Awake()
	{
		// Init must run before SetNewFeaturePanel, which reads the m_Challenge that Init fills.
		Init();
		SetNewFeaturePanel();
		m_BounceTweener.enabled = false;
		m_bGSFriends = false;
	}

	public void Init()
	{
		m_Challenge 	= GameData.GetInstance().FindChallengeByID( m_ChallengeID, false );
		// An unknown ID leaves m_Challenge null; the node then shows "!NOT FOUND!", and
		// RefreshState and UpdateState do nothing.
		if ( m_Challenge != null )
		{
			// Resetting progress restores the full new-feature panel through
			// SetNormalNewFeaturePanel.
			m_Challenge.SetResetProgressCallback(SetNormalNewFeaturePanel);
		}
		m_bUnlocked 	= m_Challenge != null ? m_Challenge.IsUnlocked() : false ;

		// Forced, because m_bShowNewBox may not have changed yet and the label still needs its
		// first layout.
		UpdateLabelLayout( true );
	}
	

	void Update () 
	{
		// Only the horizontal distance counts: a delta of 3 hides the node and a delta of -2 shows
		// it.
		float delta = transform.position.x - m_MapCameraTransform.transform.position.x;
		float boundary = 2.5f;
		var bNewVisible = (delta > boundary || delta < -boundary);
		
		// SetVisible is called only when visibility flips, so the components are toggled once per
		// change.
		if(bNewVisible && m_bVisible){
			SetVisible(false);
		} 
		else if(!bNewVisible && !m_bVisible){
			SetVisible(true);
		}

		if (m_bVisible)
		{
			// The multiplier badge shows only for a priority mission while a co-op challenge is
			// active, with text such as "x2"; the text is set only when the badge turns on.
			bool priorityMissionRelevant = (m_Challenge != null && m_Challenge.IsPriorityMission() && GameData.GetInstance().GetCoopData().IsChallengeActive(false));
			if (m_PriorityMission.activeSelf != priorityMissionRelevant)
			{
				NGUITools.SetActive(m_PriorityMission,priorityMissionRelevant);

				if (priorityMissionRelevant)
				{
					m_PriorityMissionLabel.text = string.Format("x{0}",m_Challenge.GetPriorityMissionMultiplier());
				}
			}
		}
	}



	void SetVisible(bool bVisible)
	{
		if ( bVisible != m_bVisible )
		{
			m_bVisible = bVisible;
			
			m_Panel.enabled = m_bVisible;
			m_Collider.enabled = m_bVisible;
			m_Root.SetActive(m_bVisible);
		}
	}


	public void RefreshState( bool bWithAnimation = false )
	{
		if ( m_Challenge == null )
		{
			return;
		}

		// The first, unforced pass re-lays out only if the badge state changed; the forced pass
		// after the state update always rewrites the label and its positions.
		UpdateLabelLayout(false);

		UpdateState();
		UpdateNewFeaturePanel();

		UpdateLabelLayout(true);
	}


	public bool CheckForUnlock()
	{
		// The node unlocks when it is still locked, has an incoming link with a source, and that
		// source has at least one star. A stargate on the link must also be unlocked; with no
		// stargate, the node unlocks anyway. The method returns true only on the call that
		// performs the unlock.
		if ( !m_bUnlocked && m_LinkTo != null && m_LinkTo.Source != null )
		{
			GameDataChallenge challenge = m_LinkTo.Source.GetChallenge();
			if ( challenge.GetBestStars() > 0 )
			{
				
				FrontEndMapLink link = UIScreen_ChallengeMap.GetInstance().FindFELink( m_LinkTo.Source, m_LinkTo.Target );
				
				bool bUnlock = true;
				if ( link != null && link.m_Stargate != null )
				{
					bUnlock = link.m_Stargate.IsUnlocked();
				}
				
				if ( bUnlock && m_Challenge != null )
				{
					GameData.GetInstance().UnlockChallenge( m_Challenge );
					m_bUnlocked = true;
					
					return true;
				}
			}
		}
		
		return false;
	}


	
	void UpdateLabelLayout( bool bForce = false )
	{
		string strText;
		bool bShowNewBox = false;

		if ( m_Challenge == null )
		{
			strText = "!NOT FOUND!";
			bShowNewBox = false;
		}
		else
		{
			strText = m_Challenge.GetSceneOrChallengeString(true) + m_Challenge.GetName().ToUpper();
			// The "new" badge appears only on a node that is both unlocked and newly unlocked.
			bShowNewBox = m_bUnlocked && m_Challenge.IsNewlyUnlocked();

			if (!m_Challenge.IncludeInMissionTotals())
			{
				// Challenges left out of mission totals get a "!DEV! " prefix.
				strText = "!DEV! " + strText;
			}
		}
		
		if ( m_bShowNewBox != bShowNewBox || bForce)
		{
			m_bShowNewBox = bShowNewBox;

			m_Label.text = strText;
			m_NewBox.gameObject.SetActive(m_bShowNewBox);
			m_NewGlow.gameObject.SetActive(m_bShowNewBox);
			m_NewSuperPhotonTorpedoGlow.SetActive(m_bShowNewBox);

			const float horizBarPadding = 6.0f;

			// The badge width includes its local x scale; a hidden badge takes no width and no
			// gap.
			float newBoxW = m_bShowNewBox ? ((float)m_NewBox.width * m_NewBox.transform.localScale.x) : 0.0f;
			float newBoxPad = m_bShowNewBox ? 2.0f : 0.0f;
						
			// Width estimate: 11.5 for each char code up to 127 and double that above. "AB" with
			// no badge gives labelW 23, badge and label at x -11.5, and the bar at x -17.5 with
			// width 35.
			float charWidth = 11.5f;
			float labelW;
			{	
				string str = m_Label.text;
				int normLetters = 0;
				int jaLetters = 0;
				char[] chars = str.ToCharArray();
				foreach(char c in chars)
				{
					if(c > 127)
					{
						++jaLetters;
					}
					else
					{
						++normLetters;
					}
				}
				
				labelW = charWidth*normLetters + charWidth*2.0f*jaLetters;
			}
			
			float totalW = labelW + newBoxPad + newBoxW;
	
			// The whole row is centred on the node: the badge starts at the left edge, the label
			// follows after a 2-unit gap, and the bar extends 6 units past the label on each side.
			SceneUtil.SetX(m_NewBox.gameObject, -totalW*0.5f);
			SceneUtil.SetX(m_HorizBar.gameObject, m_NewBox.transform.localPosition.x + newBoxPad + newBoxW - horizBarPadding);
			m_HorizBar.width = (int)(labelW + horizBarPadding*2.0f);
	
			SceneUtil.SetX(m_Label.gameObject, m_NewBox.transform.localPosition.x + newBoxPad + newBoxW);
		}

	}
	
	
	void UpdateState()
	{
		if ( m_Challenge == null )
		{
			return;
		}

		// is it story mission
		// is it challenge
		bool isStoryMission = m_Challenge.IsStoryMission();

		// VISIBILITY
		if ( m_Lock.gameObject.activeSelf && m_bUnlocked )
		{			
			// Animate Padlock Opening!
			Vector3 vRot = new Vector3(0,0,Random.Range(-10,10));
			// The int overload of Random.Range excludes its upper bound, so fSpinSpeed is 1 or 2.
			float fSpinSpeed = Random.Range(1,3);
			Vector3 vUpSpeed = new Vector3(fSpinSpeed, Random.Range(0.5f, 3.0f));
			float fActiveAtTime = Random.Range(0.1f, 1.0f);
			UIScreen_ChallengeMap.GetInstance().SetPadlockUnlockAnimation(new UIScreen_ChallengeMap.PadlockAnim(m_Lock, fActiveAtTime, 1.0f, vUpSpeed, vRot));
		}
		else
		{
			// Without the unlock transition, the lock simply mirrors m_bUnlocked.
			m_Lock.gameObject.SetActive( !m_bUnlocked );
		}


		if ( isStoryMission )
		{
			m_ChallengeIconFrame.spriteName =  m_bUnlocked ? c_IconStory : c_IconStoryLocked;
		}
		else
		{
			m_ChallengeIconFrame.spriteName = m_bUnlocked ? c_IconChallenge : c_IconChallengeLocked; 
		}

		List<GameDataChallengeWeapon> weapons = m_Challenge.GetWeapons();
		// Only the first weapon picks the icon, and no weapons falls back to the pistol icon; a
		// class outside these four leaves the previous sprite in place.
		if ( weapons.Count > 0  )
		{
			if ( weapons[ 0 ].m_eWeaponClass == EWeaponClass.Pistol )
			{
				m_ChallengeIcon.spriteName = c_IconTypePistol;
			}
			if ( weapons[ 0 ].m_eWeaponClass == EWeaponClass.Shotgun )
			{
				m_ChallengeIcon.spriteName = c_IconTypeShotgun;
			}
			if ( weapons[ 0 ].m_eWeaponClass == EWeaponClass.MachineGun )
			{
				m_ChallengeIcon.spriteName = c_IconTypeMachineGun;
			}
			if ( weapons[ 0 ].m_eWeaponClass == EWeaponClass.SniperRifle )
			{
				m_ChallengeIcon.spriteName = c_IconTypeRifle;
			}
		}
		else
		{
			m_ChallengeIcon.spriteName = c_IconTypePistol;
		}
		
		m_Label.gameObject.SetActive( m_bUnlocked );
		m_HorizBar.gameObject.SetActive( m_bUnlocked );
		m_NewBox.enabled = m_bUnlocked;
		// This check reads the data's IsUnlocked, not the cached m_bUnlocked.
		if (m_Challenge.IsUnlocked() && newFeature != null)
		{
			SetReducedNewFeaturePanel();
		}
		
		int stars = m_Challenge.GetBestStars();
		int prevStars = m_Challenge.GetPreviousBestStars();
		// prevStars is read before the reset. With prevStars 1 and a best of 3, the screen gets 1
		// and 2, and the loop below fills only star 0.
		if ( stars != prevStars )
		{
			m_Challenge.ResetPreviousBestStars();
			UIScreen_ChallengeMap.GetInstance().SetStarAnimation(prevStars, stars-1, m_aStars, m_Panel);
		}
		// Exactly three star sprites are assumed, so m_aStars needs at least three entries.
		for ( int i = 0; i < 3; ++i )
		{
			if ( m_bUnlocked )
			{
				bool bFilled = i < prevStars;
				m_aStars[ i ].spriteName = bFilled ? "Star_Filled" : "Star_Empty";
				m_aStars[ i ].gameObject.SetActive(true);
			}
			else
			{
				m_aStars[ i ].gameObject.SetActive(false);
			}
		}
	}

	public GameDataChallenge GetChallenge()
	{
		return m_Challenge;
	}

	public void Bounce()
	{
		m_BounceTweener.enabled = true;
		m_BounceTweener.Reset();
		m_BounceTweener.Play(true);
	}

	public void AnimateNewFeaturePanel()
	{
		if (newFeature != null)
		{
			m_RotationTweener.Reset();
			m_RotationTweener.Play(true);

			// A random value between 0.95 and 1.05 is passed with the sound on each play.
			UIScreen_ChallengeMap.GetInstance().FEPlaySound(UIScreen_ChallengeMap.GetInstance().m_AudioFeatureSqueak, Random.Range(0.95f,1.05f));
		}
	}

	public void UpdateEditorView(string strEditorName, int iScene = 0)
	{
		// A scene number above 0 marks a story node and prefixes the label, as in "3: Name".
		bool bIsStory = (iScene > 0);

		if (bIsStory)
		{
			m_Label.text = iScene.ToString() + ": " + strEditorName;
		}
		else
		{
			m_Label.text = strEditorName;
		}

		// The width layout runs only when the label has a bitmap font.
		if (m_Label == null || m_Label.bitmapFont == null)
		{
			return;
		}

		float charWidth = 11.5f;

		string str = m_Label.text;
		int normLetters = 0;
		int jaLetters = 0;
		char[] chars = str.ToCharArray();
		foreach(char c in chars)
		{
			if(c > 127)
				++jaLetters;
			else
				++normLetters;
		}

		float labelW;
		// Same width estimate as UpdateLabelLayout, but without a badge: the bar starts 6 units
		// left of the label.
		labelW = charWidth*normLetters + charWidth*2.0f*jaLetters;

		m_HorizBar.width = (int)(labelW + 6*2.0f);
		
		SceneUtil.SetX(m_HorizBar.gameObject, -labelW*0.5f - 6);
		SceneUtil.SetX(m_Label.gameObject, -labelW*0.5f);

		if (bIsStory)
		{
			m_ChallengeIconFrame.spriteName =  c_IconStory;
		}
		else
		{
			m_ChallengeIconFrame.spriteName = c_IconChallenge; 
		}


		m_ChallengeIcon.spriteName = bIsStory ? c_IconTypePistol : c_IconTypeRifle;
	}



	public bool IsStoryMission_Editor()
	{
		// Story status in the editor is read back from the frame sprite that UpdateEditorView set.
		return (m_ChallengeIconFrame.spriteName == c_IconStory);
	}
	
	void ShowFBFriend()
	{
		// The index wraps to 0 once it passes the end of the reel; this method does not advance
		// it.
		if(i_FBfriendShowing >= v_facebookShowReel.Length)
		{
			i_FBfriendShowing = 0;
		}

		PTFriendOnMap lPTFriend  =  v_facebookShowReel[i_FBfriendShowing];
		m_FacebookFriend.Show(lPTFriend);
	} 

	bool AllFBPicturesLoaded()
	{
		bool bFBpictureReady = true;
		foreach(PTFriendOnMap lPTFriend  in v_facebookShowReel)
		{
			// True only when every avatar is non-null, and an empty reel also gives true.
			bFBpictureReady = bFBpictureReady && (lPTFriend.GetAvatar() != null);
		}
		return bFBpictureReady;
	}

	void SetNewFeaturePanel()
	{
		newFeature = m_Challenge != null ? m_Challenge.GetNewFeature() : null;

		if (newFeature != null)
		{

			// GetComponentInChildren without includeInactive skips inactive objects, so the panel
			// is switched on for these lookups and switched off again at the end.
			m_NewFeaturePanel.SetActive(true);
			// The feature must supply at least three texts.
			m_NewFeaturePanel.GetComponentInChildren<NewFeatureChangingText>().Init(newFeature.texts[0],newFeature.texts[1],newFeature.texts[2]);

			UITexture t = m_NewFeaturePanel.transform.GetComponentInChildren<UITexture>();
			Material newFeatureTextureMat = t.material;
			// A copy, so other panels sharing the material keep their own picture.
			Material newFeatureTextureMaterial = new Material(newFeatureTextureMat);
			newFeatureTextureMaterial.mainTexture = GetNewFeatureTexture(newFeature.pictureName);
			
			if( t.material.mainTexture != newFeatureTextureMaterial.mainTexture )
			{
				t.material = newFeatureTextureMaterial;
			}

			// The glow sprite follows the feature type; a type not listed leaves the sprite
			// unchanged.
			switch (newFeature.type)
			{
			case GameDataChallengeNewFeature.GameDataChallengeFeatureType.area:
				m_newFeatureGlow.GetComponent<UISprite>().spriteName = "Event_Area_Highlight";
				break;
			case GameDataChallengeNewFeature.GameDataChallengeFeatureType.gadget:
				m_newFeatureGlow.GetComponent<UISprite>().spriteName = "Event_Gadget_Highlight";
				break;
			case GameDataChallengeNewFeature.GameDataChallengeFeatureType.weapon:
				m_newFeatureGlow.GetComponent<UISprite>().spriteName = "Event_Weapon_Highlight";
				break;
			case GameDataChallengeNewFeature.GameDataChallengeFeatureType.enemy:
				m_newFeatureGlow.GetComponent<UISprite>().spriteName = "Event_Zombie_Highlight";
				break;
			case GameDataChallengeNewFeature.GameDataChallengeFeatureType.mechanic:
				m_newFeatureGlow.GetComponent<UISprite>().spriteName = "Event_Mechanic_Highlight";
				break;
			}

			m_NewFeaturePanel.SetActive(false);
		
		}
	}

	void UpdateNewFeaturePanel()
	{
		if (newFeature != null)
		{
			// The panel shows only while the challenge has no stars, and its glow only while the
			// challenge is also still locked.
			if (m_Challenge.GetBestStars() == 0)
			{
				m_NewFeaturePanel.SetActive(true);
				if(!m_Challenge.IsUnlocked())
				{
					m_newFeatureGlow.SetActive(true);
				}
				else
				{
					m_newFeatureGlow.SetActive(false);
				}
				
			}
			else
			{
				m_NewFeaturePanel.SetActive(false);
				m_newFeatureGlow.SetActive(false);
			}
		}
	}

	Texture2D GetNewFeatureTexture(string name)
	{
		Texture2D retVal = null;
		// The picture is found by name in the parent grid's parallel arrays, and the first match
		// wins; with no grid or no match, the result is null.
		ChallengeMapGrid grid = transform.parent.GetComponent<ChallengeMapGrid>();
		if(grid != null)
		{
			for(int i = 0; i < grid.m_NewFeaturePicNames.Length && retVal == null; i++)
			{
				if(grid.m_NewFeaturePicNames[i] == name)
				{
					retVal = grid.m_NewFeaturePicTexts[i];
				}
			}
		}
		return retVal;
	}

	void SetReducedNewFeaturePanel()
	{
		// The reduced panel hides the text and swaps in the reduced frame on a fresh material
		// copy.
		SceneUtil.FindChildGameObject(m_NewFeaturePanel,"Text",true).SetActive(false);
		UITexture t = SceneUtil.FindChildGameObject(m_NewFeaturePanel,"Picture",true).GetComponent<UITexture>();
		Material mat = t.material;
		Material frameTextureMaterial = new Material(mat);
		frameTextureMaterial.SetTexture("_FrameTex",m_NewFeatureReducedFrame);
		t.material = frameTextureMaterial;
		reducedNewFeaturePanel = true;
	}

	void SetNormalNewFeaturePanel()
	{
		// This acts only when the panel is reduced, so calling it repeatedly is harmless.
		if(reducedNewFeaturePanel)
		{
			UITexture t = SceneUtil.FindChildGameObject(m_NewFeaturePanel,"Picture",true).GetComponent<UITexture>();
			Material mat = t.material;
			Material frameTextureMaterial = new Material(mat);
			frameTextureMaterial.SetTexture("_FrameTex",m_NewFeatureNormalFrame);
			t.material = frameTextureMaterial;
			reducedNewFeaturePanel = false;
			SceneUtil.FindChildGameObject(m_NewFeaturePanel,"Text",true).SetActive(true);
		}
	}
}

/// <summary>
/// Authored per node in m_aLinks; Source is filled in by the builder, and a StarRequirement above 0
/// adds a stargate.
/// </summary>
[System.Serializable]
public class ChallengeMapLink
{
	public FrontEndMapChallenge Source;
	public FrontEndMapChallenge Target; 
	public int StarRequirement;
}
