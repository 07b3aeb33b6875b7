/*
 * Plain record of one pending reward parsed from the server. bProcessed marks whether it has
 * already been handed to the reward logic.
 */
using UnityEngine;
using System;

public class PTBackEndRewardRecord
{
    // Members
    public bool bProcessed;

    public string strRecordId;
    public string strType;
    public int    iNumLeaderboardEntries;
    public int    iLeaderboardRank;
    public int    iScore;

    public DateTime eventEndDate;

    public string strParam1;
    public string strParam2;

    public int iGold;
    public int iCoins;
    public int iMods;

    public int iRewardTier;
}
