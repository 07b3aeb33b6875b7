/*
 * Holds a static table from game leaderboard names to ID strings, filled in Start, and offers show
 * and submit calls. Only ShowLeaderboards has an effect: it marks FrontEnd as returning from a
 * third party.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTLeaderboards : MonoBehaviour 
{
    private static Dictionary<string, string> s_LeaderboardMapping = new Dictionary<string, string>();



    void Start() 
    {
        // Add throws on a repeated key, so this Start can run only once while the static table
        // lives.
        s_LeaderboardMapping.Add( "TotalZombieKills", "LEADERBOARD_ID_TOTAL_ZOMBIE_KILLS" );
        s_LeaderboardMapping.Add( "TotalPointsScored", "LEADERBOARD_ID_TOTAL_POINTS_SCORED" );
        s_LeaderboardMapping.Add( "TotalMissionScore", "LEADERBOARD_ID_TOTAL_MISSION_SCORE" );
    }

    public enum ETimeScope
    {
        Today,
        Week,
        AllTime
    }
    public static void ShowLeaderboards()
    {

        FrontEnd.s_ReturningFromThirdParty = true;
    }
    public static void ShowLeaderboard(string leaderboardName, ETimeScope timeScope)
    {
    }
    public static void SubmitScore( string leaderboardName, long score )    
    {
    }

    public static void SubmitScore( string leaderboardName, int score )
    {
    }
    
    public static void SubmitScore( string leaderboardName, float score )
    {
    }
}
