using System;

/// <summary>
/// A convenient class to encapsulate the info about a daily challenge.
/// </summary>
public struct GameDataDailyChallengeState
{
	public Boolean		bIsChallengeActive;
	public Int32		iSeed;
	/// <summary>
	/// In a default struct dtDate is DateTime.MinValue while strDate is null.
	/// </summary>
	public DateTime		dtDate;
	public String		strDate;
	public DateTime		dtEndTime;
	public Int32		iPlayerScore;
	public Int32		iPlayerRank;
	public Int32		iTotalRanked;
}
