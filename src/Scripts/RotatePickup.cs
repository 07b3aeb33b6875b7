using UnityEngine;
 
public class RotatePickup : MonoBehaviour
{
	public bool		m_Oscillate;	
	public float		m_Speed = 5f;
	private Vector3	m_vInitialPosition;

	void Start()
	{
		m_vInitialPosition = transform.localPosition;
	}
	
	void Update()
	{
		// Rotate the object around its local Y axis at m_Speed degrees per second, or swing it back and forth
		
		if( m_Oscillate )
		{
			// Swings ±20 degrees, replacing any authored rotation. At speed 5 one swing takes 2π /
			// 0.075, about 84 s.
			float oscAmount = Mathf.Sin( Time.timeSinceLevelLoad * m_Speed * 0.015f ) * 20f;
			transform.localRotation = Quaternion.Euler( 0f, oscAmount, 0f);		
		}
		else
		{
			transform.Rotate( 0, Time.deltaTime*m_Speed, 0 );
		}
		
		// Move it up and down a bit too
		Vector3 vPos = m_vInitialPosition;
		// Bobs ±0.05 units around the start position, with a period of about 25 s at speed 5.
		vPos.y += Mathf.Sin( Time.timeSinceLevelLoad*m_Speed * 0.05f) * 0.05f;
		transform.localPosition = vPos;
	}
}
