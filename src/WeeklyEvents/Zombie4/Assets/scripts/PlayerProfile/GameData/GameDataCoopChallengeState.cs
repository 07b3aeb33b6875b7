using System;

/// <summary>
/// A convenient class to encapsulate the info about a coop challenge.
/// </summary>
public struct GameDataCoopChallengeState
{
	/// <summary>
	/// A default struct leaves both DateTime fields at DateTime.MinValue, strChallengeID null, and
	/// eType at KillZombies rather than None.
	/// </summary>
	public Boolean						bIsChallengeActive;
	public Boolean						bPrevChallengeEnabled;
	public Int32						iCoopChallengeIdx;
	public DateTime						dtChallengeEndTime;
	public DateTime						dtChallengeStartTime;
	public Int32						iCurrentSeed;
	public Int32						iEventsNeeded;
	public Int32						iEventCount;
	public String						strChallengeID;
	public GameDataCoopChallengeType	eType;
	public Int32						iPlayerScore;
	public Int32						iPlayerRank;
	public Int32						iTotalRanked;
}
