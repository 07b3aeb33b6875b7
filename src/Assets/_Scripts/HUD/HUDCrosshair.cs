// Crosshair is a pool-allocated sprite placed at a screen position under a parent node.
// It is a base class so that subclasses can customize its look and behaviour.

using UnityEngine;

public class HUDCrosshair : PTPoolable {
	
	//--------------------------------------
	//- PUBLIC METHODS -
	//--------------------------------------
	
	public virtual void Awake() {
		// Captured once so a pooled reuse can restore the prefab scale, which subclasses overwrite
		// every frame.
		m_vOriginalScale = transform.localScale;
	}

	public override void OnAllocFromPool()
	{
		transform.localScale = m_vOriginalScale;
	}
	
	public virtual void UpdateState( Vector3 vPos, float fAnim ) { }
	
	public virtual void Update() { }
	public virtual void Init() { }
	
	/// <summary>
	/// Runs on every allocation. It resets alpha and life to 1 and reparents under the target node
	/// at the given local position. Then the subclass Init runs, followed by one Update so state is
	/// applied on the first frame.
	/// </summary>
	public virtual void InternalInit( HUDCrosshairManager mgr, Vector2 vScreenPos, GameObject parentObject ) {
		m_CrosshairManager = mgr;		
		m_ParentObject = parentObject;
		m_fAlpha = 1.0f;
		m_fLife = 1.0f;
	
		Vector3 newPos = new Vector3( vScreenPos.x, vScreenPos.y, 0f );

		transform.parent = parentObject.transform;
		transform.localPosition = newPos;
		transform.localRotation = Quaternion.identity;
		transform.localScale = m_vOriginalScale;
    	
	  	Init();
   		Update();
	}
	
	//--------------------------------------
	//- PROTECTED VARIABLES -
	//--------------------------------------
	
	protected HUDCrosshairManager  m_CrosshairManager;
	protected Vector3	 	m_vOriginalScale;
	protected GameObject        m_ParentObject;
	protected float				m_fAlpha;			//Current alpha
	protected float 			m_fLife;			//Remaining lifespan
}
