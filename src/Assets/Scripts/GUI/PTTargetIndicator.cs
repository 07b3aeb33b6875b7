/*
 * Keeps a pooled HUD target indicator attached to a shootable object while that object lives.
 * Update allocates the indicator lazily until it succeeds, anchored to a child named
 * Disc_PerfectHitBox or else to this object. The indicator goes back to the pool once the
 * shootable reports death, or when this component is disabled or destroyed.
 */
using UnityEngine;

public class PTTargetIndicator : MonoBehaviour
{
	private HUDTargetIndicator m_TargetIndicator = null;
	private PTShootableGameObject m_Shootable = null;
	private GameObject m_RootOfTransform = null;

	public float m_Height = 0.5f;
	private bool m_bAlive = true;    

	private void AllocTargetIndicator(GameObject attachPoint, Vector3 vOfs)
	{
		HUD hud = Gameplay.GetInstance().GetHUD();
		m_Shootable = GetComponent<PTShootableGameObject>();
		if (hud != null && m_TargetIndicator == null && m_Shootable != null)
		{
			m_TargetIndicator = hud.SpawnTargetIndicator(m_Shootable, attachPoint, vOfs);
		}
	}

	private void FreeTargetIndicator()
	{
		if (m_TargetIndicator != null)
		{
			PTPoolManager.ReturnToPool(m_TargetIndicator.gameObject);
			m_TargetIndicator = null;
		}
	}
    
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// m_bAlive blocks reallocation after death, because FreeTargetIndicator clears the
		// reference and this branch would otherwise run again next frame.
		if (m_TargetIndicator == null && m_bAlive)
		{
			// try to find a node called Disc_PerfectHitBox to use as the attach transform
			Transform tr = transform.Find("Disc_PerfectHitBox");
			if (tr != null)
			{
				m_RootOfTransform = tr.gameObject;
			}
			else
			{
				m_RootOfTransform = this.gameObject;
			}

			AllocTargetIndicator(m_RootOfTransform, new Vector3(0.0f, m_Height, 0.0f));
		}

		if (m_Shootable != null && m_Shootable.IsAlive() == false)
		{
			m_bAlive = false;
			FreeTargetIndicator();
		}
	}
    
	void OnDestroy()
	{
		FreeTargetIndicator();
	}

	void OnDisable()
	{
		FreeTargetIndicator();
	}
}
