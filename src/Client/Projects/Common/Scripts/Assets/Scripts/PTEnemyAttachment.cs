/*
 * Lets a piece attached to an enemy break off as a physics object and later be put back. Init
 * records the parent and the local pose, and Detach unparents the piece, turns on physics and
 * launches it. Update starts an optional dissolve when the detached life runs out, and
 * RelinkAndReset restores the recorded pose and state.
 */
using UnityEngine;

public class PTEnemyAttachment : MonoBehaviour 
{
	public UnityEngine.Collider m_BulletCollider;
	public Vector3 m_DetachVelocity = Vector3.zero;

	private PTCharacterDissolver m_Dissolver;
	private bool m_bDetached = false;
	private Vector3 m_vLocalPos = Vector3.zero;
	private Vector3 m_vLocalScale = Vector3.one;
	private Quaternion m_vLocalRot = Quaternion.identity;
	private Transform m_Parent;
	private float m_fLife = 3.0f;

	public void Init(PTShootableWaypointedCharacter parent)
	{
		m_Dissolver = GetComponent<PTCharacterDissolver>();
		
		m_Parent = transform.parent;
		
		m_vLocalPos = transform.localPosition;
		m_vLocalRot = transform.localRotation;
		m_vLocalScale = transform.localScale;
		
		// While the piece is attached, the bullet collider takes hits and the piece's own collider
		// is off. Detach reverses this, and relinking swaps them back.
		if (m_BulletCollider != null)
		{
			collider.enabled = false;
			m_BulletCollider.collider.enabled = true;
		}
		
	}
	
	public void RelinkAndReset()
	{
		// Physics is turned off on every call, even for a piece that was never detached.
		rigidbody.isKinematic = true;
		collider.isTrigger = true;
		
		if (m_bDetached)
		{
			m_bDetached = false;

			transform.parent = m_Parent;
			transform.localPosition = m_vLocalPos;
			transform.localRotation = m_vLocalRot;
			transform.localScale = m_vLocalScale;

			if (m_BulletCollider != null)
			{
				collider.enabled = false;
				m_BulletCollider.collider.enabled = true;
			}
			
			if (m_Dissolver != null)
			{
				m_Dissolver.Reset();
			}
		}
	}
	
	public void Detach()
	{
		if (!m_bDetached)
		{
			m_bDetached = true;

			transform.parent = null;
			
			rigidbody.isKinematic = false;
			collider.isTrigger = false;
			
			if (m_BulletCollider != null)
			{
				collider.enabled = true;
				m_BulletCollider.collider.enabled = false;
			}


			// give it a little time to settle and then dissolve
			m_fLife = UnityEngine.Random.Range(2.5f, 4.0f);

			// The launch velocity is given in the piece's local frame and rotated into world
			// space; VelocityChange ignores mass.
			Vector3 vVel = transform.rotation * m_DetachVelocity;
			rigidbody.AddForce(vVel, ForceMode.VelocityChange);
		}
	}

	public bool IsAlive()
	{
		// A piece with a dissolver counts as alive until the dissolve finishes, even before it
		// detaches, because an unstarted dissolver is not finished.
		bool bAlive = (m_bDetached && m_fLife > 0.0f);

		if (m_Dissolver != null)
		{
			bAlive |= !m_Dissolver.IsFinished();
		}

		return(bAlive);
	}

	void Update()
	{
		if (m_bDetached)
		{
			float fLifeOld = m_fLife;
			m_fLife -= Time.deltaTime;
			if (m_Dissolver != null)
			{
				// Checking that life crossed zero on this frame starts the dissolve once rather
				// than every frame.
				if (fLifeOld > 0.0f && m_fLife <= 0.0f)
				{
					m_Dissolver.Begin();
				}
			}
		}
	}

}
