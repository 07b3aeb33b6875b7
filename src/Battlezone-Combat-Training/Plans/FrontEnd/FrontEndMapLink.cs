/*
 * Draws one connection between two challenge nodes and animates how far it is filled. Setup,
 * called by the builder, places the link at the source node and, when the link has a star
 * requirement, spawns a stargate halfway to the target. RefreshState picks a target fill of 0, 0.5
 * when the stargate is accessible, or 1 when the target is unlocked. It either applies that fill
 * at once or starts a timer that Update runs down over 1.75 seconds, easing the fill and moving a
 * glow effect along m_aPoints. SetFillAmount maps the fill to the active, inactive or a per-link
 * transition material.
 */
using UnityEngine;

public class FrontEndMapLink : MonoBehaviour 
{
	public ChallengeMapLink m_Link;
	public Color m_LockedColor;
	public Color m_ActiveColor;
	public FrontEndMapStargate m_StargateTemplate;
	public FrontEndMapStargate m_Stargate;
	public Material m_ActiveMaterial;
	public Material m_InactiveMaterial;
	public Material m_TransitionMaterial;

	/// <summary>
	/// Local positions along the link, each tagged with the fill percentage at that point;
	/// GetGlowPos finds the pair of consecutive points whose fPercent values bracket the fill.
	/// </summary>
	[SerializeField] private MapLinkPoint[] m_aPoints;
	/// <summary>
	/// Shader U value at full fill; a partial fill is scaled against it.
	/// </summary>
	[SerializeField] private float m_fMaxU;

	private float m_fStartFill = 0;
	private float m_fTargetFill = 0;
	private float m_fFillTimer = 0;
	private Material m_TransitionMtlInst = null;
	private GameObject m_LinkAnimGlow = null;

	public void Setup( ChallengeMapLink l )
	{
		if ( l == null || l.Source == null || l.Target == null )
		{
			// An incomplete link is hidden rather than built.
			gameObject.SetActive( false );
			return;
		}
		
		m_Link = l;
		
		Vector3 vStart = m_Link.Source.transform.localPosition;
		Vector3 vEnd = m_Link.Target.transform.localPosition;
		
		transform.localPosition = vStart;
		
		//stargate
		if ( m_Link.StarRequirement > 0 )
		{
			
			GameObject go = Instantiate( m_StargateTemplate.gameObject ) as GameObject;

			go.transform.parent = transform.parent;
			// The stargate sits midway between the nodes in the parent's local space; nodes at
			// (0,0,0) and (4,2,0) put it at (2,1,0).
			go.transform.localPosition = 0.5f * (vEnd+vStart);
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;
			
			go.name = "Stargate: SG" + m_Link.StarRequirement.ToString( "D3" );
			
			go.SetActive( true );
			
			m_Stargate = go.GetComponent< FrontEndMapStargate >();
			
			m_Stargate.m_StarsRequired = m_Link.StarRequirement;
			m_Stargate.m_AssociatedLink = this;
			m_Stargate.UpdateEditorView();
		}
	}

	public void OnDestroy()
	{
		if ( m_Stargate )
		{
			// The stargate is parented beside the link, not under it, so it would not be destroyed
			// along with the link.
			Destroy( m_Stargate.gameObject );
		}
	}

	public void RefreshState( bool bWithAnimation = false )
	{
		if ( m_Link != null && m_Link.Target != null && m_Link.Target.GetChallenge() != null )
		{
			// The animation starts from the previous target, not from the current on-screen fill.
			m_fStartFill = m_fTargetFill;
			m_fTargetFill = 0;

			if ( m_Link.Target.GetChallenge().IsUnlocked() )
			{
				m_fTargetFill = 1;
			}
			else if ( m_Stargate != null && m_Stargate.IsAccessible() )
			{
				m_fTargetFill = 0.5f;
			}

			if ( !bWithAnimation )
			{
				SetFillAmount( m_fTargetFill );
			}
			else
			{
				// The timer counts down from 1 to 0, and Update turns it into progress.
				m_fFillTimer = 1.0f;
			}
		}
	}

