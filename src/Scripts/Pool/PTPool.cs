using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  Stores a source prefab and its instantiated clones
/// </summary>
public class PTPool
{
	/// <summary>
	/// The root is created inactive, so every instance parented under it stays inactive in the
	/// hierarchy until it is taken out.
	/// </summary>
	private GameObject m_SourcePrefab;
	private GameObject m_PoolRoot;
	private Queue<GameObject> m_Instances = new Queue<GameObject>();
	
	/// <summary>
	///  Constructor
	/// </summary>
	/// <param name="prefab"></param>
	/// <param name="poolMgrRoot"></param>
	public PTPool(GameObject prefab, GameObject poolMgrRoot)
	{
		m_SourcePrefab = prefab;

		m_PoolRoot = new GameObject(string.Format("Pool [{0}]", prefab.name));
		m_PoolRoot.transform.parent = poolMgrRoot.transform;
		m_PoolRoot.SetActive(false);
	}

	/// <summary>
	///  Returns the source prefab for this pool
	/// </summary>
	public GameObject GetPrefab() { return m_SourcePrefab; }

	/// <summary>
	///  Returns the number of instances in this pool that are free
	/// </summary>
	public int GetFreeCount()
	{
		// Only counts instances waiting in the queue; instances currently handed out are not
		// tracked here.
		return m_Instances.Count;
	}

	/// <summary>
	///  Instantiate a new instance and put it in this pool
	/// </summary>
	public void AddInstance()
	{
		GameObject newInst = Object.Instantiate( m_SourcePrefab ) as GameObject;
		// The suffix counts every instantiation this pool has made, so names stay unique even
		// after instances are returned and reused.
		newInst.name = string.Format( "{0} [Inst #{1}]", m_SourcePrefab.name, m_iTotalInstantiated );
		newInst.transform.parent = m_PoolRoot.transform;
		newInst.SetActive(false);
		m_Instances.Enqueue( newInst );

		m_iTotalInstantiated++;
	}

	/// <summary>
	///  Returns an instance in this pool. Instantiates if none are available
	/// </summary>
	public GameObject GetInstance()
	{
		if ( m_Instances.Count == 0 )
		{
			AddInstance();
		}
		
		GameObject retInst = m_Instances.Dequeue();
		// Unparent before activating, because an instance left under the inactive root would stay
		// inactive even with SetActive(true).
		retInst.transform.parent = null;
		retInst.SetActive(true);
		return retInst;
	}
	
	/// <summary>
	///  Returns an instance to this pool
	/// </summary>
	/// <param name="inst"></param>
	public void ReturnInstance( GameObject inst )
	{
		// Callers must return each instance once; returning it twice queues it twice and hands the
		// same object out twice.
		inst.transform.parent = m_PoolRoot.transform;
		inst.SetActive(false);
		m_Instances.Enqueue( inst );
	}

	private int m_iTotalInstantiated;
}
