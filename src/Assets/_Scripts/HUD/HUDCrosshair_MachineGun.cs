/*
 * Animates the machine-gun aiming crosshair. InternalInit runs Init and then one Update, and each
 * UpdateState call marks the crosshair active for one frame and sets its position and anim
 * progress. Every frame without UpdateState drains life at 4 per second, which shrinks
 * RotationOrigin and fades SpritesToAlpha. At zero life the crosshair removes itself through the
 * manager.
 */
using UnityEngine;

public class HUDCrosshair_MachineGun : HUDCrosshair
{
	//--------------------------------------
	//- PUBLIC METHODS -
	//--------------------------------------
    public GameObject RotationOrigin;
    public GameObject DashesOrigin;
    public UISprite[] SpritesToAlpha;

	public override void Init() {
		m_bActive = true;
		m_fRot = 0f;
		m_fAnim = 1f;
        m_fSpinRate = 0f;
        m_fDashScale = 0f;
	}
	
	public override void UpdateState( Vector3 vPos, float fAnim ) {
		m_bActive = true;
		transform.localPosition = vPos;
		m_fAnim = fAnim;
	}
	
	public override void Update() {
        float deltaTime = Time.deltaTime;
		if( m_bActive == false ) {
			m_fLife -= deltaTime * 4.0f;
		}
		else {
			m_bActive = false;
		}

        // m_fDashScale climbs to 1 over about 3.3 s. SmoothStep then maps it into 0.4–0.7; for
        // example, 0.5 gives 0.55.
        m_fDashScale = Mathf.Min(1f, m_fDashScale + (deltaTime * 0.3f));

        // Spin rate hits its 0.7 cap after 1.4 s. m_fRot is counted in turns, and the ×360 below
        // converts it to degrees.
        m_fSpinRate = Mathf.Min(0.7f, m_fSpinRate + (deltaTime * 0.5f));
		m_fRot += deltaTime * m_fSpinRate;
		
        // Transform a linear 0-1 value into an ease out,
        // e.g. at .5 normalized becomes ~.7
        float fCurveAnim = MathUtil.EaseIn(1f - m_fAnim);

        // Crosshair scale follows the remaining life
        float fScale = m_fLife;
        m_fAlpha = fCurveAnim;

        // Update position, scale
        Vector3 newEuler = new Vector3(0f, 0f, m_fRot * 360f);
        Vector3 newScale = fScale * m_vOriginalScale;
        float fDashScale = Mathf.SmoothStep(0.4f, 0.7f, m_fDashScale);

        RotationOrigin.transform.localScale = newScale;
        RotationOrigin.transform.localRotation = Quaternion.Euler(newEuler);

        DashesOrigin.transform.localScale = new Vector3(fDashScale, fDashScale, fDashScale);
        // The dashes get the ring's angle times -2.
        DashesOrigin.transform.localRotation = Quaternion.Euler(-2f * newEuler);
		
		if( m_fLife <= 0f ) {
			m_CrosshairManager.RemoveCrosshair( this );
		}
		else {
            for (int i = 0; i < SpritesToAlpha.Length; ++i)
            {
                SpritesToAlpha[i].alpha = m_fLife * m_fAlpha;
            }
		}
	}
		
	//--------------------------------------
	//- PRIVATE VARIABLES -
	//--------------------------------------

	private bool     m_bActive;
	private float	 m_fRot;					//Current rotation of the crosshair
	private float    m_fAnim;					//Animation progress of the crosshair
    private float    m_fSpinRate;               //Rate of rotation
    private float    m_fDashScale;              //Scale of outer dashes
}
