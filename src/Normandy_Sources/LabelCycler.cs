/*
 * Cycles a label through localized text IDs. Each string fades in, holds, fades out and is then
 * replaced by the next one, wrapping to the first. Timing uses NGUI's RealTime.deltaTime, so the
 * cycle is not affected by the game's time scale.
 */
using UnityEngine;

public class LabelCycler : MonoBehaviour {
    private float m_fTimer;

    public UILabel m_Label;
    public string[] m_aTextIDs;
    private int m_iString;
    public float m_fDisplayTime = 2.0f;
    public float m_fFadeTime = 0.50f;


    // Use this for initialization
    void Start()
    {
        m_fTimer = 0;
        m_iString = 0;
        // With no IDs the label reads "NO TEXT ID" and Update leaves it alone. The label starts
        // fully transparent.
        m_Label.text = m_aTextIDs.Length > 0 ? Text.Get(m_aTextIDs[m_iString]) : "NO TEXT ID";
        m_Label.alpha = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_aTextIDs.Length > 0)
        {

            float fAlpha = 1.0f;
            // Timeline with display 2 and fade 0.5: fade in from 0 to 0.5, hold to 2.5, fade out
            // to 3.0, then the text changes. At 2.75 the alpha is (0.5 - 0.25) / 0.5 = 0.5.
            float fTotalTimeToFade = m_fDisplayTime + m_fFadeTime;

            // Fade in
            if (m_fTimer < m_fFadeTime)
            {
                fAlpha = m_fTimer / m_fFadeTime;
            }

            // Fade out
            if (m_fTimer > fTotalTimeToFade)
            {
                fAlpha = (m_fFadeTime - (m_fTimer - fTotalTimeToFade)) / m_fFadeTime;
            }

            m_fTimer += RealTime.deltaTime;
            if (m_fTimer > (fTotalTimeToFade + m_fFadeTime))
            {
                // The alpha and the timer both go back to 0, so the new string starts invisible
                // and fades in from the start.
                fAlpha = m_fTimer = 0;
                m_iString++;
                if (m_iString >= m_aTextIDs.Length)
                {
                    m_iString = 0;
                }
                m_Label.text = Text.Get(m_aTextIDs[m_iString]);
            }

            m_Label.alpha = fAlpha;
        }
    }
}
