/*
 * Rotates the indicator sprite at 180 degrees per second starting from -30, while stepping the
 * fill sprite through one to six sixths at three steps per second; the timer restarts on each
 * enable.
 */
using UnityEngine;

public class LoadingIndicator : MonoBehaviour
{
	public UISprite m_LoadingIndicatorFill;
	public UISprite m_LoadingIndicator;
	
	private float 		m_fLoadTime;
	
	private void Start()
	{
		m_fLoadTime = 0.0f;
	}
	
	private void OnEnable()
	{
		m_fLoadTime = 0.0f;
	}
	
	private void Update()
	{
		m_fLoadTime += Time.deltaTime;
		
		float fRot = m_fLoadTime * 3.0f;
		float fAngle = -30.0f + fRot * 60.0f;
		
		int iFill = 1 + (int)(fRot-0.5f) % 6;
		m_LoadingIndicatorFill.fillAmount = (float)iFill / 6.0f;
		
		m_LoadingIndicator.transform.localRotation = Quaternion.Euler( 0, 0, fAngle );
	}	
}
