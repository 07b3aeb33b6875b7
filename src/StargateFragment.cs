/*
 * Animates one fragment of a burst. Explode returns it to the pose it first had and launches it
 * outward and upward. Update then applies gravity and spin, and fades it over one second.
 */
using UnityEngine;

public class StargateFragment : MonoBehaviour
{
	bool m_bInited = false;
	
	Vector3 m_vLocalPos;
	Quaternion m_qLocalRot;
	
	UISprite m_Sprite;
	Vector3 m_vVel;
	
	float m_fLife;
	Vector3 m_vPos;
	
	float m_fRot;
	float m_fRotV;
	
	public void Explode()
	{
		m_Sprite = GetComponent<UISprite>();
		
		// The resting pose is recorded only once, so each later call restarts from the same place.
		if( !m_bInited )
		{
			m_vLocalPos = transform.localPosition;
			m_qLocalRot = transform.localRotation;
			m_bInited = true;
		}
		m_vPos = m_vLocalPos;
		transform.localPosition = m_vLocalPos;
		transform.localRotation = m_qLocalRot;
		
		// Direction comes from the resting position, so a fragment at the origin gets no sideways
		// push and only rises.
		m_vVel = m_vLocalPos;
		m_vVel.Normalize();
		m_vVel = m_vVel * 250;
		m_vVel.y += 350;
		
		m_fRot = 0;
		m_fRotV = Random.Range( -200.0f, 200.0f );
		
		m_fLife = 1.0f;
		m_Sprite.alpha = m_fLife;
	}
	
	void Update()
	{
		m_vVel.y -= Time.deltaTime*750;
		m_vPos += m_vVel*Time.deltaTime;
		
		m_fLife -= Time.deltaTime;
		m_Sprite.alpha = m_fLife;
		
		m_fRot += m_fRotV*Time.deltaTime;
		transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_fRot);
		
		transform.localPosition = m_vPos;
	}
}
