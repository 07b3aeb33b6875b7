using UnityEngine;
using System.Collections.Generic;

/// <summary>
///  Main ragdoll class: part of prefab
/// </summary>
public class PTRagdollToggler : PTPoolable
{
	public bool m_RagDoll;

	void Awake()
	{
		m_BoneIntersectionTests.Add( new BoneIntersectionTest( this, "Hips",    "Spine1",   "LeftUpLeg",  1, true ) );
		m_BoneIntersectionTests.Add( new BoneIntersectionTest( this, "LeftUpLeg", "LeftUpLeg", "LeftLeg",   1, true ) );
		m_BoneIntersectionTests.Add( new BoneIntersectionTest( this, "LeftLeg",   "LeftLeg",  "LeftFoot",   0.8f, false ) );
		m_BoneIntersectionTests.Add( new BoneIntersectionTest( this, "Hips",    "Spine1",   "RightUpLeg", 1, true ) );
		m_BoneIntersectionTests.Add( new BoneIntersectionTest( this, "RightUpLeg","RightUpLeg","RightLeg", 1, true ) );
		m_BoneIntersectionTests.Add( new BoneIntersectionTest( this, "RightLeg",  "RightLeg", "RightFoot", 0.8f, false ) );

		// Must be resolved before FindRagdollNodes, which compares each node's layer with it.
		m_iRagDollLayer = LayerMask.NameToLayer("Ragdoll");

		// Store the T-pose bone transforms so we can restore them when we disable the ragdoll
		for ( int i=0; i<transform.childCount; ++i )
		{
			// Runs before SetRagdoll below, so the stored pose is the authored one and not a
			// physics-driven one.
			StoreTPose( transform.GetChild(i).gameObject );
		}

		// Find the nodes that make up the ragdoll (colliders + rigidbodies + N(bone) == Layer(Ragdoll))
		for ( int i=0; i<transform.childCount; ++i )
		{
			// Must run before the tag loop and SetRagdoll, which only act on nodes collected here.
			// Unlike StoreTPose, this walk does not skip attachments.
			FindRagdollNodes( transform.GetChild(i).gameObject );
		}

		// Assign each node the BoneHitBox tag so shots will connect w/ it
		foreach ( GameObject node in m_RagdollNodes )
		{
			node.tag = "BoneHitBox";
		}

		// Start our toggle state as opposite whatever it already is; SetRagDoll will ensure it actually changes
		m_bRagDoll = !m_RagDoll;
		// The inverted starting value makes SetRagdoll's change check pass, so the full state is
		// applied once on Awake.
		SetRagdoll( m_RagDoll );
	}

	public void OnDisable()
	{
		// The T-pose is restored only outside a level load.
		if ( Application.isLoadingLevel == false )
		{
			ForceTPose();
		}
	}

	public void AddImpulseToAll( Vector3 vForce, Vector3 vOrigin, float fRange )
	{
		foreach( GameObject node in m_RagdollNodes )
		{
			Vector3 v = node.collider.bounds.center;

			float fDistance = (v - vOrigin).magnitude; 
			if ( fDistance < fRange )
			{
				// Falloff is linear: with range 2, a node 0.5 away gets (2 - 0.5) / 2 = 0.75.
				// Multiplying by mass makes the velocity change the same for light and heavy
				// bones.
				float fPushAmount = (fRange - fDistance) / fRange;
				node.rigidbody.AddForce( vForce * node.rigidbody.mass * fPushAmount, ForceMode.Impulse );
			}
		}
	}

	void Update()
	{
		// The public flag can be changed from outside; the change is applied here on the next
		// frame.
		if ( m_RagDoll != m_bRagDoll )
		{
			SetRagdoll( m_RagDoll );
		}
	}

	public override void OnAllocFromPool()
	{
		// Restore ragdoll state
		m_bRagDoll = m_RagDoll;
		// Invert the cached state so SetRagdoll always reapplies the full state to a reused
		// instance.
		m_bRagDoll = !m_RagDoll;
		SetRagdoll( m_RagDoll );
	}

	/// <summary>
	///  Forces the skeleton to return to a T-pose
	/// </summary>
	private void ForceTPose()
	{
		foreach ( KeyValuePair<GameObject, BoneState> kvp in m_TPose )
		{
			GameObject entry = kvp.Key;
			BoneState state = kvp.Value;
			// Entries whose bone has been destroyed compare equal to null in Unity and are
			// skipped.
			if ( state != null && entry != null )
			{
				state.Restore( entry );
			}			
		}
	}

