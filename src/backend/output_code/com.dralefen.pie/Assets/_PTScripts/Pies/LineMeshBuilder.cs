/*
 * Turns a list of 2D points into a ribbon mesh of fixed width. AddPoint collects points with
 * colours, and SetParams sets the width, the texture U scale and the V values of the two edges.
 * Build writes vertices, UVs, colours and triangles into the given Mesh and records the total U.
 * Reset clears both the points and the built vertices; without it, a second Build appends to the
 * earlier vertices.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineMeshBuilder
{
	public void Reset()
	{
		m_Points.Clear();
		m_Verts.Clear();
	}
	
	public void SetParams( float fWidth, float fUScale, float fV0, float fV1 )
	{
		m_fWidth = fWidth;
		m_fUScale = fUScale;
		m_fV0 = fV0;
		m_fV1 = fV1;
	}
	
	public void AddPoint( Vector2 vPos, Color col )
	{
		BasicVtx vtx;
		vtx.vPos = vPos;
		vtx.col = col;
		vtx.vUV = Vector2.zero;
		m_Points.Add( vtx );
	}
	
	public List<BasicVtx> GetPoints()
	{
		return m_Points;
	}

	public float GetMaxU()
	{
		return m_fMaxU;
	}
	
	public void Build( Mesh m )
	{
		// With fewer than two points, the mesh and the stored maximum U are left unchanged.
		if( m_Points.Count < 2 )
			return;
		
		float u = 0;
		int i=0;
		
		for( ; i<m_Points.Count; ++i )
		{
			BasicVtx vtxi = m_Points[i];
			Vector2 vBlend;

			// Each point's direction is the tangent used to push its two edge vertices sideways;
			// the end points use their single neighbouring segment.
			if( i == 0 )
			{
				vBlend = m_Points[1].vPos - vtxi.vPos;		// First one is forward.
			}
			else if( i == m_Points.Count - 1 )
			{
				vBlend = vtxi.vPos - m_Points[i-1].vPos;				// Last one is back.
				
				Vector2 v1 = m_Points[i].vPos - m_Points[i-1].vPos;		// V1 is the last segment.
				
				// U accumulates path length divided by the U scale, so the texture repeats every
				// m_fUScale units. For points at x = 0, 16 and 48 with scale 16, U is 0, 1 and 3.
				u += (v1.magnitude / m_fUScale);
			}
			else
			{
				Vector2 v0,v1;
				float l;
				float s0, s1;
				
				v0 = m_Points[i].vPos - m_Points[i-1].vPos;
				v1 = m_Points[i+1].vPos - m_Points[i].vPos;
				l = v0.magnitude + v1.magnitude;
				u += (v0.magnitude / m_fUScale);
				
				// Interior tangents blend the incoming and outgoing directions weighted by segment
				// length. When one segment makes up more than 80% of the two, its direction is
				// used alone.
				s0 = v0.magnitude / l;
				s1 = v1.magnitude / l;
				
				if( s0 > 0.8f )
				{
					s0 = 1;
					s1 = 0;
				}
				
				if( s1 > 0.8f )
				{
					s1 = 1;
					s0 = 0;
				}
					
				v0.Normalize();
				v1.Normalize();
				
				vBlend = v0 * s0 + v1 * s1;
			}
						
			vBlend.Normalize();
			// The side vector is the tangent turned by -90 degrees, so a tangent of (1,0) gives
			// (0,-1). The first vertex of each pair gets V0 and the second gets V1.
			Vector2 vSide = new Vector2( vBlend.y, -vBlend.x );
			
			BasicVtx newVtx;
			
			newVtx.vPos = vtxi.vPos + vSide * m_fWidth * 0.5f;
			newVtx.col = vtxi.col;
			newVtx.vUV = new Vector2( u, m_fV0 );
			m_Verts.Add( newVtx );

			newVtx.vPos = vtxi.vPos - vSide * m_fWidth * 0.5f;
			newVtx.vUV = new Vector2( u, m_fV1 );
			m_Verts.Add( newVtx );
        }
		
		// N points give 2N vertices and N-1 quads of two triangles, each quad built from two
		// consecutive vertex pairs; for example, 3 points give 6 vertices and 12 indices.
		int iNumSegments = (m_Verts.Count-2)/2;
		int[] indices = new int[iNumSegments*6];
		
		int numIndices = 0;
		int iBaseIndex = 0;
		for( i=0; i<iNumSegments; ++i )
		{
			indices[numIndices+0] = iBaseIndex;
			indices[numIndices+1] = iBaseIndex + 2;
			indices[numIndices+2] = iBaseIndex + 1;
			indices[numIndices+3] = iBaseIndex + 1;
			indices[numIndices+4] = iBaseIndex + 2;
			indices[numIndices+5] = iBaseIndex + 3;
			
			numIndices += 6;
			iBaseIndex += 2;
		}
		
		Vector3[] newVertices = new Vector3[m_Verts.Count];
		Vector2[] newUVs = new Vector2[m_Verts.Count];
		Color[] newColours = new Color[m_Verts.Count];
		
		for( i=0; i<m_Verts.Count; ++i )
		{
			newVertices[i] = new Vector3( m_Verts[i].vPos.x, m_Verts[i].vPos.y, 0 );
			newUVs[i] = m_Verts[i].vUV;
			newColours[i] = m_Verts[i].col;
		}
		
		m.vertices = newVertices;
		m.uv = newUVs;
		m.colors = newColours;
		m.triangles = indices;
		
		m.RecalculateNormals();
		m.RecalculateBounds();
		
		m_fMaxU = u;
	}
	
	
	float 		m_fWidth = 16.0f;
	float 		m_fUScale = 16.0f;
	
	float		m_fV0;
	float		m_fV1 = 1.0f;
	
	List<BasicVtx>	m_Verts = new List<BasicVtx>();
	List<BasicVtx>	m_Points = new List<BasicVtx>();
	float 		m_fMaxU;
}
