/*
 * Keeps one PTPool per prefab name, each built with the shared root GameObject, and hands
 * instances out and takes them back. Pools made before Init get a null root, and Flush destroys
 * the root and forgets every pool. Allocation binds each PTPoolable component on the instance to
 * its pool and notifies it. Returning notifies them again, then gives the object to the pool if
 * pooling is enabled, or destroys it otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTPoolManager
{
    static private GameObject s_PoolManagerRoot = null;
    /// <summary>
    /// Keyed by name, so two different prefabs with the same name share one pool.
    /// </summary>
    static private Dictionary<string, PTPool> s_Pools = new Dictionary<string, PTPool>();    

    static public void Init()
    {
        Flush();

        // A "[PoolManager]" node to parent all pool nodes
        s_PoolManagerRoot = new GameObject("[PoolManager]");
    }

    static public void Flush()
    {
        GameObject.Destroy(s_PoolManagerRoot);
        s_PoolManagerRoot = null;
        s_Pools.Clear();
    }
    
    // Create a number - for faster run-time instancing              
    static public void InitPool(GameObject prefab, int iCount)
    {        
        PTPool pool = GetPool(prefab);
        
        if (Globals.ObjectPoolingEnabled())
        {
            // Only tops up free instances: with 3 free and iCount 5, two are added, and extra free
            // instances are never removed.
            while (pool.GetFreeCount() < iCount)
            {
                pool.AddInstance();
            }
        }
    }


    static private PTPool GetPool(GameObject prefab)
    {
        PTPool pool = null;
        if(!s_Pools.TryGetValue(prefab.name, out pool))
        {
            pool = new PTPool(prefab, s_PoolManagerRoot);
            s_Pools.Add(prefab.name, pool);
        }

        return pool;
    }

    // Get from pool
    static public GameObject AllocFromPool(GameObject prefab)
    {
        PTPool pool = GetPool(prefab);
                
        GameObject inst = pool.GetInstance();
        PTPoolable[] comps = inst.GetComponents<PTPoolable>();
        for(int i = 0; i < comps.Length; i++)
        {
            comps[i].SetPool(pool);
            comps[i].OnAllocFromPool();
        }
        return inst;
    }

    // Get from pool
    static public GameObject AllocFromPool(GameObject prefab, Vector3 vPos, Quaternion qRot)
    {
        PTPool pool = GetPool(prefab);

        GameObject inst = pool.GetInstance();
        inst.transform.position = vPos;
        inst.transform.rotation = qRot;
        PTPoolable[] comps = inst.GetComponents<PTPoolable>();
        for(int i = 0; i < comps.Length; i++)
        {
            comps[i].SetPool(pool);
            comps[i].OnAllocFromPool();
        }
        return inst;
    }

    // Called by object using PTPoolable interface
    static public void ReturnToPool(GameObject inst)
    {        
        PTPoolable[] comps = inst.GetComponents<PTPoolable>();
        PTPool pool = null;
        for(int i = 0; i < comps.Length; i++)
        {
            comps[i].OnReturnToPool();

            // Only the first component's pool is used; if it has none, a pool is looked up or made
            // under the instance's own name, which matches the prefab's pool only if the names are
            // equal.
            if(i == 0)
            {
                pool = comps[i].GetPool();
                if(pool == null)
                {
                    // Can happen at editor design-time / startup
                    pool = GetPool(inst);
                    comps[i].SetPool(pool);
                }
            }
        }
        // Pool is still null only when the object has no PTPoolable components at all.
        if(pool != null)
        {
            if (Globals.ObjectPoolingEnabled())
            {
                pool.ReturnInstance(inst);
            }
            else
            {
                GameObject.Destroy(inst);
            }
        }
        else
        {
            Debug.Log("POOLMANAGER WARNING: Pooled object '" + inst.name + "' has no PTPool component, can't return to pool!");
            GameObject.Destroy(inst);
        }
    }    
}
