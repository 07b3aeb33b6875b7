/*
 * Polls the backend for pending rewards on timers and hands them out one at a time. Update decides
 * when to check: after a long interval normally, after a shorter one while daily or co-op results
 * are processing, or at once after MarkForUpdate. RewardUpdateCallback rebuilds the pending list
 * from a response and carries each record's processed flag forward by id. ProcessRewards then
 * passes the first unprocessed record to the game's reward data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class PTBackEndRewards
{
    // Constructor
    public PTBackEndRewards()
    {
    }

    // Methods
    public void Update()
    {
        // Sampled once so the trigger test and both new deadlines use the same instant.
        DateTime timeNow = DateTime.Now;

        // Check for pending rewards
        bool bProcessingRewards = false;
        // Results processing only counts while the screen manager is active. Otherwise
        // bProcessingRewards stays false, and only the long interval or a forced check can fire.
        if (UIScreenManager.GetInstance().IsActive())
        {
            bProcessingRewards = GameData.GetInstance().GetDailyData().IsProcessingResults();
            bProcessingRewards |= GameData.GetInstance().GetCoopData().IsProcessingResults();
        }

        // Any one of three triggers starts a check. Example: with a long interval of ten minutes
        // and a frequent one of thirty seconds, a pending daily result brings checks every thirty
        // seconds instead of every ten minutes.
        if (timeNow > m_NextRewardCheck
            || ( bProcessingRewards && timeNow > m_NextRewardCheckFrequent )
            || m_bForceCheck )
        {
            // When logged out, neither the deadlines nor the force flag are reset. The trigger
            // stays true, so the check runs on the first logged-in frame.
            if (PTBackEnd.IsLoggedIn())
            {
                RequestRewardUpdate();

                // Both deadlines restart from this check, whichever trigger fired.
                m_NextRewardCheck = timeNow + PTBackEnd.GetRefreshInterval(PTBackEnd.ERefreshInterval.Rewards);
                m_NextRewardCheckFrequent = timeNow + PTBackEnd.GetRefreshInterval(PTBackEnd.ERefreshInterval.RewardsFrequent);
                m_bForceCheck = false;
            }
        }

    }

    void RequestRewardUpdate()
    {
        if (PTBackEnd.IsLoggedIn())
        {
        }
    }

    public void MarkForUpdate()
    {
        // Read by the next logged-in Update, which clears it after starting a check.
        m_bForceCheck = true;
    }

    void RewardUpdateCallback(IDictionary<string, object> response)
    {
        // An error response, or one without scriptData, leaves the current pending list untouched.
        if (!response.ContainsKey("error")
         && response.ContainsKey("scriptData"))
        {
            IDictionary<string, object> scriptData = (IDictionary<string, object>)response["scriptData"];

            // Create a temporary container of rewards while processing
            List<PTBackEndRewardRecord> newRewards = new List<PTBackEndRewardRecord>();

            // Read the rest of the data
            if (scriptData != null)
            {
                // Reward tier data goes to the game's reward store before any pending records are
                // read.
                if (scriptData.ContainsKey("rewardTiers"))
                {
                    IDictionary<string, object> rewardTiers = scriptData["rewardTiers"] as IDictionary<string, object>;
                    if (rewardTiers != null)
                    {
                        GameData.GetInstance().GetRewards().ParseRewards(rewardTiers);
                    }
                }

                // If pendingRewards is absent, the list swapped in at the end is empty, which
                // drops every earlier record.
                if (scriptData.ContainsKey("pendingRewards"))
                {
                    // Each entry is cast to a dictionary. Missing keys fall back to empty strings
                    // or zero.
                    IList rewardsData = (IList)scriptData["pendingRewards"];
                    foreach (IDictionary<string, object> rewardJson in rewardsData)
                    {
                        PTBackEndRewardRecord newReward = new PTBackEndRewardRecord();

                        newReward.strRecordId			    = PTBackEndUtil.GetString(rewardJson, "id",        string.Empty);
                        newReward.strType				    = PTBackEndUtil.GetString(rewardJson, "type",      string.Empty);
                        newReward.iNumLeaderboardEntries	= PTBackEndUtil.GetInt(rewardJson, "numEntries",  0);
                        newReward.iLeaderboardRank		    = PTBackEndUtil.GetInt(rewardJson, "rank",        0);
                        newReward.iScore				    = PTBackEndUtil.GetInt(rewardJson, "score",       0);
                        newReward.strParam1               = PTBackEndUtil.GetString(rewardJson, "param1",    string.Empty);
                        newReward.strParam2               = PTBackEndUtil.GetString(rewardJson, "param2",    string.Empty);

                        string eventEndDateStr              = PTBackEndUtil.GetString(rewardJson, "endDate", string.Empty);

                        newReward.iCoins                  = PTBackEndUtil.GetInt(rewardJson, "coins", 0);
                        newReward.iGold                   = PTBackEndUtil.GetInt(rewardJson, "gold",  0);
                        newReward.iMods                   = PTBackEndUtil.GetInt(rewardJson, "mods",  0);

                        newReward.iRewardTier             = PTBackEndUtil.GetInt(rewardJson, "tierIdx", 0);

                        // Looked up in the previous list, which is still held in m_PendingRewards
                        // at this point. A record already handed out keeps bProcessed across a
                        // refresh, and a new id starts unprocessed.
                        newReward.bProcessed              = IsRewardProcessed(newReward.strRecordId);

                        // Parse some values
                        if (!DateTime.TryParseExact(eventEndDateStr, "yyyy-MM-dd\\THH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out newReward.eventEndDate))
                        {
                            // The accepted endDate layout is the date, a literal T, then 24-hour
                            // time to the second, with no fraction or zone. Anything else,
                            // including an empty string, falls back to the same fixed date used
                            // for the initial check deadlines.
                            newReward.eventEndDate = new DateTime(2000, 1, 1);
                        }

                        newRewards.Add(newReward);
                    }
                }
            }

            // We're done - move the new results to the real container
            m_PendingRewards = newRewards;
        }
    }

    /// <summary>
    /// Builds a hard-coded unprocessed record and appends it to the current list. The next
    /// ProcessRewards returns it if no earlier record is unprocessed.
    /// </summary>
    void AddFakeReward()
    {
        PTBackEndRewardRecord fakeReward = new PTBackEndRewardRecord();

        fakeReward.strRecordId			    = "0";
        fakeReward.strType				    = "CoopChallengeSuccess";
        fakeReward.iNumLeaderboardEntries	= 10;
        fakeReward.iLeaderboardRank		    = 5;
        fakeReward.iScore				    = 123456;
        fakeReward.strParam1                  = "WinnerName";
        fakeReward.strParam2                  = "1234567";
        fakeReward.eventEndDate             = DateTime.Now;
        fakeReward.iCoins                     = 1000;
        fakeReward.iGold                      = 10;
        fakeReward.iMods                      = 5;
        fakeReward.iRewardTier                = 2;

        fakeReward.bProcessed               = false;

        m_PendingRewards.Add(fakeReward);
    }

    bool IsRewardProcessed(string strID)
    {
        // Linear search where the first record with the id decides. An unknown id counts as
        // unprocessed.
        for (int i = 0; i < m_PendingRewards.Count; ++i)
        {
            if (m_PendingRewards[i].strRecordId == strID)
            {
                return m_PendingRewards[i].bProcessed;
            }
        }

        return false;
    }

    public void ProcessRewards()
    {
        if (PTBackEnd.IsLoggedIn())
        {
            // Grab the next reward that needs to be processed
            PTBackEndRewardRecord nextUnprocessedReward = null;
            for (int i = 0; i < m_PendingRewards.Count; ++i)
            {
                // The null test keeps the first unprocessed record in list order, so each call
                // handles at most one reward.
                if (m_PendingRewards[i].bProcessed == false && nextUnprocessedReward == null)
                {
                    nextUnprocessedReward = m_PendingRewards[i];
                }
            }

            if (nextUnprocessedReward != null)
            {
                // Marked before the handoff, so later calls move on to the next record whatever
                // ProcessReward returns.
                nextUnprocessedReward.bProcessed = true;

                // Try to process the tank reward (if applicable)
                GameDataOnlineChallengeRewards rewards = GameData.GetInstance().GetRewards();
                if (rewards.ProcessReward(nextUnprocessedReward))
                {
                }
            }
        }
    }

    public void ConsumeReward(PTBackEndRewardRecord reward)
    {
    }

    void ConsumeRewardCallback(IDictionary<string, object> response)
    {
        // Any error key reports failure to the popup. Otherwise the consume counts as successful.
        if (response.ContainsKey("error"))
        {
            UIScreen_RewardPopup.GetInstance().RewardConsumed(false);
        }
        else
        {
            UIScreen_RewardPopup.GetInstance().RewardConsumed(true);
        }
    }

    // Members - Protected
    bool                            m_bForceCheck;
    List<PTBackEndRewardRecord>     m_PendingRewards            = new List<PTBackEndRewardRecord>();
    /// <summary>
    /// Both initial deadlines lie far in the past, so the first logged-in Update checks
    /// immediately.
    /// </summary>
    DateTime                        m_NextRewardCheck           = new DateTime(2000, 1, 1);
    DateTime                        m_NextRewardCheckFrequent   = new DateTime(2000, 1, 1);
}
