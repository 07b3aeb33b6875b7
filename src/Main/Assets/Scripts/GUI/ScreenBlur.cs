using UnityEngine;

/// <summary>
/// Renders the game view through a separate blur camera into an offscreen texture, blurs it, and
/// feeds the result to the output material. Nothing happens unless Globals.IsUnityPro() returns
/// true.
/// </summary>
public class ScreenBlur : MonoBehaviour
{
    public Material m_OutputMaterial;
    public Material m_BlurShaderMaterial;

    protected RenderTexture m_RenderTextureA;
    protected RenderTexture m_RenderTextureB;
    protected bool m_bRenderTargetsLost = false;

    // Use this for initialization
    public void Start()
    {
        // Skipped if UpdateBlurredTexture already ran first and created the targets.
        if ( m_RenderTextureA == null )
        {
            Init();
        }
    }

    /// <summary>
    /// Both targets share one square size so the ping-pong blits keep the same scale. A GPU perf
    /// level below 3 gets 256x256; any other level gets 512x512.
    /// </summary>
    private void Init()
    {
        if (Globals.IsUnityPro() == true)
        {
            // For broken android devices we need to upgrade to 512x512
            int size = (int)PerformanceManager.GetGPUPerfLevel() < 3 ? 256 : 512;
            m_RenderTextureA = new RenderTexture(size, size, 1, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
            m_RenderTextureB = new RenderTexture(size, size, 1, RenderTextureFormat.Default, RenderTextureReadWrite.Default);

            m_RenderTextureA.filterMode = FilterMode.Bilinear;
            m_RenderTextureB.filterMode = FilterMode.Bilinear;
        }
    }

    void OnApplicationPause(bool bPaused)
    {
        if (bPaused == false)
        {
            if (Gameplay.GetInstance() && Gameplay.GetInstance().GetInGameUI().GetUIBackdropAlpha() > 0.0f)
            {
            }
        }
    }

    /// <summary>
    /// Re-renders only when the targets were flagged lost. The flag is also cleared by
    /// UpdateBlurredTexture itself.
    /// </summary>
    public void DealWithLostRenderTargets()
    {
        if (m_bRenderTargetsLost)
        {
            UpdateBlurredTexture();
            m_bRenderTargetsLost = false;
        }
    }

    public void UpdateBlurredTexture()
    {
        if (Globals.IsUnityPro() == true)
        {
            if ( m_RenderTextureA == null )
            {
                Init();
            }

            m_OutputMaterial.SetTexture("_MainTex", m_RenderTextureA);

            Camera bcam = Gameplay.GetInstance().GetBlurCamera();
            Camera cam = Gameplay.GetInstance().GetCamera();
            LowResCamera lrc = cam.GetComponent<LowResCamera>();
            if (lrc != null)
            {
                // In low-res mode grab the un-scaled version of lowres camera
                cam = lrc.GetActiveCamera();
            }

            // Copy the draw camera settings so it uses the same culling mask and clip planes
            bcam.CopyFrom(cam);
            // Override the viewport as for split-screen we don't want to copy this across
            bcam.rect = new Rect(0, 0, 1, 1);
            // Read before the square texture becomes the target and reapplied after, so the render
            // keeps the view's proportions instead of 1:1.
            float fAspect = bcam.aspect;
            // Set the target texture to an offscreen target and render to it
            RenderTexture pSavedActiveTexture = bcam.targetTexture;
            bcam.targetTexture = m_RenderTextureA;
            RenderTexture.active = m_RenderTextureA;
            // Override the aspect ratio
            bcam.aspect = fAspect;
            bcam.Render();

            const int BlurPasses = 2;
            // Each pass blurs A into B with shader pass 0, then B back into A with pass 1. The
            // result always ends in A, which the output material samples. DiscardContents marks
            // the old contents as not needed before each overwrite.
            for (int i = 0; i < BlurPasses; i++)
            {
                m_RenderTextureB.DiscardContents();
                Graphics.Blit(m_RenderTextureA, m_RenderTextureB, m_BlurShaderMaterial, 0);
                m_RenderTextureA.DiscardContents();
                Graphics.Blit(m_RenderTextureB, m_RenderTextureA, m_BlurShaderMaterial, 1);
            }
            // Cleared so later rendering does not land in A.
            RenderTexture.active = null;

            bcam.targetTexture = pSavedActiveTexture;

            m_bRenderTargetsLost = false;
        }
    }

    public void DebugRender()
    {
        // Debug overlay: the blurred texture drawn at a quarter of the screen size, top left.
        int iWidthPixels = Screen.width / 4;
        int iHeightPixels = Screen.height / 4;
        Rect xRect = new Rect(0, 0, iWidthPixels, iHeightPixels);
        GUI.color = new Color(1, 1, 1, 1);
        GUI.DrawTexture(xRect, m_RenderTextureA, ScaleMode.StretchToFill, true);
    }
}
