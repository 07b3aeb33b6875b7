/*
 * Base for pooled gameplay objects. Awake caches the gameplay singleton and its entity manager,
 * and empty virtual hooks let subclasses override Start, Update, OnDestroy and event
 * notifications.
 */
using UnityEngine;

public class RalviTorObject : PTPoolable
{
	#region protected members

	protected Gameplay m_Gameplay;
	protected EntityManager m_EntityManager;

    #endregion

	#region unity implementation

	public virtual void Awake()
	{
		m_Gameplay = Gameplay.GetInstance();
		// The entity manager is looked up only when a gameplay instance exists; otherwise it stays
		// null.
		if (m_Gameplay)
		{
			m_EntityManager = m_Gameplay.GetEntityManager();
			DebugUtil.Assert((m_EntityManager != null), "Can't find Entity Manager!");
		}
	}

	public virtual void Start()
	{
	}

	public virtual void OnDestroy()
	{
	}

	public virtual void Update()
	{
	}

	#endregion

	public virtual void Notify(RalviTorObject sender, EGameObjectEvent eEvent)
	{
	}
}
