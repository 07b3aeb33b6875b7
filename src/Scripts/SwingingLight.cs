using UnityEngine;

public class SwingingLight : MonoBehaviour
{
	public float		XRate0 = 1.5f;
	public float		XRate1 = 0.2f;
	public float		XAmp0 = 2f;
	public float		XAmp1 = 0.5f;

	public float		YRate0 = 1.75f;
	public float		YRate1 = 0.3f;
	public float		YAmp0 = 2f;
	public float		YAmp1 = 0.5f;
	
	private float m_fTime;
	private Quaternion m_OriginalRot;
	
	void Start ()
	{
		// Store the original rotation
		m_OriginalRot = transform.rotation;
	}
	
	void Update ()
	{
		m_fTime += Time.deltaTime;
		
		// Add or sine and cosine waves together to get and interesting, pseudo-procedural motion
		float xRot = Mathf.Sin( m_fTime * XRate0 ) * XAmp0 + Mathf.Cos( m_fTime*XRate1 ) * XAmp1;
		float yRot = Mathf.Sin( m_fTime * YRate0 ) * YAmp0 + Mathf.Cos( m_fTime*YRate1 ) * YAmp1;
		
		// make a rotation with this timer value
		Quaternion quatRot = Quaternion.Euler( xRot, yRot, 0 );
		
		// Apply it
		transform.rotation = m_OriginalRot * quatRot;
	}
}