	/// <summary>
	///  Recursive function to store all the incoming node's T-pose and that of its children
	/// </summary>
	/// <param name="go"></param>
	private void StoreTPose( GameObject go )
	{
		// Returning here also skips the attachment's whole subtree.
		if ( go.GetComponent<PTEnemyAttachment>() ) // Don't return attachments to their T-pose; it will screw up skinning
		{
			return;
		}

		BoneState state = new BoneState();
		state.Store( go );

		// Each object is visited once in a tree walk, so Dictionary.Add never sees a duplicate key
		// here.
		m_TPose.Add( go, state );

		for ( int i=0; i<go.transform.childCount; ++i )
		{
			StoreTPose( go.transform.GetChild(i).gameObject );
		}
	}

	/// <summary>
	///  Recursive function to find nodes that have both a collider and a rigidbody and layer == Ragdoll
	/// </summary>
	/// <param name="go"></param>
	private void FindRagdollNodes( GameObject go )
	{
		if ( go.collider != null && go.rigidbody != null &&
		     go.layer == m_iRagDollLayer && go.tag != "EnemyShield" )
		{
			m_RagdollNodes.Add( go );
		}

		for ( int i=0; i<go.transform.childCount; ++i )
		{
			FindRagdollNodes( go.transform.GetChild(i).gameObject );
		}
	}

	/// <summary>
	///  Main interface function on this class. Toggles state of good guy between ragdoll or normal animated model
	/// </summary>
	/// <param name="bRagDoll"></param>
	public void SetRagdoll( bool bRagDoll )
	{
		if ( bRagDoll != m_bRagDoll ) // Only change if we are toggling
		{
			m_bRagDoll = bRagDoll;
			// Keep the public flag in step so Update does not toggle straight back.
			m_RagDoll = bRagDoll;
			
			if ( bRagDoll ) // If toggling in, disable collider until ragdoll settles
			{
				if ( collider )
				{
					collider.enabled = !bRagDoll;
				}
				if ( rigidbody )
				{
					rigidbody.isKinematic = bRagDoll;
				}
			}

			Animator anim = GetComponent<Animator>();
			if ( anim != null )
			{
				anim.enabled = !bRagDoll;
			}
			
			Collider c = GetComponent<Collider>(); 
			if ( c != null )
			{
				c.enabled = !bRagDoll;
			}
			if ( animation != null )
			{
				animation.enabled = !bRagDoll;
			}

			// Make all ragdoll nodes dynamic (or not)
			foreach ( GameObject node in m_RagdollNodes )
			{
				// In animated mode the bone colliders stay enabled as triggers, so they can still
				// be hit while taking no part in physics.
				node.collider.isTrigger = !bRagDoll;
				node.collider.enabled = true;

				if ( node.rigidbody )
				{
					if ( bRagDoll == false )
					{
						node.rigidbody.isKinematic = true;
						node.rigidbody.detectCollisions = false;
						
						// Stop any lingering motion
						node.rigidbody.AddForce     ( -node.rigidbody.velocity, ForceMode.Acceleration );
						node.rigidbody.AddTorque    ( -node.rigidbody.angularVelocity, ForceMode.Acceleration );
						
						// And let the RB sleep
						node.rigidbody.Sleep();
					}
					else
					{
						node.rigidbody.isKinematic = false;
						node.rigidbody.detectCollisions = true;
						
						// Wake up the RB
						node.rigidbody.WakeUp();
					}
				}
			}

			if ( bRagDoll == true )
			{
				// Check specific ragdoll bones for intersection with the ground. Lock those colliders down if so
				DoBoneIntersectionTests();
			}

		}
	}

