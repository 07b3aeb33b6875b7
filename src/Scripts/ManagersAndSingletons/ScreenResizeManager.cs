/*
 * Keeps a centred viewport whose aspect is clamped between NarrowestAspect and WidestAspect,
 * rebuilds it when the screen size changes, and exposes it through static properties. Awake makes
 * the most recently awakened component the shared instance and disables its own camera. Each
 * Update rechecks the size and enables that camera only while the viewport leaves part of the
 * screen uncovered. Most static getters fall back to raw Screen values when no instance exists.
 */
using UnityEngine;


//////////////////////////////////////////////////////////////////////////////////
// Manages resizing of the screen to work on different devices
//////////////////////////////////////////////////////////////////////////////////
public class ScreenResizeManager : MonoBehaviour
{
    /// <summary>
    /// Screens wider than this get bars at the sides; screens narrower than NarrowestAspect get
    /// bars at the top and bottom.
    /// </summary>
    public float WidestAspect = 16.0f / 9.0f;           // set to 16:9 - widescreen aspect
    public float NarrowestAspect = 4.0f / 3.0f;         // set to 4:3 - narrow aspect

    //------------------------------------------------------
    // singleton setup
    protected static ScreenResizeManager s_Instance = null;

    //------------------------------------------------------
    protected int m_iScreenWidth = 0;
    protected int m_iScreenHeight = 0;
    /// <summary>
    /// Changes whenever the width or height changes; ScreenResizeCamera compares it to know when to
    /// reapply the viewport.
    /// </summary>
    protected int m_iScreenSizeHash = 0;

    protected float m_fScreenAspect = 1.0f;
    protected float m_fViewportAspect = 1.0f;
    protected int m_iViewportWidth = 0;
    protected int m_iViewportHeight = 0;
    /// <summary>
    /// A pixel rectangle, not a normalised one: width and height in pixels, x and y the centring
    /// offset.
    /// </summary>
    protected Rect m_Viewport = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
    protected Vector3 m_vViewportOffset = new Vector3(0.0f, 0.0f, 0.0f);

    protected Camera m_ClearCam;

    //------------------------------------------------------
    protected void Awake()
    {
        s_Instance = this;

        // the one cam I know of to disable
        m_ClearCam = GetComponent<Camera>();
        // Starts disabled; UpdateScreenDimensions turns it on only while bars are visible.
        m_ClearCam.enabled = false;

        UpdateScreenDimensions();
    }
    
    //------------------------------------------------------
    protected void Update()
    {
        UpdateScreenDimensions();
    }

    //--------------------------------------------------
    protected void UpdateScreenDimensions()
    {
        // check for resize
        if (Screen.width != m_iScreenWidth || Screen.height != m_iScreenHeight)
        {
            m_iScreenWidth = Screen.width;
            m_iScreenHeight = Screen.height;

            // Recalculated only on a size change, while the underfill check below runs every
            // frame.
            CalcViewportParameters();

            m_iScreenSizeHash = CalcScreenSizeHash(m_iScreenWidth, m_iScreenHeight);
        }

        // enable the clear cam if I'm not filling the screen
        bool bScreenUnderfilled = (m_iViewportWidth < m_iScreenWidth) || (m_iViewportHeight < m_iScreenHeight);
        m_ClearCam.enabled = bScreenUnderfilled;
    }

    //--------------------------------------------------
    protected void CalcViewportParameters()
    {
        m_fScreenAspect = (float)m_iScreenWidth / (float)m_iScreenHeight;

        // E.g. 2560×1080 (about 2.37) is wider than 16:9, so the width becomes 1080 × 16/9 = 1920
        // and the height stays 1080.
        if (m_fScreenAspect > WidestAspect)
        {
            float height = m_iScreenHeight * WidestAspect;
            float ratio = height / m_iScreenWidth;
            
            m_iViewportWidth = (int)(ratio * m_iScreenWidth);
            m_iViewportHeight = m_iScreenHeight;

            m_fViewportAspect = (float)m_iViewportWidth / (float)m_iViewportHeight;
        }

        else if (m_fScreenAspect < NarrowestAspect)
        {
            // E.g. 1024×1024 (1.0) is narrower than 4:3, so the height becomes 1024 / (4/3) = 768
            // and the width stays 1024.
            float width = m_iScreenWidth / NarrowestAspect;
            float ratio = width / m_iScreenHeight;
            
            m_iViewportWidth = m_iScreenWidth;
            m_iViewportHeight = (int)(ratio * m_iScreenHeight);

            m_fViewportAspect = (float)m_iViewportWidth / (float)m_iViewportHeight;
        }
        else    // aspect already within limit
        {
            m_fViewportAspect = m_fScreenAspect;
            m_iViewportWidth = m_iScreenWidth;
            m_iViewportHeight = m_iScreenHeight;
        }

        m_Viewport.width = (float)m_iViewportWidth;
        m_Viewport.height = (float)m_iViewportHeight;
        // Centring offsets are truncated to whole pixels: 2560×1080 gives x = 320, y = 0, and
        // 1024×1024 gives x = 0, y = 128.
        m_Viewport.x = (int)((m_iScreenWidth - m_Viewport.width) / 2.0f);
        m_Viewport.y = (int)((m_iScreenHeight - m_Viewport.height) / 2.0f);

        m_vViewportOffset.x = m_Viewport.x;
        m_vViewportOffset.y = m_Viewport.y;
    }

    //--------------------------------------------------
    static private int CalcScreenSizeHash(int iW, int iH)
    {
        // Width sits in the low 15 bits and height above it, so sizes stay distinct while the
        // width is under 32768; e.g. 1920×1080 gives 35391360.
        return iW + (iH << 15);
    }

    //--------------------------------------------------
    static public bool IsActive()
    {
        return (s_Instance != null);
    }
    
    //--------------------------------------------------
    static public int ScreenSizeHash 
    { 
        get 
        { 
            if (s_Instance != null) 
                return s_Instance.m_iScreenSizeHash;
            else
                return CalcScreenSizeHash(Screen.width, Screen.height);
        } 
    }
    
    //--------------------------------------------------
    static public Rect Viewport
    {
        get
        {
            // Needs an active instance; callers check IsActive first, as ScreenResizeCamera does.
            return s_Instance.m_Viewport;
        }
    }

    //--------------------------------------------------
    static public float Aspect
    {
        get
        {
            if (s_Instance != null)
                return s_Instance.m_fViewportAspect;

            return (float)Screen.width / (float)Screen.height;
        }
    }

    //--------------------------------------------------
    static public int width
    {
        get
        {
            if (s_Instance != null)
                return s_Instance.m_iViewportWidth;

            return Screen.width;
        }
    }

    //--------------------------------------------------
    static public int height
    {
        get
        {
            if (s_Instance != null)
                return s_Instance.m_iViewportHeight;

            return Screen.height;
        }
    }

    //--------------------------------------------------
    static public Vector3 ViewportOffset
    {
        get
        {
            if (s_Instance != null)
                return s_Instance.m_vViewportOffset;

            // With no manager there is no centring, so the offset is zero.
            return Vector3.zero;
        }
    }
}
