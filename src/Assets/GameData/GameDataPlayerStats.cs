using UnityEngine;

#region --------------------------------------------------< UI HELPER CLASS >
// This class
// - holds a string with player info, which can be asked for at various times during the game to say what is known about the player
public class GameDataPlayerStat
{
    public string strName = string.Empty;
    public string strValue = string.Empty;
	public bool bCompleted;
	
	// note this cannot be removed as we need it for getting the delegate right on construct from the list of PStat delegates being assembled in the update() function.
	private GameDataPlayerStats.StatUpdateDelegate m_StatUpdateDelegate = null;
	private string m_strStatNameID;

	public GameDataPlayerStat ( string strStatName, GameDataPlayerStats.StatUpdateDelegate del = null ) 
	{ 
		m_StatUpdateDelegate = del; 
		m_strStatNameID = strStatName;
	}

	public void Update()
	{
		// Without a delegate the stat never changes, and name and value stay empty.
		if ( m_StatUpdateDelegate != null ) {
			bCompleted = false;
			strValue = m_StatUpdateDelegate.Invoke( out bCompleted );
			// The name is looked up on every update, so it follows the current text.
			strName = Text.Get( m_strStatNameID );
		}
	}
}
#endregion
