/*
 * An image effect that blurs the camera image into two 512×256 textures and composites it back
 * with the sharp source. Each frame runs two rounds of the two blur passes, then the composition
 * material blends the source with the blur texture into the destination.
 */
using UnityEngine;

public class TiltShiftBlur : MonoBehaviour
{
	public Material m_OutputMaterial;
	public Material m_BlurShaderMaterial;
    public Material m_CompositionMaterial;

	protected RenderTexture m_RenderTextureA;
    protected RenderTexture m_RenderTextureB;

	// Use this for initialization
	public void Start()
    {
        if (Globals.IsUnityPro() == true)
        {
            // Fixed size regardless of screen size, so the blur also downsamples.
            m_RenderTextureA = new RenderTexture(512, 256, 1, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
            m_RenderTextureB = new RenderTexture(512, 256, 1, RenderTextureFormat.Default, RenderTextureReadWrite.Default);

            m_RenderTextureA.filterMode = FilterMode.Bilinear;
            m_RenderTextureB.filterMode = FilterMode.Bilinear;
        }
    }

    public void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        if (Globals.IsUnityPro() == true)
        {
            m_OutputMaterial.SetTexture("_MainTex", m_RenderTextureA);
            // B holds the pass 0 output of the final round; A holds the last pass 1 output.
            m_CompositionMaterial.SetTexture("_BlurTex", m_RenderTextureB);

            const int BlurPasses = 2;
            for (int i = 0; i < BlurPasses; i++)
            {
                m_RenderTextureB.DiscardContents();
                // The first round reads the full-size source; later rounds reread the previous
                // round's result in A.
                Graphics.Blit((i == 0) ? src : m_RenderTextureA, m_RenderTextureB, m_BlurShaderMaterial, 0);
                m_RenderTextureA.DiscardContents();
                Graphics.Blit(m_RenderTextureB, m_RenderTextureA, m_BlurShaderMaterial, 1);
            }

            // Reads src directly and the blur through the _BlurTex binding set above.
            Graphics.Blit(src, dst, m_CompositionMaterial, 0);
        }
    }

    public void DebugRender()
    {
        int iWidthPixels = Screen.width / 4;
        int iHeightPixels = Screen.height / 4;
        Rect xRect = new Rect(0, 0, iWidthPixels, iHeightPixels);
        GUI.color = new Color(1, 1, 1, 1);
        GUI.DrawTexture(xRect, m_RenderTextureA, ScaleMode.StretchToFill, true);
    }
}
