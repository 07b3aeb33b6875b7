/*
 * Regenerates the link objects that connect challenge nodes on the front-end map. The static Build
 * and GetChallengePanelTemplate calls find the builder through s_Instance, falling back to the
 * scene object named "[ChallengeMapLinks]" when Awake has not set it yet. RebuildLinks gathers the
 * old link and stargate children, then creates one FrontEndMapLink for each targeted entry in the
 * m_aLinks array of every active challenge under m_MapOrigin. It wires each entry's Source and its
 * target's m_LinkTo, and destroys the old children only after the new links exist.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FrontEndMapLinkBuilder : MonoBehaviour
{
	public FrontEndMapLink m_LinkTemplate;
	public FrontEndMapChallenge m_ChallengeTemplate;
	public GameObject m_MapOrigin;
	
	public Material m_MapLinkMaterialInactive;
	public Material m_MapLinkMaterialActive;
	public Material m_MapLinkMaterialTransition;

	public static FrontEndMapLinkBuilder s_Instance = null;

	void Awake() 
	{
		s_Instance = this;
		// Disabled right after registering, so the builder's work is driven only by the static
		// calls below.
		enabled = false;
	}


	public static FrontEndMapLinkBuilder GetInstance()
	{
		return s_Instance;
	}

	public static void Build()
	{
		if ( s_Instance == null )
		{
			// Covers the case where Awake has not run yet, such as a call made in the editor
			// before the scene object has been awakened.
			s_Instance = GameObject.Find( "[ChallengeMapLinks]" ).GetComponent< FrontEndMapLinkBuilder >();
		}

		if ( s_Instance != null )
		{
			s_Instance.RebuildLinks();
		}
	}

	public static FrontEndMapChallenge GetChallengePanelTemplate()
	{
		if ( s_Instance == null )
		{
			s_Instance = GameObject.Find( "[ChallengeMapLinks]" ).GetComponent< FrontEndMapLinkBuilder >();
		}
		
		if ( s_Instance != null )
		{
			return s_Instance.m_ChallengeTemplate;
		}

		return null;
	}

	private void RebuildLinks()
	{
		// Old children are only collected here and destroyed at the end; the template objects are
		// skipped so they stay available for Instantiate.
		List< GameObject > aDeleteGOs = new List< GameObject >();

		for ( int k = 0; k < transform.childCount; ++k )
		{
			GameObject go = transform.GetChild( k ).gameObject;

			if ( go.GetComponent< FrontEndMapLink >() != null && go != m_LinkTemplate.gameObject )
			{
				aDeleteGOs.Add( go );
			}

			// Stargates are spawned as siblings of the links (FrontEndMapLink.Setup parents them
			// to the link's parent), so they are cleared from the same children.
			if ( go.GetComponent< FrontEndMapStargate >() != null  && go != m_LinkTemplate.m_StargateTemplate.gameObject)
			{
				aDeleteGOs.Add( go );
			}
		}

		// iLink advances for every entry, including ones without a target, so names follow
		// m_aLinks order; if the second entry has no target, the third is still named
		// ChallengeLink002.
		int iLink = 0;

		for ( int k = 0; k < m_MapOrigin.transform.childCount; ++k)
		{
			GameObject go = m_MapOrigin.transform.GetChild( k ).gameObject;

			FrontEndMapChallenge challenge = go.GetComponent< FrontEndMapChallenge >();

			if ( go.activeInHierarchy && challenge != null )
			{
				foreach ( ChallengeMapLink l in challenge.m_aLinks )
				{
					if ( l.Target != null )
					{
						// Source is filled in here rather than authored, so that Setup can read
						// the source node's position.
						l.Source = challenge;

						GameObject link = Instantiate( m_LinkTemplate.gameObject, Vector3.zero, Quaternion.identity ) as GameObject;
						SceneUtil.ParentPreservingLocalTransform( link, transform );

						link.name = "ChallengeLink" + iLink.ToString( "D3" );

						link.GetComponent< FrontEndMapLink >().Setup( l );

						// Gives the target node its incoming link, which
						// FrontEndMapChallenge.CheckForUnlock reads.
						l.Target.m_LinkTo = link.GetComponent< FrontEndMapLink >().m_Link;

						link.SetActive( true );						
					}

					++iLink;
				}
			}

		}

		foreach ( GameObject go in aDeleteGOs )
		{
			// DestroyImmediate is used because this can run in edit mode, where deferred Destroy
			// is not allowed.
			DestroyImmediate( go );
		}
	}
}
