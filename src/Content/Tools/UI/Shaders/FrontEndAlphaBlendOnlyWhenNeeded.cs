/*
 * Each frame uses the opaque shader when panel final alpha times texture alpha reaches 1,
 * otherwise the transparent one, and assigns it only on change.
 */
using UnityEngine;

public class FrontEndAlphaBlendOnlyWhenNeeded : MonoBehaviour 
{
	
	public UITexture m_UITexture;
	public Shader m_ShaderTransparent;
	public Shader m_ShaderOpaque;
	
	
	// Update is called once per frame
	void Update () 
	{
		if( m_UITexture.panel.finalAlpha * m_UITexture.alpha >= 1 )
		{
			if( m_UITexture.shader != m_ShaderOpaque )
			{
				m_UITexture.shader = m_ShaderOpaque;
			}
		}
		else
		{
			if( m_UITexture.shader != m_ShaderTransparent )
			{
				m_UITexture.shader = m_ShaderTransparent;
			}
		}
	}
}
