/*
 * Pooled floating label. Once Init sets a world position and text, it tracks that point on screen
 * each frame while drifting upward and fading, then returns itself to the pool when its life
 * reaches zero.
 */
using UnityEngine;

public class HUDScoreFloater : PTPoolable
{
	public GameObject	m_LabelObj;
	public GameObject	m_BGObj;

	private float		m_fLife;
	private float		m_fFadeRate;
	private float		m_fYOfs;

	private UILabel		m_Label;
	private UIWidget	m_BG;

	private Vector3		m_vWorldPos = new Vector3();

	void Update()
	{
		float fTimeStep = Time.deltaTime;

		m_fLife -= fTimeStep * m_fFadeRate;
		if( m_fLife <= 0.0f )
		{
			PTPoolManager.ReturnToPool( this.gameObject );
		}
		else
		{
			if( m_Label != null )
			{
				// Doubling keeps the label opaque for the first half of its life and fades it
				// linearly afterward: a life of 0.25 gives alpha 0.5.
				m_Label.alpha = MathUtil.Clamp( m_fLife * 2.0f, 0.0f, 1.0f );
			}

			if( m_BG != null )
			{
				m_BG.alpha = MathUtil.Clamp( m_fLife * 2.0f, 0.0f, 1.0f );
			}

			UpdatePosition();
		}
	}

	public void Init( Vector3 vWorldPos, string strText )
	{
		m_fLife = 1.0f;
		m_fYOfs = 100.0f;
		m_fFadeRate = 1.0f;

		if( m_LabelObj != null )
		{
			m_Label = m_LabelObj.GetComponent< UILabel >();
		}
		if( m_BGObj != null )
		{
			m_BG = m_BGObj.GetComponent< UIWidget >();
		}

		if( strText != null )
		{
			// m_LabelObj must be assigned whenever text is passed, because m_Label is only looked
			// up from it.
			m_Label.text = strText;
		}

		m_vWorldPos = vWorldPos;

		UpdatePosition();
	}

	protected void UpdatePosition()
	{
		Gameplay gp = Gameplay.GetInstance();
		if( gp != null )
		{
			HUD hud = Gameplay.GetInstance().GetHUD();
			if( hud != null )
			{
				Camera cam = Gameplay.GetInstance().GetCamera();

				Vector3 vScreenPos = cam.WorldToScreenPoint( m_vWorldPos );
				Vector2 vUIPos = hud.GetNGUICoords( vScreenPos );

				// Rises 100 UI units over its life, so at a life of 0.5 it sits 50 units above the
				// projected point. The point is reprojected every frame, so the floater follows
				// camera moves.
				transform.localPosition = new Vector3( vUIPos.x, vUIPos.y + m_fYOfs * ( 1.0f - m_fLife ), 0.0f );
			}
		}
	}
}
