/*
 * Tracks one progress gate: its unlocked and accessible flags, the stars it needs and its index.
 * Both flags are saved and loaded under keys built from the index in the constructor. Setting the
 * unlocked flag also checks deals: for the gates with index 3 or 6, a fixed deal that is not yet
 * unlocked and not already offered replaces the current deal, and all game data is then saved.
 */
using System;

#region --------------------------------------------------< GAME DATA GATE >
// This class is another encapsulator: it takes care a little better of what the Progress gates are doing.
public class GameDataStarGate
{
    private bool m_bUnlocked;
    private bool m_bAccessible;
    private int m_iStarsReqd;
	private int m_iIndex = -1;
	private string m_strSavePrefix = string.Empty;

    public GameDataStarGate(int iIdx, int iStarsReqd)
    {
        m_iIndex = iIdx;
        m_iStarsReqd = iStarsReqd;
		// For index 2 the keys become "Stargate.2.m_bUnlocked" and "Stargate.2.m_bAccessible".
		m_strSavePrefix = "Stargate." + m_iIndex.ToString() + ".";
    }

    public bool IsUnlocked()
    {
        return m_bUnlocked;
    }

    public bool IsAccessible()
    {
        return m_bAccessible;
    }

    public void SetStarsReqd( int iStars )
    {
        m_iStarsReqd = iStars;
    }

    public bool IsUnlockedOrAboutToUnlock()
    {
        int iTotalStars = GameData.GetInstance().GetTotalCurrentStars();
        // True once the star total reaches the requirement, even before SetUnlocked; for example,
        // 12 stars against 10 required gives true.
        return ( iTotalStars >= m_iStarsReqd || m_bUnlocked );
    }


    public void SetUnlocked(bool bUnlocked)
    {
        m_bUnlocked = bUnlocked;
		// Runs on every call, including SetUnlocked(false).
		CheckForDealUnlocks();
    }
    public void SetAccessible(bool bAcc)
    {
        m_bAccessible = bAcc;
    }

	public void Load()
	{
 		m_bUnlocked = GameData.LoadBool(m_strSavePrefix + "m_bUnlocked", false);
        m_bAccessible = GameData.LoadBool(m_strSavePrefix + "m_bAccessible", false);
	}
		
	public void Save()
	{	
        GameData.SaveBool(m_strSavePrefix + "m_bUnlocked", m_bUnlocked);
        GameData.SaveBool(m_strSavePrefix + "m_bAccessible", m_bAccessible);
	}

	private void CheckForDealUnlocks()
	{
		IAPDealItem dealCurrent   = PTInAppPurchasing.GetAvailableDeal();
		IAPDealItem dealToUnlock  = null;
		if ( m_iIndex == 3 ) 
		{
			dealToUnlock = PTInAppPurchasing.GetIAPItem("Deal_2") as IAPDealItem;	// this is scummy code.
		} 
		else if ( m_iIndex == 6 ) 
		{
			dealToUnlock = PTInAppPurchasing.GetIAPItem("Deal_3") as IAPDealItem;	// this is scummy code.
		}
		
		// Only unlock if different than what's available now and if not already unlocked.
		if ( dealToUnlock != null && dealToUnlock != dealCurrent && !dealToUnlock.HasBeenUnlocked() ) 
		{
			if ( dealCurrent != null ) {
				dealCurrent.Expire();
			}
			dealToUnlock.Unlock();
			// Saves all game data right away so the expired and unlocked deals persist.
			GameData.GetInstance().Save();
		}
	}
	
	public int GetIndex()
	{
		return m_iIndex;
	}
}
#endregion
