/*
 * Builds x-ranges from the child UITextures in Awake, hides those children and sorts the ranges.
 * Each frame it finds where the map camera's x falls and passes two U values and a blend factor to
 * the sky quad's material as _BlendCtrl.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapSkyGradient : MonoBehaviour 
{
	private struct GradientSegment
	{
		public float			fX0;
		public float			fX1;
		public float			fU;
	};

	private List<GradientSegment> m_Segments = new List<GradientSegment>();

	public GameObject	m_MapCamera = null;
	public UITexture	m_SkyQuad = null;
	public Material		m_SkyMtl = null;

	void Awake()
	{
		m_Segments.Clear();
		for ( int i = 0; i < transform.childCount; ++i )
		{
			GameObject	obj = transform.GetChild( i ).gameObject;

			UITexture	comp = obj.GetComponent< UITexture >();
			if ( comp != null )
			{
				GradientSegment segment = new GradientSegment();
				segment.fX0 = obj.transform.position.x;
				// The segment ends at its world x plus the texture's width times its local x
				// scale.
				segment.fX1 = segment.fX0 + ( obj.transform.localScale.x * comp.width );
				segment.fU = comp.uvRect.xMin;

				obj.SetActive( false );

				m_Segments.Add( segment );
			}
		}

		// sort ascending X.
		m_Segments.Sort( ( GradientSegment s1, GradientSegment s2 ) => { return s1.fX0.CompareTo( s2.fX0 ); } );
	}
	
	void Update()
	{
		float lookupX = m_MapCamera.transform.position.x;

		// These stay at zero when the camera x lies before the first segment or after the last.
		float t = 0.0f;
		float y0 = 0.0f;
		float y1 = 0.0f;

		for ( int i = 0; i < m_Segments.Count; ++i )
		{
			GradientSegment	segment = m_Segments[i];

			// Inside a segment the blend is flat: both U values equal its fU and t is 0.
			if ( lookupX >= segment.fX0 && lookupX <= segment.fX1 )
			{
				t = 0.0f;
				y1 = y0 = segment.fU;
			}

			if ( i > 0 )
			{
				GradientSegment previousSegment = m_Segments[i-1];

				if ( lookupX > previousSegment.fX1 && lookupX < segment.fX0 )
				{
					// Between segments, t runs from 0 to 1 across the gap. For example, a previous
					// end of 100, a next start of 300 and a camera at 150 give t = 0.25.
					t = ( lookupX - previousSegment.fX1 ) / ( segment.fX0 - previousSegment.fX1 );
					y0 = previousSegment.fU;
					y1 = segment.fU;
				}
			}
		}

		Vector4	blendCtrl = new Vector4( y0, y1, t, 0.0f );

		if ( m_SkyQuad.drawCall != null )
		{
			m_SkyQuad.drawCall.dynamicMaterial.SetVector( "_BlendCtrl", blendCtrl );
		}
	}
}
