/*
 * Spawns pooled impact effects for bullet hits. Start registers the three impact prefabs with
 * PTPoolManager, sized 10, 10 and 5, before any spawn call allocates from those pools.
 */
using UnityEngine;
using System;

public class WeaponEffectManager : MonoBehaviour
{
    public GameObject m_ImpactStandard;
    public GameObject m_ImpactZombieFlesh;
    public GameObject m_ImpactZombieHeadshot;
    
    public void Start()
    {
        PTPoolManager.InitPool( m_ImpactStandard, 10 );
        PTPoolManager.InitPool( m_ImpactZombieFlesh, 10 );
        PTPoolManager.InitPool( m_ImpactZombieHeadshot, 5 );
    }

    public void SpawnImpactEffect( Vector3 vPos, Quaternion qOrient, PhysicMaterial mtl )
    {
        GameObject prefab = m_ImpactStandard;
        // A missing prefab skips the effect without error.
        if ( prefab ) 
        {
               PTPoolManager.AllocFromPool( prefab, vPos, qOrient );
        }
    }


    public void SpawnZombieImpactEffect( Vector3 vPos, Quaternion qOrient, PhysicMaterial mtl, GameObject parent )
    {
        GameObject prefab = m_ImpactZombieFlesh;
        if ( prefab ) 
        {
            // The flesh effect is parented to the hit object so it moves with that object; the
            // prefab must carry an AudioSource, since its result is used without a null check.
            GameObject impactObj = PTPoolManager.AllocFromPool( prefab, vPos, qOrient );
            impactObj.transform.parent = parent.transform;

            AudioSource audio = impactObj.GetComponent<AudioSource>();
            // A random pitch between 0.8 and 1.2 varies repeated hit sounds.
            audio.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
        }
    }


    public void SpawnZombieKillShotImpactEffect( Vector3 vPos, Quaternion qOrient, PhysicMaterial mtl, GameObject parent )
    {
        GameObject prefab = m_ImpactZombieHeadshot;
        if ( prefab ) 
        {
            // This follows the same steps as the flesh effect, but draws from the headshot pool,
            // which holds 5 objects instead of 10.
            GameObject impactObj = PTPoolManager.AllocFromPool( prefab, vPos, qOrient );
            impactObj.transform.parent = parent.transform;

            AudioSource audio = impactObj.GetComponent<AudioSource>();
            audio.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
        }
    }
}
