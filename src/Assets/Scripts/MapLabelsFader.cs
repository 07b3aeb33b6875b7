/*
 * Fades a UI panel in or out over 1/m_Rate seconds (0.5 s at the default 2), easing the linear
 * ramp through SmoothStep into the panel alpha.
 */
using UnityEngine;

public class MapLabelsFader : MonoBehaviour
{
    public UIPanel m_PanelToFade;
    float m_fFade;
    bool m_bVisible;
    public float m_Rate = 2.0f;
    
    void Start ()
    {
    }
    
    void Update ()
    {
        if (m_bVisible)
        {
            m_fFade = Mathf.Min(1.0f, m_fFade + Time.deltaTime * m_Rate);
        }
        else
        {
            m_fFade = Mathf.Max(0.0f,m_fFade - Time.deltaTime * m_Rate );
            if (m_fFade <= 0.0)
            {
                gameObject.SetActive(false);
            }
        }

        m_PanelToFade.alpha = MathUtil.SmoothStep( m_fFade );

    }

    public void Fade( bool bVisible )
    {
        m_bVisible = bVisible;
        if (bVisible)
        {
            // Reactivation has to happen here, because the object turns itself off after fading
            // out and Update then no longer runs.
            gameObject.SetActive(true);
        }
    }
}
