/*
 * Floating health bar tied to a shootable object. Init sets the owner, attach point and offset,
 * and Show restarts a 1.5 s visibility timer and fills in the name text. Update then projects the
 * attach point into NGUI coordinates each frame and refreshes the bar and HP text, until the timer
 * runs out and the object deactivates. Camera distance sets both panel depth and scale, and
 * SetVisible toggles the m_Widgets components only when visibility changes.
 */
using UnityEngine;

public class HUDHealthBar : PTPoolable
{
	//--------------------------------------
	//- PUBLIC METHODS -
	//--------------------------------------

	public UIProgressBar ProgressBar;
    public UILabel m_NameAndLevel;
    public UILabel m_HPValue;
	public UIPanel       m_Panel;
	public MonoBehaviour[] m_Widgets;
    
	void Start()
	{
		// m_bVisible starts true, so this call really does disable the widgets.
		SetVisible( false );
        m_NameAndLevel.fontSize = 35;
        m_HPValue.fontSize = 35;
	}
	
	void Update()
	{
		m_fVisibleTimer -= Time.deltaTime;
		if( m_fVisibleTimer <= 0f ) {
			gameObject.SetActive( false );
			return;
		}
		
		UpdatePosition();
		float fHpSmoothing = 0.95f;
		// The bar value is squeezed into 0.025–0.975: health 0 shows as 0.025 and health 1 as
		// 0.975.
		ProgressBar.value = m_Shootable.GetHealthBarValue() * fHpSmoothing + (1f-fHpSmoothing) * 0.5f;
        m_HPValue.text = m_Shootable.GetHealthBarHPText();
	}
	
	public void Init( PTShootableGameObject owner, GameObject attachPoint, Vector3 vOffset ) {
		m_AttachPoint = attachPoint;
		m_vAttachOffset = vOffset;
		m_Shootable = owner;
	}
	
	public void Show()
	{
		m_fVisibleTimer = m_VisibleTime;
        m_NameAndLevel.text = m_Shootable.GetHealthBarNameAndLevelText();
		gameObject.SetActive( true );
	}
	
	public void Hide()
	{
		SetVisible( false );
		gameObject.SetActive( false );
		m_fVisibleTimer = 0f;
	}
	//--------------------------------------
	//- PRIVATE METHODS -
	//--------------------------------------
	
	protected void UpdatePosition()
	{
		Gameplay gameplay = Gameplay.GetInstance();
		Vector3 vWorldPos = m_AttachPoint.transform.position + m_vAttachOffset;
		
		if( gameplay != null )
		{
			HUD hud = Gameplay.GetInstance().GetHUD();
			if( hud != null )
			{
				Camera cam = Gameplay.GetInstance().GetCamera();
				Vector3 vScreenPos = cam.WorldToScreenPoint( vWorldPos );
				Vector2 vNGUIPos = hud.GetNGUICoords( vScreenPos );
				transform.localPosition = new Vector3( vNGUIPos.x, vNGUIPos.y, 0f );
				// Nearer bars draw on top. Depth is 80 minus twice the camera distance, clamped,
				// so z 10 gives 60 and z 40 or more gives 0.
				m_Panel.depth = 80 - (int)Mathf.Clamp( vScreenPos.z * 2f, 0f, 80f );
				
				// fDistPerc is 0 at 2.5 units and 1 at 15. Lerp clamps it, so scale runs from 1.35
				// close up to 0.75 far away; for example, z 8.75 gives 1.05.
				float fDistPerc = (vScreenPos.z - m_fMaxScaleDist) / (m_fMinScaleDist - m_fMaxScaleDist);
				float fScale = Mathf.Lerp( m_fMaxScale, m_fMinScale, fDistPerc );
				transform.localScale = new Vector3( fScale, fScale, fScale );
				SetVisible( true );
			}
		}
	}
	
	public void SetVisible( bool bVis )
	{
		if( bVis != m_bVisible )
		{
			for( int i = 0; i < m_Widgets.Length; i++ )
			{
				m_Widgets[i].enabled = bVis;
			}
			m_bVisible = bVis;
		}
	}
	
    //--------------------------------------
    //- PRIVATE MEMBERS -
    //--------------------------------------

	PTShootableGameObject     m_Shootable;
	GameObject					m_AttachPoint;
	Vector3						m_vAttachOffset;
	float						m_fVisibleTimer;
	
	float						m_VisibleTime = 1.5f;
	bool						m_bVisible = true;
	// Curve defines
	float						m_fMinScale = 0.75f;
	float						m_fMaxScale = 1.35f;
	float						m_fMinScaleDist = 15f;
	float						m_fMaxScaleDist = 2.5f;
}
