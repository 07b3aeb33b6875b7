/*
 * Defines the data a shooting gallery is built from. A stage holds an ordered list of events and
 * per-stage settings such as camera, ammo, time limit and weapon, and it counts its wave events as
 * they are added. Events share a base whose Process is called each time step and returns Gameplay
 * (player has control), Busy (the event is still running) or Finished. Each event looks up the
 * current game mode, as GameModeShootingGallery, in its constructor, so events must be built while
 * that mode is active. Weapon swap and mini dialog events read their settings from XML nodes, and
 * waves hold lists of spawn and activate records.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

//------------------------------------------------------------------------------
//
// ShootingGalleryTargetSpawner
//
//------------------------------------------------------------------------------
class ShootingGalleryTargetSpawner
{
    /// <summary>
    /// Holds a scene object and a spawner component as a pair; nothing here checks that the
    /// component belongs to the object.
    /// </summary>
    public GameObject		  m_GameObject;
    public PTShootableSpawner m_SpawnerScript;

}

//--------------------------------------------------------------------------
//
// ShootingGalleryTargetActivater
//
// The object used to control gameobjects that we are simply turning on and off
//
//--------------------------------------------------------------------------
class ShootingGalleryTargetActivater
{
    public GameObject		   m_GameObject;
    public PTShootableActivater m_ActivaterScript;
}

//------------------------------------------------------------------------------
//
// ShootingGalleryStage
//
//------------------------------------------------------------------------------
class ShootingGalleryStage
{
	// -------------
	// Public Data
	// -------------
	public string	  			m_Name 			= string.Empty;
	public GameObject 			m_SceneNode		= null;
	public List<ShootingGalleryEvent> m_EventList 	= new List<ShootingGalleryEvent>();
	public GameObject			m_Camera;
	/// <summary>
	/// Defaults to -1; how a negative ammo count is read is up to the code that uses the stage.
	/// </summary>
	public int					m_iAmmo			= -1;
	/// <summary>
	/// AddEvent raises this for each ShootingGalleryWave added, so it matches the wave count only
	/// if events go through AddEvent.
	/// </summary>
	public int					m_iNumWaves		= 0;
	public float				m_fTimeLimit;
	public string				m_strStageWeapon;
	public bool					m_bActiveIntro;

	public void AddEvent(ShootingGalleryEvent evt)
	{
		m_EventList.Add(evt);
		// This is an exact runtime type compare, so only plain ShootingGalleryWave events count
		// and a subclass would not. Adding the same wave twice counts it twice.
		if(evt.GetType() == typeof(ShootingGalleryWave))
		{
			m_iNumWaves ++;
		}
	}
}



#region Shooting Gallery Events
//------------------------------------------------------------------------------
//
// ShootingGalleryEvent
//
//------------------------------------------------------------------------------
class ShootingGalleryEvent
{
	// -------------
	// Public Enums
	// -------------
	public enum EState
	{
		Gameplay,	// Give player control
		Busy,		// An event is going on.  Player control not allowed
		Finished,
	}

	// -------------
	// Protected Data
	// -------------
	protected GameModeShootingGallery m_GameMode;

	// -------------
	// Methods
	// -------------
	public ShootingGalleryEvent()
	{
		// Because of the 'as' cast, m_GameMode is null when the active game mode is not a shooting
		// gallery.
		m_GameMode = Gameplay.GetInstance().GetGameMode() as GameModeShootingGallery;
	}

	/// <summary>
	/// The base event does nothing and keeps returning Gameplay, so the player keeps control until
	/// a subclass overrides it.
	/// </summary>
	public virtual EState Process( float fTimeStep )
	{
		return EState.Gameplay;
	}

	public virtual void OnEndLevel()
	{

	}
}

//------------------------------------------------------------------------------
//
// ShootingGalleryWeaponSwap
//
//------------------------------------------------------------------------------
class ShootingGalleryWeaponSwap : ShootingGalleryEvent
{
	// -------------
	// Private Data
	// -------------
	private string			m_WeaponID 				= string.Empty;
	private int				m_Ammo;
	private string 			m_strSceneWeapon 		= string.Empty;
	private WeaponPickup	m_WeaponPickupScript	= null;
	/// <summary>
	/// Makes StartAnim run only on the first Process call that reaches the pickup animation, not on
	/// every step while waiting.
	/// </summary>
	private bool			m_bWeaponAnimStarted	= false;

	// -------------
	// Methods
	// -------------
	public ShootingGalleryWeaponSwap(PTXmlNode xmlNode)
	{
		m_Ammo 			 = XmlUtil.GetInt(     xmlNode, "Ammo", 0);
		m_strSceneWeapon = XmlUtil.GetString(  xmlNode, "SceneWeapon", string.Empty);
		string strWeapon = XmlUtil.GetString(  xmlNode, "Weapon", string.Empty);
		try
		{
			// Enum.Parse throws ArgumentException for an empty or unknown name. In that case the
			// code asserts and leaves m_WeaponID empty.
			EWeaponClass weaponClass = (EWeaponClass) Enum.Parse(typeof(EWeaponClass), strWeapon);
			// The stored ID is the player's active weapon for that class at construction time. A
			// later change of active weapon is not picked up.
			GameDataStoreWeaponItem weaponDef = GameData.GetInstance().GetPlayerData().GetActiveWeapon(weaponClass);
			m_WeaponID = weaponDef.GetID();
		}
		catch (ArgumentException)
		{
			DebugUtil.Assert(false, "'" + strWeapon + "' is not a valid weapon class!");
		}

		// The pickup animation is optional. It is looked up under the cutscene root only when a
		// scene weapon name is given, and m_WeaponPickupScript stays null if the root, the name or
		// the object is missing.
		GameObject cutsceneNode = SceneUtil.FindGameObject("[Cutscenes]", false);
		GameObject weaponObject = null;
		if(cutsceneNode != null && m_strSceneWeapon != string.Empty)
		{
			weaponObject = SceneUtil.FindChildGameObject(cutsceneNode, m_strSceneWeapon, true);
		}

		if(weaponObject != null)
		{
			m_WeaponPickupScript = weaponObject.GetComponent<WeaponPickup>();
		}
	}

	public override ShootingGalleryEvent.EState Process(float fTimeStep)
	{
		// You can't swap weapons while reloading!
		Player				player			= Gameplay.GetInstance().GetPlayer();
		// While the player is reloading the event reports Busy, so it is retried on later steps.
		bool bReloading = player.GetWeapon().IsReloading();
		if(bReloading)
		{
			return EState.Busy;
		}

		Weapon weapon = Gameplay.GetInstance().GetPlayer().GetWeapon();
		// If the player already holds the target weapon, nothing happens and the event finishes at
		// once.
		if(weapon.GetWeaponID() != m_WeaponID)
		{
			// Run the pickup scene anim if it exists
			if(m_WeaponPickupScript != null)
			{
				// The animation starts once, and the event then stays Busy until the pickup
				// reports that it has finished. Only after that is the weapon switched.
				if(m_bWeaponAnimStarted == false)
				{
					m_WeaponPickupScript.StartAnim();
					m_bWeaponAnimStarted = true;
				}
				if(m_WeaponPickupScript.IsFinished() == false)
				{
					return ShootingGalleryEvent.EState.Busy;
				}
			}

			player.SwitchWeapon( m_WeaponID, m_Ammo );
			// Read again after SwitchWeapon so that infinite ammo and the pop-up use the weapon
			// now held.
			weapon = Gameplay.GetInstance().GetPlayer().GetWeapon();
			if(GameData.GetInstance().GetCurrentChallenge().WeaponHasInfiniteAmmo(weapon.m_Class))
			{
				weapon.EnableInfiniteAmmo();
			}
			Gameplay.GetInstance().GetHUD().ShowPopUpMessage( weapon.GetDisplayName(), "WeaponSwap");
		}
		return ShootingGalleryEvent.EState.Finished;
	}

	public string GetWeaponID()
	{
		return m_WeaponID;
	}
}

//------------------------------------------------------------------------------
//
// ShootingGalleryWave
//
//------------------------------------------------------------------------------
class ShootingGalleryWave : ShootingGalleryEvent
{
	// -------------
	// Public Data
	// -------------
	public bool 			m_bWaitForCam 						= true;
	public float			m_fDelayBeforeNextWave;
	public GameObject		m_Camera;
	public bool				m_bWaitForPickups;
	public bool				m_bWaveCamExists					= true;

	public float			m_fCamAnimTimer;

	public GameObject		m_CutsceneNode;

	/// <summary>
	/// Targets to spawn and objects to toggle during this wave. Each entry carries its own timing,
	/// score and state flags.
	/// </summary>
	public List<ShootingGallerySpawn> m_SpawnList 		= new List<ShootingGallerySpawn>();
	public List<ShootingGalleryActivate> m_ActivateList 	= new List<ShootingGalleryActivate>();
}
//------------------------------------------------------------------------------
//
// ShootingGalleryMiniDialog
//
//------------------------------------------------------------------------------
class ShootingGalleryMiniDialog : ShootingGalleryEvent
{
	// -------------
	// Public Data
	// -------------
	public string 			m_strPosition 		= string.Empty;
	public EMiniDialogPosition m_ePosition 		= EMiniDialogPosition.Top;
	public string			m_strText;
	public string			m_strCharIcon;
	public Texture			m_CharacterTexture;
	public float			m_fDuration;
	public bool				m_bHold;
	public float			m_fDelay;
	public bool				m_bDisplayed;

	public ShootingGalleryMiniDialog(PTXmlNode xmlNode)
 	{
		PTXmlNode xmlContent = xmlNode.SelectSingleNode("Content");
		// Position, icon and text default to null when absent. Duration defaults to 3.0 and delay
		// to 0.
		m_strPosition		 = XmlUtil.GetString( xmlContent, "Position", null);
		m_strCharIcon		 = XmlUtil.GetString( xmlContent, "CharacterIcon", null);
		m_strText		  	 = XmlUtil.GetString( xmlContent, "Text", null);
		m_bHold			  	 = XmlUtil.GetBool(   xmlContent, "Hold", false);
		m_fDuration		  	 = XmlUtil.GetFloat(  xmlContent, "Duration", 3.0f);
		m_fDelay		  	 = XmlUtil.GetFloat(  xmlContent, "Delay", 0f);

		// Only the exact strings "Left" and "Right" select a side. Any other value, including a
		// missing one, falls back to Top.
		if(m_strPosition == "Left")
		{
			m_ePosition		 = EMiniDialogPosition.Left;
		}
		else if(m_strPosition == "Right")
		{
			m_ePosition		 = EMiniDialogPosition.Right;
		}
		else
		{
			m_ePosition		 = EMiniDialogPosition.Top;
		}
		m_CharacterTexture   = UIScreenManager.GetDialogCharacterTexture( m_strCharIcon, (m_ePosition == EMiniDialogPosition.Top) );
		// If the text is a string ID then grab it instead
		if( m_strText.StartsWith("STR_"))
		{
			m_strText = Text.Get( m_strText );
		}
		m_strText 			 = m_strText.Replace( "|", "\n" );
	}

	public override EState Process(float fTimeStep)
	{
		HUD hud = Gameplay.GetInstance().GetHUD();
		// m_bDisplayed makes the dialog show once, on the first Process call.
		if(m_bDisplayed == false)
		{
			hud.ShowMiniDialog( m_strText, m_CharacterTexture, m_fDuration, m_fDelay, m_ePosition);
			m_bDisplayed = true;
		}
	 	// A dialog without Hold advances the game mode on its first step. A held dialog advances
	 	// only once the HUD reports that the dialog is no longer active.
	 	if(m_bHold == false || hud.IsMiniDialogActive() == false)
		{
			m_GameMode.EventCompleteAdvance();
		}
		// Always returns Busy, because completion is signalled through EventCompleteAdvance rather
		// than by returning Finished.
		return EState.Busy;
	}
}



#endregion

#region Subclasses
//------------------------------------------------------------------------------
//
// ShootingGallerySpawn
//
//------------------------------------------------------------------------------
class ShootingGallerySpawn
{
	public string m_strNameToMatch;
	public string m_strSpawnObject;
	public int 	  m_iSpawnLevel;
	public int    m_iScore;
	public int	  m_iRocketBurst;
	public float  m_fBaseTimeToSpawn;
	public float  m_fTimeVariance;
	public float  m_fBaseSpeedToSpawn;
	public float  m_fSpeedVariance;
	public float  m_fKnockBack;
	public float  m_fFireDelay;
	public bool   m_bRequired;
	public bool   m_bAffectsCamLook;
	public string m_strAnimation;
	public string m_strTag;
	public int	  m_iFriendly;
	public bool   m_bSpawned;
	public float  m_fTimeToSpawn;
	public float  m_fSpeedToSpawn;
	public PTShootableGameObject  m_shootable;
	public bool	  m_bKilled;
	public bool   m_bFriendly;
}

//------------------------------------------------------------------------------
//
// ShootingGalleryActivate
//
//------------------------------------------------------------------------------
class ShootingGalleryActivate
{
	public string m_strNameToMatch;
	public string m_strActivateObject;
	public int 	  m_iSpawnLevel;
	public int    m_iScore;
	public float  m_fBaseTimeToActivate;
	public float  m_fTimeVariance;
	public float  m_fBaseSpeedToActivate;
	public float  m_fSpeedVariance;
	public bool	  m_bDeactivate;
	public float  m_fDeactivateDamagePercentage;
	public string m_strTag;
	public float  m_fReload;
	public float  m_fHealthPercentage;
	public bool   m_bActivated;
	public float  m_fTimeToActivate;
	public float  m_fSpeedToActivate;
	public PTShootableGameObject  m_shootable;
	public bool	  m_bKilled;
}
#endregion
