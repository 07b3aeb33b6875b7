/*
 * Pooled HUD marker. After Init gives it an attach object and offset, it projects that point to UI
 * coordinates every frame, orders and scales itself by camera distance, and fades out as the
 * player camera zooms.
 */
using UnityEngine;

public class HUDTargetIndicator : PTPoolable
{
	public UIPanel		m_Panel;

	private GameObject m_AttachPoint;
	private Vector3	m_vAttachOffset ;

	private float m_fMinScale		= 1.000f;
	private float m_fMaxScale		= 1.250f;
	private float m_fMinScaleDist	= 75.0f;
	private float m_fMaxScaleDist	= 2.5f;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		UpdatePosition();
	}

	public void Init( PTShootableGameObject owner, GameObject attachPoint, Vector3 vOffset )
	{
		m_AttachPoint = attachPoint;
		m_vAttachOffset = vOffset;
	}

	protected void UpdatePosition()
	{
		Gameplay gp = Gameplay.GetInstance();

		// Read before any null check, so Init must run before the first Update.
		Vector3 vAdjustedWorldPos = m_AttachPoint.transform.position + m_vAttachOffset;
		if( gp != null )
		{
			HUD hud = Gameplay.GetInstance().GetHUD();
			if( hud != null )
			{
				Camera cam = Gameplay.GetInstance().GetCamera();

				Vector3 vScreenPos = cam.WorldToScreenPoint( vAdjustedWorldPos );
				Vector2 vUIPos = hud.GetNGUICoords( vScreenPos );

				transform.localPosition = new Vector3( vUIPos.x, vUIPos.y, 0.0f );

				// Screen z is the distance in front of the camera, so nearer markers draw on top:
				// z of 10 gives depth 60, and z of 40 or more gives 0.
				m_Panel.depth = 80 - ( int )Mathf.Clamp( vScreenPos.z * 2.0f, 0.0f,80.0f );


				float fLerp = ( vScreenPos.z - m_fMaxScaleDist ) / ( m_fMinScaleDist - m_fMaxScaleDist );
				// Mathf.Lerp clamps its factor, so the scale runs from 1.25 at 2.5 units down to
				// 1.0 at 75 units and beyond; 38.75 units gives 1.125.
				float fScale = Mathf.Lerp( m_fMaxScale ,m_fMinScale , fLerp);
				transform.localScale = new Vector3( fScale , fScale , fScale );

				//Fade this out when we zoom.
				m_Panel.alpha = 1.0f - Gameplay.GetInstance().GetPlayer().GetPlayerCamera().GetZoomAmount();
			}
		}
	}
}
