/*
 * Copies ScreenResizeManager's viewport rectangle and aspect onto this object's camera whenever
 * the manager's screen-size hash differs from the last one applied.
 */
using UnityEngine;

public class ScreenResizeCamera : MonoBehaviour {

    //------------------------------------------------------
    protected int m_iScreenSizeHash = 0;
    protected Camera m_Cam;

    //------------------------------------------------------
    protected void Awake()
    {
        m_Cam = GetComponent<Camera>();
    }

    //------------------------------------------------------
    protected void Update()
    {
        if (ScreenResizeManager.IsActive())
        {
            // The stored hash starts at 0, so the first frame with an active manager applies the
            // viewport.
            if (m_iScreenSizeHash != ScreenResizeManager.ScreenSizeHash)
            {
                m_iScreenSizeHash = ScreenResizeManager.ScreenSizeHash;

                // set it to the picked resolution!
                m_Cam.pixelRect = ScreenResizeManager.Viewport;
                m_Cam.aspect = ScreenResizeManager.Aspect;
            }
        }
    }
}
