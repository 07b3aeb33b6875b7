using UnityEngine;


public class ComboElement
{
	public float	 	m_fTime;			// time at which the combo action ocurred
	public EComboAction	m_eAction;			// the combo action
	public int			m_iCount;			// the 'additional' combo multiplier gained from this action
	public int			m_iScore;			// the raw (non score multiplied) score of this action
}

// Action Def
public class ComboActionDef
{
	public int 			m_iScore;				// how much this increases the score by
	public string 		m_strDisplayName;		// the display name of the action
	public string 		m_strDisplayNamePlural; // display for when chaining this action, eg if "Chicken Scrambled" = "Chicken Scrambles" for 2x Chicken Scrambles
	public bool			m_bCanPluralise;		// if we just have a .s on the end or if it's a totally new string
	public bool			m_bMultiplierInc;		// does this action increase the multiplier
	public bool			m_bShowFloater;			// display a floater in game when this action is performed
	public float		m_fIncreaseTimer;		// the time to add to the combo multiplier timer per action chained
	/// <summary>
	/// The flag for pluralising is not a constructor argument; it is derived from the plural
	/// string.
	/// </summary>
	public EScoreCategory m_eScoreCategory;

	public ComboActionDef(int iScore, string strDisplayName, string strDisplayNamePlural, bool bIncreaseMultiplier, float fIncreaseTimer, bool bShowFloater, EScoreCategory eScoreCat)
	{
		m_iScore				= iScore;
		m_strDisplayName		= strDisplayName;
		m_strDisplayNamePlural	= strDisplayNamePlural;
		m_bMultiplierInc		= bIncreaseMultiplier;
		m_fIncreaseTimer		= fIncreaseTimer;
		m_bShowFloater			= bShowFloater;
		m_eScoreCategory		= eScoreCat;

		// An empty plural string turns pluralising off. A null one still counts as pluralisable.
		m_bCanPluralise			= m_strDisplayNamePlural != string.Empty;
	}
}