	/// <summary>
	///  Check specific ragdoll bones for intersection with the ground and for each: cast a ray along 
	///  its length to see if it is part of a group of bones that intersect the ground. If so: lock down the 
	///  whole group.
	/// </summary>
	private void DoBoneIntersectionTests()
	{
		// Set up our mask to cast against: Environment (T4mObj) and say DO cast against triggers
		int iTerrainMask = LayerMask.NameToLayer("T4MObj");
		// Layer 0 plus the T4MObj layer.
		int iCastMask = (1 + (1<<iTerrainMask) );
	
		bool bBeginningOfTest = true;
		bool bLocked = false;
		foreach ( BoneIntersectionTest bt in m_BoneIntersectionTests )
		{
			if ( bBeginningOfTest )
			{
				// Cast a ray along the length of the bone to see if it intersects the ground
				Vector3 vSrc = bt.m_RaySrc.transform.position;
				Vector3 vDest = bt.m_RayDest.transform.position;
				Vector3 vDir = vDest-vSrc;
				
				// Example: a bone 0.5 long with scale 0.8 casts a 0.4 ray.
				float fDist = vDir.magnitude * bt.m_fRayScale;
				vDir.Normalize();
				
				Ray r = new Ray(vSrc, vDir);
				if ( Physics.Raycast( r, fDist, iCastMask ) )
				{
					Debug.Log ("Ragdoll bone '" + bt.m_strNode + "' interesects the ground, locking it!");
					bLocked = true;
				}
			}

			// Once a bone in a group hits, it and every following bone in the same group are
			// locked, because the flag is only cleared at the group's end.
			if ( bLocked == true )
			{
				// Hips appears in both groups; its collider is already disabled the second time,
				// so it does not get a second joint.
				if ( bt.m_Node.collider.enabled == true )
				{
					bt.m_Node.collider.enabled = false;
					bt.m_Node.collider.isTrigger = true;

					// Lock down the collider using a static fixed joint
					bt.m_Node.AddComponent<FixedJoint>();
					FixedJoint fj = bt.m_Node.GetComponent<FixedJoint>();

					// Kept so FreezeRagdoll can destroy these joints. A FixedJoint with no
					// connected body holds the bone in place in world space.
					m_TempJoints.Add( fj );
				}
			}

			// If this bone is not continued by the next bone, reset the locked flag
			if ( bt.m_bNextIsChild == false )
			{
				bBeginningOfTest = true;
				// The entry after one marked false starts a new group. The table is ordered as two
				// three-bone groups, one per leg.
				bLocked = false;
			}
		}
	}

	/// <summary>
	///  OK, we want to disable everything so that we can restore tpose. This involves disabling collisions/animation and removing fixed joints
	/// </summary>
	public void FreezeRagdoll()
	{
		if ( collider )
		{
			collider.enabled = false;
		}
		if ( rigidbody )
		{
			rigidbody.isKinematic = true;
		}
		
		Animator anim = GetComponent<Animator>();
		if ( anim != null )
		{
			anim.enabled = false;
		}

		if ( animation != null )
		{
			animation.enabled = false;
		}
		
		foreach ( GameObject node in m_RagdollNodes )
		{
			node.collider.enabled = false;
			
			if ( node.rigidbody )
			{
				node.rigidbody.isKinematic = true;
			}
		}
		
		foreach ( Joint j in m_TempJoints )
		{
			Object.Destroy( j );
		}
		
		m_TempJoints.Clear();
	}

	// Set up our lists of important info
	protected Dictionary<GameObject, BoneState> m_TPose = new Dictionary<GameObject, BoneState>();
	protected List<GameObject> m_RagdollNodes = new List<GameObject>();
	protected List<BoneIntersectionTest> m_BoneIntersectionTests = new List<BoneIntersectionTest>();
	protected List<Joint> m_TempJoints = new List<Joint>();

	// Options
	protected bool m_bRagDoll;
	protected int m_iRagDollLayer;
}

/// <summary>
///  Represents the local position/rotation/scale of a bone
/// </summary>
public class BoneState
{
	public void Store( GameObject src )
	{
		localPos = src.transform.localPosition;
		localRot = src.transform.localRotation;
		localScale = src.transform.localScale;
	}
	
	public void Restore( GameObject dst )
	{
		if ( dst.transform != null )
		{
			dst.transform.localPosition = localPos;
			dst.transform.localRotation = localRot;
			dst.transform.localScale = localScale;
		}
	}
	
	private Vector3 localPos;
	private Quaternion localRot;
	private Vector3 localScale;
}

/// <summary>
///  Class for each bone node intersection test
/// </summary>
public class BoneIntersectionTest
{
	/// <summary>
	/// m_bNextIsChild set to true means the next entry in the list continues this bone's group.
	/// </summary>
	public BoneIntersectionTest(PTRagdollToggler parent, string strNode, string strRaySrc, string strRayDest, float fRayScale, bool bNextIsChild) 
	{
		m_parent = parent;
		m_strNode = strNode;
		m_Node = SceneUtil.FindChildGameObject( parent.gameObject, strNode, true );
		m_RaySrc = SceneUtil.FindChildGameObject( parent.gameObject, strRaySrc, true );
		m_RayDest = SceneUtil.FindChildGameObject( parent.gameObject, strRayDest, true );
		m_fRayScale = fRayScale;
		m_bNextIsChild = bNextIsChild;
	}
	
	public PTRagdollToggler m_parent;
	public string m_strNode;
	public GameObject m_Node;
	public GameObject m_RaySrc;
	public GameObject m_RayDest;
	public float m_fRayScale;
	public bool m_bNextIsChild;
}
