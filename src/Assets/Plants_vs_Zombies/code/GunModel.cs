/*
 * Shows or hides the parts of a gun model according to body, clip and sights upgrade levels, and
 * swaps its materials for front-end variants. ApplyCurrentUpgrades reads the levels from a store
 * weapon item and passes them to ApplyUpgradeLevels. That method collects the GunModelComponents
 * in the hierarchy on first use and activates each part only when the level of its upgrade type
 * falls inside the part's visible range. ApplyFrontEndMaterials walks the hierarchy separately and
 * replaces renderer materials according to the m_MtlSwaps table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class GunMaterialSwap
{
    public Material GameMaterial;
    public Material FEMaterial;
}

public class GunModel : MonoBehaviour 
{
    public GunMaterialSwap[] m_MtlSwaps;
    
    /// <summary>
    /// The list is filled on the first ApplyUpgradeLevels call and reused afterwards, but a model
    /// that has no parts is searched again on every call.
    /// </summary>
    private List<GunModelComponent> m_Components = new List<GunModelComponent>();
    
    private void Awake ()
    {
        
    }

    private void Update ()
    {
        // While the root object has a renderer, this logs the name of the gun's shader every
        // frame.
        if( gameObject.renderer != null )
        {
            Debug.Log( "Shader assigned to the gun: " + gameObject.renderer.material.shader.name );
        }
    }
    
    /// <summary>
    /// The walk is depth-first, adding this object's component before recursing into each child.
    /// Transform children include inactive objects, so parts that are already hidden are still
    /// found.
    /// </summary>
    private void FindGunModelComponentsRecursive(GameObject obj)
    {
        GunModelComponent gmc = obj.GetComponent<GunModelComponent>();
        if( gmc != null )
        {
            m_Components.Add( gmc );
        }

        for( int i = 0 ; i < obj.transform.childCount ; i++ )
        {
            GameObject childObj = obj.transform.GetChild(i).gameObject;
            FindGunModelComponentsRecursive( childObj );
        }
    }
    
    
    public void ApplyCurrentUpgrades( GameDataStoreWeaponItem wpn )
    {
        // Updates the model's visible parts assuming the 
        // given weapon item is active on the player
        GameDataStoreUpgradeItem bodyUpgrade = wpn.GetUpgrade( "Body" );
        GameDataStoreUpgradeItem clipUpgrade = wpn.GetUpgrade( "Clip" );
        GameDataStoreUpgradeItem sightsUpgrade = wpn.GetUpgrade( "Sights" );

        // A missing upgrade counts as level 0, so a weapon with only a Body upgrade at level 2
        // gives (2, 0, 0).
        int iBodyLevel = (bodyUpgrade != null) ? bodyUpgrade.GetCurrentLevel() : 0;
        int iClipLevel = (clipUpgrade != null) ? clipUpgrade.GetCurrentLevel() : 0;
        int iSightsLevel = (sightsUpgrade != null) ? sightsUpgrade.GetCurrentLevel() : 0;

        this.ApplyUpgradeLevels( iBodyLevel, iClipLevel, iSightsLevel );
    }

    public void ApplyUpgradeLevels( int iBody, int iClip, int iSights )
    {
        // This lets us update the gun without knowing about the gamedatastore classes directly
        if( m_Components.Count == 0)
        {
            // Hidden parts are only deactivated and never removed, so the list collected here
            // stays valid for later calls.
            this.FindGunModelComponentsRecursive( gameObject );
        }

        foreach( GunModelComponent comp in m_Components )
        {
            int iLevel = 0;

            // Which upgrade level to use
            switch (comp.UpgradeType) 
            {
                // An UpgradeType that matches none of these cases keeps level 0.
                case EGunModelUpgrade.Body:   iLevel = iBody; break;
                case EGunModelUpgrade.Clip:   iLevel = iClip; break;
                case EGunModelUpgrade.Sights: iLevel = iSights; break;
            }

            // Show or hide based on the upgrade level range
            bool bActive = ( iLevel >= comp.FirstVisibleLevel && 
                             iLevel <= comp.LastVisbleLevel );
            // The range is inclusive at both ends: with FirstVisibleLevel 1 and LastVisbleLevel 3,
            // levels 1 to 3 show the part and levels 0 or 4 hide it.
            comp.gameObject.SetActive( bActive );
        }
    }
    
    public void ApplyFrontEndMaterials()
    {
        // Now go and swap any materials with the FE material
        ApplyFrontEndMaterialsRecursive( gameObject );
    }
    
    public void ApplyFrontEndMaterialsRecursive(GameObject obj)
    {
        // Swap the material
        if( obj.renderer != null )
        {
            foreach( GunMaterialSwap mtlSwap in m_MtlSwaps )
            {
                // A swap with no GameMaterial matches every renderer, and otherwise the shared
                // material must be that exact asset. The loop does not stop at a match, so a later
                // entry with no GameMaterial overrides an earlier swap.
                if( mtlSwap.GameMaterial == null || 
                    mtlSwap.GameMaterial == obj.renderer.sharedMaterial )
                {
                    obj.renderer.material = mtlSwap.FEMaterial;
                }
            }
        }
        
        for( int i = 0 ; i < obj.transform.childCount ; i++ )
        {
            GameObject childObj = obj.transform.GetChild(i).gameObject;
            ApplyFrontEndMaterialsRecursive( childObj );
        }      
    }
}
