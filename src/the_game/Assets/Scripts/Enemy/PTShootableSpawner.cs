/*
 * Spawns a configured or named prefab at a hidden marker, passes it the spawn settings and tracks
 * it until it reports back. Awake hides the marker, captures a level facing and can drop the
 * marker onto the ground. Spawn chooses the prefab, places it from a pool or by instantiation,
 * calls OnSpawn on its shootable child and records that child. Notify removes finished, killed or
 * despawned objects and reports hits and misses to the game mode. CanSpawnTarget gates new spawns
 * on the tracked list, or on a cooldown that Spawn sets and Update counts down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PTShootableSpawner : RalviTorObject
{
    public enum ESpawnType
    {
        JustSpawn = 0,
        RiseFromGround,
        CrawlOut,
        StandUp,
        BurstFromGround
    }

    // Inspector Members
    public GameObject m_ObjectToSpawn;
    public ESpawnType m_SpawnType;
    public float m_WakeUpDelay;
    public GameObject m_EffectToSpawn;
    public GameObject m_TriggerOnSpawn;
    public bool m_SnapToGround;
    public bool m_AllowMultipleTargets = false;
    public float m_MultipleTargetCooldown = 0.5f;
    public bool m_AssignTargetIndicator = false;
    public float m_TargetIndicatorHeight;
    public bool m_DisableGravity = false;
    public bool m_NoPlayerAttack = false;

    float m_fSpawnCooldown;
    Quaternion m_qOriginalRotation;

    List<PTShootableGameObject> m_ActiveSpawnedObjects = new List<PTShootableGameObject>();

    public override void Awake()
    {
        // Without a Gameplay instance, the component removes itself at once and does no setup.
        if (Gameplay.GetInstance() == null) {
            GameObject.DestroyImmediate(this);    
        } else {
            // The facing is flattened to the horizontal and captured before AlignWithGround tilts
            // the marker, so snapped spawns stand upright.
            Vector3 front = base.transform.forward;
            front.y = 0;
            front.Normalize();
            m_qOriginalRotation.SetLookRotation(front, new Vector3(0,1,0));    
            if (renderer != null) {
                renderer.enabled = false;
            }
            if (collider != null) {
                collider.enabled = false;
            }
            if (m_SnapToGround) {
                AlignWithGround();    
            }
            base.Awake();
        }
    }

    /// <summary>
    /// Casts 5 units down from 1 unit above the marker against layer 0 and the terrain layer. On a
    /// hit, the marker moves along its own down axis so it rests on the surface: a hit distance of
    /// 1.3 moves it down 0.3, and 0.4 moves it up 0.6. Its up axis then turns to the normal while
    /// its heading is kept.
    /// </summary>
    protected void AlignWithGround() {
        RaycastHit hit = new RaycastHit();
        int iTerrainLayer = LayerMask.NameToLayer("T4MObj");
        int layerMask = 1 + (1 << iTerrainLayer);
        if (Physics.Raycast(
            this.transform.position + Vector3.up * 1.0f,
            -Vector3.up, out hit, 5.0f, layerMask))
        {
            float fDist = hit.distance - 1.0f;
            this.transform.Translate(new Vector3(0,-fDist,0));
            Vector3 newRight = Vector3.Cross(hit.normal, -this.transform.right);
            this.transform.LookAt(this.transform.position + newRight, hit.normal);
        }  
    }

    public override void Update()
    {
        // Counts down to zero and stays there.
        m_fSpawnCooldown = Mathf.Max(0, m_fSpawnCooldown - Time.deltaTime);
        base.Update();
    }

    public GameObject Spawn(
        float fDurationScale,
        float fKnockBack,
        float fFireDelay,
        string strAnimation, 
        string strSpawnObject,
        int iSpawnLevel,
        int iScore,
        int iRocketBurst,
        bool bRequired,
        bool bAffectsCamLook,
        int iFriendly
        ) 
    {
        DebugUtil.Assert(m_ObjectToSpawn != null || strSpawnObject != string.Empty, "Spawn: the object to spawn is not specified!");

        GameObject gameObjectToSpawn = null;

        if (m_ObjectToSpawn) {
            gameObjectToSpawn = m_ObjectToSpawn;
        }

        // A non-empty name overrides m_ObjectToSpawn. It is looked up first in the spawnable
        // prefab manager, then in the global prefabs.
        if (strSpawnObject != string.Empty)
        {
            gameObjectToSpawn = SpawnablePrefabManager.GetInstance().FindByName(strSpawnObject);
            if (gameObjectToSpawn == null) {
                gameObjectToSpawn = GlobalPrefabs.FindByName(strSpawnObject);
            }
            DebugUtil.Assert(gameObjectToSpawn != null, "Can't find spawnable object '" + strSpawnObject + "'");
        }

        if (gameObjectToSpawn)
        {
            Vector3 spawnPosition = this.transform.position;
            PTWaypoint waypoint = this.gameObject.GetComponent<PTWaypoint>();
            if(waypoint != null)
            {
                // A waypoint on the marker spreads spawns over its area instead of the marker
                // point.
                spawnPosition = waypoint.GetRandomPointInWaypoint();
            }

            GameObject toSpawn;

            // Prefabs carrying PTPoolable are taken from the pool; others are instantiated fresh.
            bool usePooling = gameObjectToSpawn.GetComponent<PTPoolable>() != null;

            if(usePooling)
            {
                toSpawn = PTPoolManager.AllocFromPool(
                    gameObjectToSpawn,
                    spawnPosition,
                    m_SnapToGround ? m_qOriginalRotation : base.transform.rotation);
            }
            else
            {
                toSpawn = (GameObject)GameObject.Instantiate(
                    gameObjectToSpawn,
                    spawnPosition,
                    m_SnapToGround ? m_qOriginalRotation : base.transform.rotation);
            }

            toSpawn.SetActive(true);

            // Notify new guy that he's been spawned.
            PTShootableGameObject spawnedChild = PTShootableGameObject.FindShootableChild(toSpawn);
            if (spawnedChild) {
                spawnedChild.OnSpawn(this, m_SpawnType, fDurationScale, fKnockBack, fFireDelay, strAnimation, iSpawnLevel, iScore, iRocketBurst, bRequired, bAffectsCamLook, iFriendly);
                // The child is tracked until Notify removes it, which is what IsTargetUp and
                // CanSpawnTarget count.
                m_ActiveSpawnedObjects.Add(spawnedChild);

                // Assign the target indicator arrow if required.
                if (m_AssignTargetIndicator) {
                    PTTargetIndicator indicator = spawnedChild.gameObject.AddComponent<PTTargetIndicator>();
                    indicator.m_Height = m_TargetIndicatorHeight;
                }

                // Disable gravity for the object if required.
                if (spawnedChild.gameObject.rigidbody != null && m_DisableGravity) {
                    spawnedChild.gameObject.rigidbody.useGravity = false;
                }

                PTShootableWaypointedCharacter wpChar = spawnedChild.gameObject.GetComponent<PTShootableWaypointedCharacter>();
                if(wpChar != null && m_NoPlayerAttack) {
                    // A zero range multiplier stops the spawned character from attacking the
                    // player.
                    wpChar.m_AttackRangeMultiplier = 0.0f;
                }
            }

            // Spawn any associated effects.
            if (m_EffectToSpawn) {
                PTPoolManager.AllocFromPool(m_EffectToSpawn, spawnPosition, base.transform.rotation);
            }

            //spawn any objects
            if (m_TriggerOnSpawn)
            {
                m_TriggerOnSpawn.SendMessage("Activate");
            }

            // The cooldown is set on every successful spawn, but only multi-target mode reads it.
            m_fSpawnCooldown = m_MultipleTargetCooldown;
            if (spawnedChild != null) {
                return spawnedChild.gameObject;
            } else {
                // Return the prefab so that it can be stored in a list.
                return gameObjectToSpawn;
            }
        }

        // Returns null when no prefab was found.
        return null;
    }

    public bool IsTargetUp(bool bIncludeFriendlies = true) {
        if (bIncludeFriendlies) {
            // Friendly objects count here; the other branch looks only for a non-friendly one.
            return m_ActiveSpawnedObjects.Count > 0;
        } else {
            for (int i = 0; i < m_ActiveSpawnedObjects.Count; i++) {
                PTShootableGameObject go = m_ActiveSpawnedObjects[i];
                if (!go.IsFriendly()) {
                    return true;
                }
            }
            return false;
        }
    }

    public bool CanSpawnTarget() {
        // Multi-target mode ignores the tracked count and only waits out the cooldown, so 0.5
        // allows a spawn at most every half second. Single mode waits until every tracked object
        // has reported back.
        if (m_AllowMultipleTargets) {
            return (m_fSpawnCooldown <= 0);
        } else {
            return (m_ActiveSpawnedObjects.Count == 0);
        }
    }

    public override void Notify(RalviTorObject sender, EGameObjectEvent eEvent)
    {
        // Killed counts as a hit. Finished and Despawned both count as misses, and the flag tells
        // them apart.
        if (eEvent == EGameObjectEvent.Finished ||
            eEvent == EGameObjectEvent.Killed ||
            eEvent == EGameObjectEvent.Despawned)
        {
            PTShootableGameObject so = sender as PTShootableGameObject;
            m_ActiveSpawnedObjects.Remove(so);
            if(so != null) {
                GameMode currGameMode = Gameplay.GetInstance().GetGameMode();
                if(currGameMode != null) {
                    if(eEvent == EGameObjectEvent.Killed) {
                        currGameMode.OnTargetHit(so);
                    } else {
                        bool bDespawned = (eEvent == EGameObjectEvent.Despawned);
                        currGameMode.OnTargetMissed(so, bDespawned);
                    }
                }
            }
        }
    }
}
