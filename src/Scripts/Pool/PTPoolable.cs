using UnityEngine;

/// <summary>
///  Put this script on any game object you want to manage with PTPool
/// </summary>
public class PTPoolable : MonoBehaviour
{
	/// <summary>
	///  Called by the PTPoolManager after this instance was created to refer to the pool it was created from
	/// </summary>
	/// <param name="p"></param>
	public void SetPool( PTPool p ) { m_Pool = p; }
	/// <summary>
	/// Null until SetPool has been called.
	/// </summary>
	public PTPool GetPool() { return m_Pool; }

	/// <summary>
	///  OnAllocFromPool: called when this instance is retrieved from the pool and activated
	/// </summary>
	public virtual void OnAllocFromPool() 
	{
	}

	/// <summary>
	///  OnReturnToPool: called when this instance is returned to the pool and disabled
	/// </summary>
	public virtual void OnReturnToPool() 
	{
	}

	/// <summary>
	/// Subclasses read this directly; the alloc and return hooks do nothing by default.
	/// </summary>
	protected PTPool m_Pool;
}
