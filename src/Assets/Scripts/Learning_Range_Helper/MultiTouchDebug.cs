/*
 * During OnGUI, draws a cross at each touch reported by TouchUtil, coloring fingers 0, 1 and 2
 * red, green and blue and any other finger grey. A touch that was pressed or released draws a
 * thick 150 by 150 cross instead of thin bars.
 */
using UnityEngine;

public class MultiTouchDebug : MonoBehaviour
{
	public Material m_Material;

	void OnGUI()
	{
		TouchUtil.Update();

		int iNumTouches = TouchUtil.GetNumTouches();
		for ( int i = 0; i < iNumTouches; ++i )
		{
			TouchUtil.Touch touch = TouchUtil.GetTouch( i );

			Color col = Color.grey;
			if ( touch.iFingerID == 0 )
			{
				col = Color.red;
			}
			if ( touch.iFingerID == 1 )
			{
				col = Color.green;
			}
			if ( touch.iFingerID == 2 )
			{
				col = Color.blue;
			}

			float fH = 10;
			if ( touch.bPressed || touch.bReleased )
			{
				fH = 150;
			}
			
			DrawRect( touch.vScreenPos, 150, fH, col );
			DrawRect( touch.vScreenPos, fH, 150, col );
		}
	}

	void DrawRect( Vector3 vPos, float fW, float fH, Color col )
	{
		float fHW = fW * 0.5f;
		float fHH = fH * 0.5f;

		// Mirrors y against the screen height, so y = 0 becomes y = Screen.height, before the quad
		// is drawn with immediate-mode GL.
		vPos.y = Screen.height - vPos.y;

		m_Material.SetPass( 0 );
		GL.Color( col );
		GL.Begin( GL.QUADS );
		GL.Vertex3( vPos.x - fHW, vPos.y - fHH, 0 );
		GL.Vertex3( vPos.x + fHW, vPos.y - fHH, 0 );
		GL.Vertex3( vPos.x + fHW, vPos.y + fHH, 0 );
		GL.Vertex3( vPos.x - fHW, vPos.y + fHH, 0 );
		GL.End();
	}
}
