/*
 * Drives a pooled kill-cam bullet with a trail. On impact the bullet mesh hides and the trail
 * fades, and each frame the trail turns about its own axis to face the player's camera. The trail
 * colour captured at wake is restored each time the bullet leaves the pool.
 */
using UnityEngine;

public class PTKillCam_Bullet : PTPoolable 
{
	public GameObject Bullet;
	public GameObject Trail;
	public Renderer TrailMesh;

	private bool m_bImpacted = false;
	private Color m_TrailCol;
	private float m_fFadeTimer = 1.0f;

	public void Awake()
	{
		m_TrailCol = TrailMesh.material.color;
	}

	public override void OnAllocFromPool()
	{
		m_bImpacted = false;
		m_fFadeTimer = 1.0f;
		Bullet.SetActive(true);
		TrailMesh.material.color = m_TrailCol;
	}

	public void Despawn()
	{
		PTPoolManager.ReturnToPool(gameObject);
	}

	public void Update()
	{
		if (m_bImpacted)
		{
			// The alpha drops by four times the time scale each frame, not per second. At a time
			// scale of 0.05, the trail is gone after five frames.
			m_fFadeTimer -= Time.timeScale * 4.0f;

			Color col = TrailMesh.material.color;
			col.a = m_fFadeTimer;
			TrailMesh.material.color = col;
		}

		// turn trail to face camera
		Vector3 vUp = Gameplay.GetInstance().GetPlayer().GetCamera().transform.position - Trail.transform.position;
		vUp.Normalize();
		Trail.transform.LookAt(Trail.transform.position + Trail.transform.forward, vUp);
	}

	public void OnImpact()
	{
		Bullet.SetActive(false);
		m_bImpacted = true;
	}



}
