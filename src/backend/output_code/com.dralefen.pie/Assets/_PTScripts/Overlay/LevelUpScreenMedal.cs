/*
 * Dresses a rank medal from a fixed table of 30 states. Setup clamps a rank to a table row, then
 * chooses bronze, silver or gold sprite names for the ring, centre star, centre circle, cluster
 * stars, chevrons and bars. It shows at most one of the one-, two- or three-star groups and at
 * most one ribbon piece. MedalState only carries the five numbers for each row, and the ring value
 * also sets the colour of the stars, chevrons and bars.
 */
using UnityEngine;

/// <summary>
/// One table row. The first three values are tiers for the ring, centre star and centre circle,
/// where 0, 1 and 2 select bronze, silver and gold. Then come a star count from 0 to 3 and a ribbon
/// piece number, where 0 shows no piece.
/// </summary>
class MedalState
{
	public MedalState( int iOuter, int iStar, int iInner, int iStars, int iRibbon )
	{
		m_iOuter = iOuter;
		m_iStar = iStar;
		m_iInner = iInner;
		m_iStars = iStars;
		m_iRibbon = iRibbon;
	}

	public int 			m_iOuter;
	public int			m_iStar;
	public int			m_iInner;
	public int			m_iStars;
	public int			m_iRibbon;
}

public class LevelUpScreenMedal : MonoBehaviour
{
	public UISprite 			m_MedalOuter;
	public UISprite 			m_MedalInner;
	public UISprite 			m_MedalCentre;
	public GameObject			m_OneStar;
	public GameObject			m_TwoStar;
	public GameObject			m_ThreeStar;
	public UISprite[]			m_aAllStars;
	public GameObject[]			m_aRibbonBits;
	public UISprite[]			m_aAllChevrons;
	public UISprite[]			m_aAllBars;
	public GameObject 			m_Sparkles;

	/// <summary>
	/// Indexed by rank minus one. Within each colour tier the stars run from 1 to 3, then the
	/// ribbon pieces follow. The next tier first upgrades the centre circle, then the star, then
	/// the ring, one step at a time.
	/// </summary>
	static MedalState[] s_aMedalStates = new MedalState[]
	{
		new MedalState(0,0,0,0,0),
		new MedalState(0,0,0,1,0),
		new MedalState(0,0,0,2,0),
		new MedalState(0,0,0,3,0),

		new MedalState(0,0,0,3,1),
		new MedalState(0,0,0,3,2),
		new MedalState(0,0,0,3,3),
		new MedalState(0,0,0,3,4),

		new MedalState(0,0,1,0,0),
		new MedalState(0,1,1,0,0),
		new MedalState(1,1,1,0,0),
		new MedalState(1,1,1,1,0),
		new MedalState(1,1,1,2,0),
		new MedalState(1,1,1,3,0),

		new MedalState(1,1,1,3,1),
		new MedalState(1,1,1,3,2),
		new MedalState(1,1,1,3,3),
		new MedalState(1,1,1,3,4),

		new MedalState(1,1,2,0,0),
		new MedalState(1,2,2,0,0),
		new MedalState(2,2,2,0,0),
		new MedalState(2,2,2,1,0),
		new MedalState(2,2,2,2,0),
		new MedalState(2,2,2,3,0),

		new MedalState(2,2,2,3,1),
		new MedalState(2,2,2,3,2),
		new MedalState(2,2,2,3,3),
		new MedalState(2,2,2,3,4),
		new MedalState(2,2,2,3,5),
		new MedalState(2,2,2,3,6)
	};


	public void Setup( int iRank, bool bSparkles = false )
	{
		NGUITools.SetActive( m_Sparkles, bSparkles );

		// Ranks below 1 use the first row and ranks above 30 use the last. For example, rank 12
		// gives index 11, the state (1,1,1,1,0): silver parts and one star.
		int iRankIndex = Mathf.Clamp( iRank - 1, 0, s_aMedalStates.Length-1 );
		MedalState medalState = s_aMedalStates[ iRankIndex ];

		if( medalState.m_iOuter == 0 ) { m_MedalOuter.spriteName = "Bronze_Rank_Ringbase"; }
		if( medalState.m_iOuter == 1 ) { m_MedalOuter.spriteName = "Silver_Rank_Ringbase"; }
		if( medalState.m_iOuter == 2 ) { m_MedalOuter.spriteName = "Gold_Rank_Ringbase"; }

		if( medalState.m_iStar == 0 ) { m_MedalInner.spriteName = "Bronze_Rank_Centre_Star"; }
		if( medalState.m_iStar == 1 ) { m_MedalInner.spriteName = "Silver_Rank_Centre_Star"; }
		if( medalState.m_iStar == 2 ) { m_MedalInner.spriteName = "Gold_Rank_Centre_Star"; }

		if( medalState.m_iInner == 0 ) { m_MedalCentre.spriteName = "Bronze_Rank_Centre_Circle"; }
		if( medalState.m_iInner == 1 ) { m_MedalCentre.spriteName = "Silver_Rank_Centre_Circle"; }
		if( medalState.m_iInner == 2 ) { m_MedalCentre.spriteName = "Gold_Rank_Centre_Circle"; }

		// All three star groups are hidden first so that only the one matching the count is shown
		// afterwards; a count of 0 leaves all three hidden.
		NGUITools.SetActive( m_OneStar.gameObject, false );
		NGUITools.SetActive( m_TwoStar.gameObject, false );
		NGUITools.SetActive( m_ThreeStar.gameObject, false );

		foreach( UISprite star in m_aAllStars )
		{
			// Cluster stars, chevrons and bars all take their colour from the ring tier, not from
			// their own field.
			if( medalState.m_iOuter == 0 ) { star.spriteName = "Bronze_Rank_ClusterStar"; }
			if( medalState.m_iOuter == 1 ) { star.spriteName = "Silver_Rank_ClusterStar"; }
			if( medalState.m_iOuter == 2 ) { star.spriteName = "Gold_Rank_ClusterStar"; }
		}

		if( medalState.m_iStars == 1 ) { NGUITools.SetActive( m_OneStar.gameObject, true ); }
		if( medalState.m_iStars == 2 ) { NGUITools.SetActive( m_TwoStar.gameObject, true ); }
		if( medalState.m_iStars == 3 ) { NGUITools.SetActive( m_ThreeStar.gameObject, true ); }

		foreach( UISprite chevron in m_aAllChevrons )
		{
			if( medalState.m_iOuter == 0 ) { chevron.spriteName = "Bronze_Ribbon_Chevron"; }
			if( medalState.m_iOuter == 1 ) { chevron.spriteName = "Silver_Ribbon_Chevron"; }
			if( medalState.m_iOuter == 2 ) { chevron.spriteName = "Gold_Ribbon_Chevron"; }
		}

		foreach( UISprite bar in m_aAllBars )
		{
			if( medalState.m_iOuter == 0 ) { bar.spriteName = "Bronze_Ribbon_Bar"; }
			if( medalState.m_iOuter == 1 ) { bar.spriteName = "Silver_Ribbon_Bar"; }
			if( medalState.m_iOuter == 2 ) { bar.spriteName = "Gold_Ribbon_Bar"; }
		}

		// Ribbon value n activates the array entry at index n minus 1 and hides the rest. A value
		// of 0, or one past the array length, hides them all.
		int i = 0;
		foreach( GameObject go in m_aRibbonBits )
		{
			NGUITools.SetActive( go, (medalState.m_iRibbon-1) == i );
			++i;
		}
	}
}
