/*
 * Pulses the text's scale around its Start-time size and spins three glows about Z at different
 * speeds and directions, all computed from time since level load rather than accumulated per
 * frame.
 */
using UnityEngine;

public class NewOverlay : MonoBehaviour 
{
	public GameObject	m_NewText;
	public GameObject	m_Glow1;
	public GameObject	m_Glow2;
	public GameObject	m_Glow3;

	private Vector3		m_vInitialScale;

	void Start () 
	{
		m_vInitialScale = m_NewText.transform.localScale;
	}
	
	void Update () 
	{
		float fTime = Time.timeSinceLevelLoad;

		float fSin = Mathf.Sin( fTime * 6 );
		// Ranges from 0.9 to 1.1 of the initial scale, and one cycle takes about 1.05 s.
		float fScale = 1 + ( 0.1f * fSin );

		m_NewText.transform.localScale = m_vInitialScale * fScale;

		// Animate glows
		float fAngle = Time.timeSinceLevelLoad * 35.0f;
		
		Quaternion quat = Quaternion.Euler( new Vector3( 0.0f, 0.0f, -fAngle ) );
		m_Glow1.transform.localRotation = quat;
		
		quat = Quaternion.Euler( new Vector3( 0.0f, 0.0f, fAngle * 1.2f ) );
		m_Glow2.transform.localRotation = quat;
		
		quat = Quaternion.Euler( new Vector3( 0.0f, 0.0f, fAngle * 0.7f ) );
		m_Glow3.transform.localRotation = quat;
	}
}
