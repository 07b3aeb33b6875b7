/*
 * Places a pooled blob shadow on the ground under a foot, aligned to the surface and faded by the
 * foot's height. Init binds the shadow to a hips object and a foot object and sets its size. Each
 * frame a short downward ray from the foot positions it, FadeOut ramps it away, and Free returns
 * it to the pool, which clears the bindings and hides it.
 */
using UnityEngine;

public class PTFootBlobShadow : PTPoolable {

    GameObject    m_Hips;
    GameObject    m_Foot;
    
    Vector3         m_vInitialScale;
    int             m_iRaycastMask;
    Vector3         m_vUp;

    float           m_fScale;
    float           m_fFadeOut;
    bool            m_bFadingOut;

    float           m_fFullAlpha = 1.0f;

    void Awake()
    {
        // The material's alpha at wake time is the ceiling for every later fade.
        m_fFullAlpha = this.renderer.material.color.a;
        // get initial scale
        m_vInitialScale = transform.localScale;
    
        // mask to T4M geometry
        int iObstacleLayer = LayerMask.NameToLayer("T4MObj");
        // The mask is bit 0 plus the bit of the named layer, so the ray hits only those two
        // layers.
        m_iRaycastMask = 1 + (1 << iObstacleLayer);

        // start upright
        m_vUp = new Vector3(0.0f, -1.0f, 0.0f);
    }

    public override void OnReturnToPool()
    {
        m_Hips = m_Foot = null;
        renderer.enabled = false;
    }

    public void Init(GameObject objHips, GameObject objFoot, float fScale)
    {
        m_Hips = objHips;
        m_Foot = objFoot;
        transform.localScale = m_vInitialScale * fScale;
        m_fFadeOut = 0.0f;
        m_bFadingOut = false;
        m_fScale = fScale;

        Color col = renderer.material.color;
        col.a = 0.0f;
        renderer.material.color = col;
    }

    public void FadeOut()
    {

        m_bFadingOut = true;

    }

    public void Free()
    {
        PTPoolManager.ReturnToPool(gameObject);
    }

    void Update()
    {
        if (m_Foot)
        {
            // default to completely faded out
            float vis = 0.0f;

            // re-aim at new ground
            Ray ray = new Ray(m_Foot.transform.position + new Vector3(0.0f, 0.25f, 0.0f), new Vector3(0.0f, -1.0f, 0.0f));
            RaycastHit hit = new RaycastHit();
            // The ray starts 0.25 above the foot and reaches 2 units, so the hit distance includes
            // that offset.
            bool bHit = Physics.Raycast(ray, out hit, 2.0f, m_iRaycastMask);
            if (bHit)
            {
                // A hidden shadow snaps to the new normal, while a visible one eases toward it at
                // eight times the frame time.
                if (renderer.enabled == false)
                {
                    m_vUp = hit.normal;
                }
                else
                {
                    m_vUp = Vector3.Lerp(m_vUp, hit.normal, Time.deltaTime * 8.0f);
                }
                renderer.enabled = true;

                // set position
                transform.position = hit.point;

                // set orientation
                transform.rotation = Quaternion.LookRotation(-m_vUp, m_Hips.transform.parent.forward);
                
                // default to full visibility (scaled according to distance from ground)
                if (m_fScale > 1.0f)
                {
                    // Larger shadows fade over a longer height: full at distance 0.65 and gone at
                    // about 1.32. The smaller branch runs from 0.4 to about 0.73.
                    vis = Mathf.Clamp(1.0f - (hit.distance - 0.65f) * 1.5f, 0.0f, 1.0f);
                }
                else
                {
                    vis = Mathf.Clamp(1.0f - (hit.distance - 0.4f) * 3.0f, 0.0f, 1.0f);
                }

                // fade out
                if (!m_bFadingOut)
                {
                    // This factor rises to 1 within 0.2 seconds of finding ground. Once FadeOut
                    // has been called, it falls back to 0 within 0.25 seconds.
                    m_fFadeOut = Mathf.Min(1.0f, m_fFadeOut + (Time.deltaTime * 5.0f));
                }
            }
            else
            {
                // Losing the ground hides the shadow and restarts its fade-in from zero.
                m_fFadeOut = 0.0f;
                renderer.enabled = false;
            }

            if (m_bFadingOut)
            {
                m_fFadeOut -= Time.deltaTime * 4.0f;
                if (m_fFadeOut < 0.0f)
                {
                    m_fFadeOut = 0.0f;
                }
            }

            Color col = renderer.material.color;
            col.a = vis * m_fFullAlpha * m_fFadeOut;
            renderer.material.color = col;
        }
    }
}
