/*
 * Produces a blurred, dimmed snapshot of the scene. A capture camera renders into a square render
 * texture, then two shader passes ping-pong between two textures twice, a dimming material is
 * drawn over the result, and the output material shows it. Render textures are created and
 * rendered only when Globals.IsUnityPro() holds.
 */
using UnityEngine;

public class FEScreenBlur : MonoBehaviour
{
	public Material m_OutputMaterial;
	public Material m_BlurShaderMaterial;
	public Material m_BlurDimmingMaterial;
	public Camera m_CaptureCamera;

	protected RenderTexture m_RenderTextureA = null;
	protected RenderTexture m_RenderTextureB = null;

	protected bool m_bRenderTargetsLost = false;

	// Use this for initialization
	public void Start()
	{
		if(Globals.IsUnityPro())
		{
			// The texture side is 256 for GPU performance levels below 3, and 512 otherwise.
			int iRenderTextureSize = (int)PerformanceManager.GetGPUPerfLevel() < 3?256:512;
			m_RenderTextureA = new RenderTexture( iRenderTextureSize, iRenderTextureSize, 1, RenderTextureFormat.Default, RenderTextureReadWrite.Default );
			m_RenderTextureB = new RenderTexture( iRenderTextureSize, iRenderTextureSize, 1, RenderTextureFormat.Default, RenderTextureReadWrite.Default );
			m_RenderTextureA.filterMode = FilterMode.Bilinear;
			m_RenderTextureB.filterMode = FilterMode.Bilinear;
		}
	}

	void OnApplicationPause( bool bPaused )
	{
		if( !bPaused && FrontEnd.GetInstance() && FrontEnd.GetInstance().GetBlurredBackgroundAlpha() > 0.0f )
		{
		}
	}

	/// <summary>
	/// Re-renders the snapshot only when the lost flag is set.
	/// </summary>
	public void DealWithLostRenderTargets()
	{
		if(m_bRenderTargetsLost)
		{
			UpdateBlurredTexture();
			m_bRenderTargetsLost = false;
		}
	}

	public bool RenderTargetsLost()
	{
		return m_bRenderTargetsLost;
	}

	public void UpdateBlurredTexture()
	{
		m_OutputMaterial.SetTexture( "_MainTex", m_RenderTextureA );
		
		if(Globals.IsUnityPro())
		{
			Camera cap = m_CaptureCamera;
			
			// Takes its settings from the camera on this object, then draws full-viewport into
			// texture A, keeping the aspect read before the target change.
			m_CaptureCamera.CopyFrom( camera );
			m_CaptureCamera.rect =  new Rect( 0, 0, 1, 1 );
			float fAspect = cap.aspect;
			RenderTexture rt = cap.targetTexture;
			cap.targetTexture = m_RenderTextureA;
			RenderTexture.active = m_RenderTextureA;
			cap.aspect = fAspect;
			cap.Render();
			// Two blur rounds, each running pass 0 from A to B and pass 1 back to A, so the result
			// always ends in A. DiscardContents marks each destination's old contents as not
			// needed.
			for( int i = 0; i < 2; ++i )
			{
				m_RenderTextureB.DiscardContents();
				Graphics.Blit( m_RenderTextureA, m_RenderTextureB, m_BlurShaderMaterial, 0 );
				m_RenderTextureA.DiscardContents();
				Graphics.Blit( m_RenderTextureB, m_RenderTextureA, m_BlurShaderMaterial, 1 );
			}
			// A null source draws the dimming material straight over the blurred texture.
			Graphics.Blit( null, m_RenderTextureA, m_BlurDimmingMaterial, 0 );
			RenderTexture.active = null;
			// Restores the capture camera's previous target.
			cap.targetTexture = rt;
			
			m_bRenderTargetsLost = false;
		}
	}
}
