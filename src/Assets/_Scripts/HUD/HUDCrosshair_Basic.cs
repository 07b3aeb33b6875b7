using UnityEngine;

public class HUDCrosshair_Basic : HUDCrosshair
{
	//--------------------------------------
	//- PUBLIC METHODS -
	//--------------------------------------
	public UISprite CrosshairSprite;
    public UISprite InnerSprite;

	public override void Init() {
		m_bActive = true;
		m_fRot = 0f;
		m_fAnim = 1f;
	}
	
	public override void UpdateState( Vector3 vPos, float fAnim ) {
		m_bActive = true;
		transform.localPosition = vPos;
		m_fAnim = fAnim;
	}
	
	public override void Update() {
		float deltaTime = Time.deltaTime;
		// UpdateState must set m_bActive again every frame. A single frame without a call starts
		// the fade, with life dropping at 4 per second, so removal comes about 0.25 s later.
		if( m_bActive == false ) {
			m_fLife -= deltaTime * 4.0f;
		}
		else {
			m_bActive = false;
		}
		
		// 0.125 turns per second, one full rotation every 8 s.
		m_fRot += deltaTime * 0.125f;
		
    	// Transform a linear 0-1 value into an ease out,
		// e.g. at .5 normalized becomes ~.7
		float fCurveAnim = MathUtil.EaseIn( 1f - m_fAnim );
		
		// Crosshair scale gets bigger over time if it's hasn't hit new target position
		float fScale = (1f + 1f * (1f - fCurveAnim)) * m_fLife;
		m_fAlpha = fCurveAnim;
    		
		// Update position, scale
		Vector3 newEuler = new Vector3( 0f, 0f, m_fRot * 360f );
		// For example, fCurveAnim 0.5 at full life gives 1.5 times the original scale. Half life
		// halves that.
		Vector3 newScale = fScale * m_vOriginalScale;
		
		Transform myT = gameObject.transform;
		myT.localScale = newScale;
		myT.localRotation =  Quaternion.Euler( newEuler );
        // A local rotation of -2x under a parent turned +x leaves the inner sprite turning
        // backwards at the same rate.
        InnerSprite.gameObject.transform.localRotation = Quaternion.Euler(-2f * newEuler);
		if( m_fLife <= 0f ) {
			// removes ourselves...I hate crosshair managers that need update
			m_CrosshairManager.RemoveCrosshair( this );
		}
		else {
			CrosshairSprite.alpha = m_fLife * m_fAlpha;
            InnerSprite.alpha = m_fLife * m_fAlpha;
		}
	}
		
	//--------------------------------------
	//- PRIVATE VARIABLES -
	//--------------------------------------

	private bool     m_bActive;
	private float	 m_fRot;					//Current rotation of the crosshair
	private float    m_fAnim;					//Animation progress of the crosshair
}
