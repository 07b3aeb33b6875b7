using UnityEngine;

// Busy spinner shown while waiting on data: Show and Hide may be called every frame

public class ProgressIndicator : MonoBehaviour
{
	public UISprite		m_Spinner;
	public int			m_NumSteps = 12;
	public float		m_StepsPerSecond = 12.0f;

	private float		m_fTime;

	// =================================================================================

	public void Show()
	{
		if( gameObject.activeSelf == false )
		{
			m_fTime = 0.0f;
			NGUITools.SetActive( gameObject, true );
		}
	}

	public void Hide()
	{
		if( gameObject.activeSelf == true )
		{
			NGUITools.SetActive( gameObject, false );
		}
	}

	// =================================================================================

	void Update()
	{
		m_fTime += RealTime.deltaTime;

		int iStep = (int)( m_fTime * m_StepsPerSecond ) % Mathf.Max( 1, m_NumSteps );
		float fAngle = -iStep * ( 360.0f / Mathf.Max( 1, m_NumSteps ) );

		m_Spinner.transform.localRotation = Quaternion.Euler( 0, 0, fAngle );
	}
}
