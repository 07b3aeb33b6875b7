/*
 * Keeps the registry of live shootable objects, plus a separate list of those whose waypointed
 * character is friendly, and forwards end-of-wave and explosion events to each registered
 * shootable. Objects join and leave through AddShootable and RemoveShootable. Loot spawning is
 * handed to an owned LootManager, and the coin, pickup and projectile counts are plain counters
 * that callers raise and lower themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EntityManager
{
    private Gameplay m_Gameplay;
    private LootManager m_LootManager;
    private List< PTShootableGameObject > m_ActiveShootables;
    private List< PTShootableWaypointedCharacter >  m_ActiveCivilians;

    private int m_iNumActiveProjectiles;
    private int m_iNumActiveCoins;
    private int m_iNumActivePickups;

    public EntityManager( Gameplay gameplayScript )
    {
        m_LootManager = new LootManager();

        m_Gameplay = gameplayScript;
        m_ActiveShootables = new List< PTShootableGameObject >();
        m_ActiveCivilians = new List< PTShootableWaypointedCharacter >();

        m_iNumActiveProjectiles = 0;
        m_iNumActivePickups = 0;
    }
    
    /// <summary>
    /// Returns zero while gameplay is paused, so anything stepping with this value stands still.
    /// </summary>
    public float GetDeltaTime()
    {
        if( m_Gameplay.IsPaused() )
            return 0.0f;
        return Time.deltaTime;
    }

    public void SpawnLoot( PTShootableGameObject shootable )
    {
        m_LootManager.SpawnLoot( shootable );
    }

    /// <summary>
    /// Handlers called here must not add or remove shootables, because changing a List while
    /// foreach walks it throws InvalidOperationException.
    /// </summary>
    public void OnEndOfWave()
    {
        foreach( PTShootableGameObject ptsgo in m_ActiveShootables )
        {
            ptsgo.OnEndOfWave();
        }
    }

    /// <summary>
    /// Passes the explosion to every registered shootable; the same no-modification rule as
    /// OnEndOfWave applies.
    /// </summary>
    public void DoExplosion( PTExplosionInfo exi )
    {
        foreach( PTShootableGameObject ptsgo in m_ActiveShootables )
        {
            ptsgo.OnExplosion( exi );
        }
    }

    /// <summary>
    /// Duplicates are ignored. A shootable whose PTShootableWaypointedCharacter reports friendly
    /// when it is added also goes into the civilian list.
    /// </summary>
    public void AddShootable( PTShootableGameObject obj )
    {
        if( !m_ActiveShootables.Contains( obj ) )
        {
            m_ActiveShootables.Add( obj );
            PTShootableWaypointedCharacter c = obj.GetComponent< PTShootableWaypointedCharacter >();
            if( c != null && c.IsFriendly() )
                m_ActiveCivilians.Add( c );
        }
    }

    /// <summary>
    /// Mirrors AddShootable, but checks friendliness again at removal time.
    /// </summary>
    public void RemoveShootable( PTShootableGameObject obj )
    {
        if( m_ActiveShootables.Contains( obj ) )
        {
            m_ActiveShootables.Remove( obj );
            PTShootableWaypointedCharacter c = obj.GetComponent< PTShootableWaypointedCharacter >();
            if( c != null && c.IsFriendly() )
                m_ActiveCivilians.Remove( c );
        }
    }

    /// <summary>
    /// Returns the first shootable, in registration order, that has the given tag and HP above
    /// zero, or null when none matches.
    /// </summary>
    public PTShootableGameObject FindTaggedObject( string strChallengeTag )
    {
        foreach( PTShootableGameObject o in m_ActiveShootables )
        {
            if( o.GetChallengeTag() == strChallengeTag && o.GetHP() > 0.0f )
            {
                return o;
            }
        }
        return null;
    }

    /// <summary>
    /// Both getters hand out the live lists themselves, so callers see later changes, and any edit
    /// they make changes the registry.
    /// </summary>
    public List< PTShootableGameObject > GetActiveShootables() { return m_ActiveShootables; }
    public List< PTShootableWaypointedCharacter > GetActiveCivilians() { return m_ActiveCivilians; }
    /// <summary>
    /// These counters have no floor; each Inc must be matched by one Dec, or the count drifts.
    /// </summary>
    public void IncActiveCoins()
    {
        ++m_iNumActiveCoins;
    }

    public void DecActiveCoins()
    {
        --m_iNumActiveCoins;
    }

    public int GetNumActiveCoins()
    {
        return m_iNumActiveCoins;
    }


    public void IncActivePickups()
    {
        ++m_iNumActivePickups;
    }

    public void DecActivePickups()
    {
        --m_iNumActivePickups;
    }

    public int GetNumActivePickups()
    {
        return m_iNumActivePickups;
    }

    public void IncActiveProjectiles()
    {
        ++m_iNumActiveProjectiles;
    }

    public void DecActiveProjectiles()
    {
        --m_iNumActiveProjectiles;
    }

    public int GetNumActiveProjectiles()
    {
        return m_iNumActiveProjectiles;
    }
}