	public void Update()
	{
		if ( m_fFillTimer > 0 )
		{
			const float _fMaxTimer = 1.75f;

			// Each frame removes deltaTime/1.75, so a full animation lasts 1.75 seconds, or about
			// 105 frames at 60 fps.
			float fIncrement = Time.deltaTime / _fMaxTimer;

			m_fFillTimer = Mathf.Max( 0, m_fFillTimer - fIncrement );

			// SmoothStep eases both ends; at timer 0.5 the progress is 0.5, so a 0→1 animation
			// shows a fill of 0.5.
			float fPercent = Mathf.SmoothStep( 0, 1, 1.0f - m_fFillTimer );

			float fFill = Mathf.Lerp( m_fStartFill, m_fTargetFill, fPercent );

			SetFillAmount( fFill );

			if ( !m_LinkAnimGlow )
			{
				m_LinkAnimGlow = Instantiate(UIScreen_ChallengeMap.GetInstance().m_LinkUnlockEffectTemplate) as GameObject;

				if ( m_LinkAnimGlow != null )
				{
					// Setting transform.parent keeps world values, so the prefab's local scale and
					// rotation are saved and restored after reparenting.
					Vector3 scale = m_LinkAnimGlow.transform.localScale;
					Quaternion rot = m_LinkAnimGlow.transform.localRotation;
					m_LinkAnimGlow.transform.parent = transform;
					m_LinkAnimGlow.transform.localScale = scale;
					m_LinkAnimGlow.transform.localRotation = rot;

					m_LinkAnimGlow.SetActive( true );
				}
			}

			if ( m_LinkAnimGlow )
			{
				m_LinkAnimGlow.transform.localPosition = GetGlowPos( fFill );

				if ( m_fFillTimer <= 0 )
				{
					// The glow is removed on the frame the timer reaches zero; the next animation
					// creates a fresh one.
					Destroy( m_LinkAnimGlow );
				}
			}
		}
	}

	private Vector3 GetGlowPos(float fPercent)
	{
		if ( m_aPoints.Length == 0 )
		{
			return Vector3.zero;
		}

		// With points at 0, 0.5 and 1, a fill of 0.75 falls in the second segment with fDist 0.5,
		// which is halfway between those two points; a fill that matches no segment returns the
		// last point.
		for ( int k = 1; k < m_aPoints.Length; ++k )
		{
			if ( fPercent >= m_aPoints[k-1].fPercent && fPercent <= m_aPoints[k].fPercent )
			{
				float fDist = (fPercent - m_aPoints[k-1].fPercent) / (m_aPoints[k].fPercent - m_aPoints[k-1].fPercent);

				Vector3 v = Vector3.Lerp( m_aPoints[k-1].vPos, m_aPoints[k].vPos, fDist );

				return v;
			}
		}

		return m_aPoints[ m_aPoints.Length - 1 ].vPos;
	}


	private void SetFillAmount( float fFill )
	{
		MeshRenderer mr = GetComponent< MeshRenderer >();

		if ( fFill >= 1 )
		{
			mr.sharedMaterial = m_ActiveMaterial;
		}
		else if ( fFill <= 0 )
		{
			mr.sharedMaterial = m_InactiveMaterial;
		}
		else
		{
			// The copy is made once per link, so setting _TransitionU does not affect other links
			// that share m_TransitionMaterial.
			if ( m_TransitionMtlInst == null )
			{
				m_TransitionMtlInst = new Material( m_TransitionMaterial );
			}

			mr.sharedMaterial = m_TransitionMtlInst;

			// For example, a fill of 0.5 with m_fMaxU of 2 sets _TransitionU to 1.
			m_TransitionMtlInst.SetFloat( "_TransitionU", fFill * m_fMaxU );
		}

	}
}


[System.Serializable]
public class MapLinkPoint
{
	public Vector3 vPos;
	public float fPercent;
}
