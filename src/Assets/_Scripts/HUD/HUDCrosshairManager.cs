/////////////////////////// HUD CROSSHAIR MANAGER ///////////////////////////////////

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns pooled HUD crosshairs. Four scene prototypes are looked up once and their pools filled, and
/// each allocated instance is tracked in m_Crosshairs until it is removed or cleaned up.
/// </summary>
public class HUDCrosshairManager {

	//--------------------------------------
	//- PUBLIC METHODS -
	//--------------------------------------
	
	public HUDCrosshairManager() {
		GameObject hud2dRoot = SceneUtil.FindChildGameObject( GameObject.Find( "[HUD]" ), "HUD_2DRoot", true );

        m_CrosshairBulletHole = SceneUtil.FindChildGameObject( hud2dRoot, "HUDCrosshair_BulletHole", true ).GetComponent<HUDCrosshair>();        
		DebugUtil.Assert( m_CrosshairBulletHole != null, "HUDCrosshairManager: Can't find bullethole sprite!" );

        m_CrosshairBasic        = SceneUtil.FindChildGameObject( hud2dRoot, "HUDCrosshair_Basic", true).GetComponent<HUDCrosshair>();
        DebugUtil.Assert(m_CrosshairBasic != null, "HUDCrosshairManager: Can't find crosshair sprite!");

        m_CrosshairShotgun = SceneUtil.FindChildGameObject(hud2dRoot, "HUDCrosshair_Shotgun", true).GetComponent<HUDCrosshair>();
        DebugUtil.Assert(m_CrosshairShotgun != null, "HUDCrosshairManager: Can't find shotgun crosshair sprite!");

        m_CrosshairMachinegun = SceneUtil.FindChildGameObject(hud2dRoot, "HUDCrosshair_MachineGun", true).GetComponent<HUDCrosshair>();
        DebugUtil.Assert(m_CrosshairMachinegun != null, "HUDCrosshairManager: Can't find machine gun crosshair sprite!");

		m_TargetNode = SceneUtil.FindChildGameObject( hud2dRoot, "HUD_Crosshairs", true );
		DebugUtil.Assert( m_TargetNode != null, "HUDCrosshairManager: Can't find target node!" );
		
		// Initialize pool with X instances
		PTPoolManager.InitPool( m_CrosshairBulletHole.gameObject, 8 );
		// Pools hold eight bullet holes and two of each aiming crosshair. A bullet hole removes
		// itself after about 0.5 s, since its life of 1 drains at 2 per second.
		PTPoolManager.InitPool( m_CrosshairBasic.gameObject, 2);
        PTPoolManager.InitPool( m_CrosshairShotgun.gameObject, 2);
        PTPoolManager.InitPool( m_CrosshairMachinegun.gameObject, 2);

		m_Crosshairs = new List<HUDCrosshair>();
	}

	/// <summary>
	/// Bullet holes need nothing more from the caller. InternalInit parents the instance under the
	/// crosshair node, places it, and runs Init and one Update; after that its own Update returns
	/// it through RemoveCrosshair.
	/// </summary>
	public void AddShotTakenCrosshair( Vector2 vScreenPos ) {
		HUDCrosshair newCrosshair = PTPoolManager.AllocFromPool( m_CrosshairBulletHole.gameObject ).GetComponent<HUDCrosshair>();
		newCrosshair.InternalInit( this, vScreenPos, m_TargetNode );

		m_Crosshairs.Add( newCrosshair );
	}
	
	/// <summary>
	/// Picks the prototype from the player's current weapon class: shotgun and machine gun have
	/// their own, and any other class uses the basic one. The caller keeps the returned instance;
	/// it shrinks and fades once UpdateState stops being called each frame, and it removes itself
	/// at zero life.
	/// </summary>
	public HUDCrosshair AddAimingCrosshair( Vector2 vScreenPos ) {
        Weapon w = Gameplay.GetInstance().GetPlayer().GetWeapon();
        HUDCrosshair newCrosshair;
        
        if (w.m_Class == EWeaponClass.Shotgun)
        {
            newCrosshair = PTPoolManager.AllocFromPool(m_CrosshairShotgun.gameObject).GetComponent<HUDCrosshair>();
        }
        else if (w.m_Class == EWeaponClass.MachineGun)
        {
            newCrosshair = PTPoolManager.AllocFromPool(m_CrosshairMachinegun.gameObject).GetComponent<HUDCrosshair>();
        }
        else 
        {
            newCrosshair = PTPoolManager.AllocFromPool(m_CrosshairBasic.gameObject).GetComponent<HUDCrosshair>();
        }
		newCrosshair.InternalInit( this, vScreenPos, m_TargetNode );
        m_Crosshairs.Add(newCrosshair); 

        return newCrosshair;
	}
	
	public void Update() {
		
	}
	
	/// <summary>
	/// Called by the crosshairs themselves when their life runs out. The list entry is dropped
	/// first, then the object goes back to its pool for reuse.
	/// </summary>
	public void RemoveCrosshair( HUDCrosshair obj ) {
		m_Crosshairs.Remove( obj );
		PTPoolManager.ReturnToPool( obj.gameObject );
	}
	
	/// <summary>
	/// Destroys every tracked instance outright instead of returning it to its pool, then empties
	/// the list. The prototypes are never listed, so they are left alone.
	/// </summary>
	public void CleanUp() {
		foreach( HUDCrosshair obj in m_Crosshairs ) {
			GameObject.Destroy( obj.gameObject );
		}
		m_Crosshairs.Clear();
	}
	
	//--------------------------------------
	//- PRIVATE VARIABLES -
	//--------------------------------------
	
    // Prototypes to use for pooling
	private HUDCrosshair     	m_CrosshairBulletHole;
    private HUDCrosshair        m_CrosshairBasic;
    private HUDCrosshair        m_CrosshairShotgun;
    private HUDCrosshair        m_CrosshairMachinegun;
    
    // Parent node for the crosshairs
    private GameObject          m_TargetNode;
	
	// Allocated crosshairs
	private List< HUDCrosshair > m_Crosshairs;

}
