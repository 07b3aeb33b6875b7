/*
 * Animates the shotgun aiming crosshair. Awake records each corner's starting scale. Life stays
 * full while UpdateState is called every frame and drops at 4 per second otherwise. The whole
 * crosshair scales from 1 down to 0.5 of its original size as life falls, while the corners scale
 * and rotate with the anim progress. At zero life it removes itself through the manager.
 */
using UnityEngine;

public class HUDCrosshair_Shotgun : HUDCrosshair
{
	//--------------------------------------
	//- PUBLIC METHODS -
	//--------------------------------------
	public UISprite    CrosshairSprite;
    public UISprite[] Corners;
    Vector3[]         m_aOriginalCornerScale;

    public override void Awake()
    {
        base.Awake();

        // Corner scales are captured once, before any Update, because Update overwrites them every
        // frame. They must line up index for index with Corners.
        m_aOriginalCornerScale = new Vector3[Corners.Length];
        for (int i = 0; i < Corners.Length; ++i)
        {
            m_aOriginalCornerScale[i] = Corners[i].gameObject.transform.localScale;
        }
    }

	public override void Init() {
		m_bActive = true;
		m_fAnim = 1f;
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

        // Transform a linear 0-1 value into an ease out,
        // e.g. at .5 normalized becomes ~.7
        float fCurveAnim = MathUtil.EaseIn(1f - m_fAnim);

        // Crosshair scale shrinks with the remaining life
        float fScale = 0.5f + (0.5f * m_fLife);
        m_fAlpha = fCurveAnim;

        // Update position, scale

        Vector3 newScale = fScale * m_vOriginalScale;

        Transform myT = gameObject.transform;
        myT.localScale = newScale;

        float fCornerScale = 0.7f;
        // Corner scale runs from 0.7 to 0.9 with the square of m_fAnim; for example, anim 0.5
        // gives 0.75.
        fCornerScale += m_fAnim * m_fAnim * 0.2f;
		
		if( m_fLife <= 0f ) {
			// removes ourselves...I hate crosshair managers that need update
			m_CrosshairManager.RemoveCrosshair( this );
		}
		else {
            CrosshairSprite.alpha = m_fLife * m_fAlpha;

            // Corner rotation uses the same eased value as alpha, scaled to degrees by 90.
            Quaternion rot = Quaternion.Euler(new Vector3(0f, 0f, MathUtil.EaseIn(1f - m_fAnim) * 90f));

            for (int i = 0; i < Corners.Length; ++i)
            {
                Corners[i].alpha = m_fLife * m_fAlpha;

                Corners[i].gameObject.transform.localScale = fCornerScale * m_aOriginalCornerScale[i];
                Corners[i].gameObject.transform.localRotation = rot;
            }
		}
	}

	//--------------------------------------
	//- PRIVATE VARIABLES -
	//--------------------------------------

	private bool     m_bActive;
	private float    m_fAnim;					//Animation progress of the crosshair
}
