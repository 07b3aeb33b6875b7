using System;
using System.Collections.Generic;
using UnityEngine;

// A CS script to manage player's energy
// Player start with 5 energy at the beginning
// The last energy would be the reference of charging time
// The next blip generating would be determined after 10 minutes after
// the last blip is filled again not the last time an energy is lost
public class Energy
{

    private const int m_iEnergyBlipRechargeTimeSec = 600; // seconds
    public const int InitialMaxEnergy = 5;
    public const int SpecialAgentExtraEnergy = 5;
    public int m_iMaxEnergy = InitialMaxEnergy;

    private const int m_iRefillCostGold = 5;
    private int m_iFreeRefillAvailable = 0;

    /// <summary>
    /// Set from device time when the object is constructed; Load and Reset overwrite it.
    /// </summary>
    private DateTime m_TimeNextBlipFilled = PTServerTime.GetDeviceDateTime(); // default time
    // Current energy. Serialised and used to calculate the current effective energy
    int m_iCurrentEnergy = InitialMaxEnergy;

    public static void Log(string strString = "")
    {
    }

    // Reset all energy blips
    public void Reset(bool bWithFreeRefills = false)
    {
        // If this is a reset to start a new game, a brand new player, then set
        // up our starting energy value.  This would be the function that you
        // would use if you were adding energy bonuses.
        
        if ( bWithFreeRefills )
        {
            m_iFreeRefillAvailable = 0;
        }
        
        m_iMaxEnergy = CalcMaxEnergy();
        m_iCurrentEnergy = m_iMaxEnergy;
        m_TimeNextBlipFilled = PTServerTime.GetDeviceDateTime();       // default time
    }

    private int CalcMaxEnergy()
    {
        // VIP level 0 adds nothing; level n adds 2n-1. Example: level 3 gives 5 + 5 = 10.
        int iStaminaBoost = GameData.GetInstance().VipLevel()>0? (GameData.GetInstance().VipLevel()-1)*2+1 : 0;
        return InitialMaxEnergy + iStaminaBoost;
    }
    
    // Add energy by specified number
    public void AddEnergy(int iEnergy)
    {
        DebugUtil.Assert(iEnergy > 0, "iEnergy should not be < 0 !");
        // Bonus energy
        m_iCurrentEnergy += iEnergy;

        // Added energy never raises the count above max.
        if (m_iCurrentEnergy > m_iMaxEnergy)
            m_iCurrentEnergy = m_iMaxEnergy;
    }

    // Return current effective energy
    public int GetCurrentEnergy()
    {
        RecalculateEnergy();
        return m_iCurrentEnergy;
    }

    // Return max energy
    public int GetMaxEnergy()
    {
        return m_iMaxEnergy;
    }

    // Return special agent max energy
    public int GetSAMaxEnergy()
    {
        return InitialMaxEnergy + SpecialAgentExtraEnergy;
    }

    // Return percentage of the last segment
    // so we can predict how long will it
    // take to charge the next one
    public float GetSegmentFillPercentage()
    {
        if (m_iCurrentEnergy >= m_iMaxEnergy)
        {
            return 1.0f;
        }

        DateTime timeNow = PTServerTime.GetDeviceDateTime();

        TimeSpan diffTime = m_TimeNextBlipFilled - timeNow;
        float dFillTime = (float)diffTime.TotalSeconds / (float)m_iEnergyBlipRechargeTimeSec;

        // Example: 150 s left of 600 gives 0.25, so 0.75 is returned. The clamp turns an overdue
        // blip into 1.0 and a due time more than one interval away into 0.
        return 1.0f - Mathf.Clamp(dFillTime, 0.0f, 1.0f);
    }

    // Return the time in string until next
    public string GetTimeUntilNextSegment()
    {
        if (m_iCurrentEnergy >= m_iMaxEnergy)
        {
            return String.Empty;
        }
        DateTime timeNow = PTServerTime.GetDeviceDateTime();

        TimeSpan diffTime = m_TimeNextBlipFilled - timeNow;
        // A due time already passed shows as zero rather than a negative span. Only minutes and
        // seconds are printed, so any whole hours do not show.
        DateTime timeResult = new DateTime(Math.Max(0L, diffTime.Ticks));

        return timeResult.ToString("mm:ss");
    }

    public bool UseEnergy(int iNumBlips)
    {
        // Recalculate first so blips earned since the last call can be spent.
        RecalculateEnergy();

        if (iNumBlips > m_iCurrentEnergy)
        {
            return false;
        }

        // Stop notification in case we are lowering our current energy
        if (m_iCurrentEnergy <= m_iMaxEnergy)
            PTNotifications.CancelLocalNotification("EnergyRecharge", null);

        DateTime timeNextRefill = PTServerTime.GetDeviceDateTime();
  
        // In the case that we are using all energy on a full bar;
        // let the renewing start after x minutes
        if (m_iCurrentEnergy == m_iMaxEnergy)
        {
            timeNextRefill = PTServerTime.GetDeviceDateTime();

            m_TimeNextBlipFilled = timeNextRefill;
            m_TimeNextBlipFilled = m_TimeNextBlipFilled.AddSeconds(m_iEnergyBlipRechargeTimeSec);

            // From a full bar the first blip is due one interval from now, and the bar is full
            // again after one interval per spent blip. Example: using 2 gives full after 1200 s.
            timeNextRefill = timeNextRefill.AddSeconds(m_iEnergyBlipRechargeTimeSec * iNumBlips);
        }
        else
        {
            timeNextRefill = m_TimeNextBlipFilled;

            // After spending, the bar is full once the pending blip lands at m_TimeNextBlipFilled
            // plus one interval per remaining missing blip. Example: max 5, current 3, use 2 gives
            // 5-3-1+2 = 3, so full 1800 s after the pending blip.
            int iRechargeBlips = m_iMaxEnergy - m_iCurrentEnergy - 1 + iNumBlips;
            timeNextRefill = timeNextRefill.AddSeconds(iRechargeBlips * m_iEnergyBlipRechargeTimeSec);
        }
        m_iCurrentEnergy -= iNumBlips;

        Dictionary<string, string> inputInfo = new Dictionary<string, string>();
        inputInfo["EnergyRecharge"] = timeNextRefill.ToString();
        
        // STR_NOTIFICATION_ENERGYRECHARGED
        int randomMessage = UnityEngine.Random.Range(1, 4);
        string stringCode = string.Format ("STR_NOTIFICATION_ENERGYRECHARGED{0}", randomMessage);

        PTNotifications.CreateNotification(Text.Get ("STR_NOTIFICATION_AN_ENERGYRECHARGED_T"), Text.Get ("STR_NOTIFICATION_AN_ENERGYRECHARGED_B"), timeNextRefill, inputInfo, Text.Get (stringCode));

        Log("Current energy " + m_iCurrentEnergy);
        return true;
    }

    public int GetRefillCostGold()
    {
        return m_iRefillCostGold;
    }

    public bool FreeRefillAvailable()
    {
        if (m_iFreeRefillAvailable > 0)
        {
            return true;
        }
        return false;
    }

    public void RefillEnergy(bool bFree = false)
    {
        // Refill energy should stop previous activated auto refill notification
        PTNotifications.CancelLocalNotification("EnergyRecharge", null);

        m_iCurrentEnergy = m_iMaxEnergy;

        if (bFree)
        {
            DebugUtil.Assert(m_iFreeRefillAvailable > 0, "refilling energy for free, when it shouldn't be free any more");      // should not call this for free if not a free refill...
            --m_iFreeRefillAvailable;
        }
        else if (m_iFreeRefillAvailable > 0)
        {
            // A paid refill discards every remaining free refill.
            m_iFreeRefillAvailable = 0;
        }

        Log("Current energy " + m_iCurrentEnergy);
    }

    public void RefillEvent(int iEnergyBefore, string strCause)
    {
        PTGlobalInfoBar.GetInstance().AnimateEnergyRefill();

        Dictionary<string, string> kEventParameters = new Dictionary<string, string>();

        kEventParameters.Add("RefillType", strCause);
        kEventParameters.Add("StaminaBefore", iEnergyBefore.ToString());
        // This reads the post-refill value and also triggers a recalculation.
        kEventParameters.Add("StaminaAfter", GetCurrentEnergy().ToString());
        kEventParameters.Add("GoldAfter", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());

        PTAnalytics.LogEventWithParameters("G_StaminaRefill", kEventParameters);
    }

    // Check current energy and add energy blips if we passed
    // the recharge time
    private void RecalculateEnergy()
    {
        // Energy at or above max is left untouched; the loop only fills up to max, never beyond
        // it.
        if ( m_iCurrentEnergy != m_iMaxEnergy )
        {
            DateTime timeNow = PTServerTime.GetDeviceDateTime();
            // Catches up every blip that fell due while away. Each due time is advanced from the
            // previous one rather than from now, so partly elapsed time carries over to the next
            // blip.
            while( m_TimeNextBlipFilled < timeNow && m_iCurrentEnergy < m_iMaxEnergy )
            {
                ++m_iCurrentEnergy;
                if( m_iCurrentEnergy < m_iMaxEnergy )
                {
                    m_TimeNextBlipFilled = m_TimeNextBlipFilled.AddSeconds( m_iEnergyBlipRechargeTimeSec );
                }
                else
                {
                    // Full again, silently reset and cancel notification for energy.
                    m_TimeNextBlipFilled = timeNow;
                    PTNotifications.CancelLocalNotification("EnergyRecharge", null);
                }
            }
        }

        Log("Current energy " + m_iCurrentEnergy);
    }

    // Save is called after win or lose so LH actions should not change energy amount
    public void Save()
    {
        // Recalculate first so the saved count and due time reflect elapsed time.
        RecalculateEnergy();

        GameData.SaveInt("Energy.LastKnownValue", m_iCurrentEnergy);
        GameData.SaveInt("Energy.FreeRefillAvailable", m_iFreeRefillAvailable);

        // Save the next blip filled time as ticks since 12am January 1st 0001 of the device time.
        // The reason for saving device time rather than server time is that the
        // server time will have already been saved and restored periodically so
        // we'll already be able to work out if server time has been updated by
        // the fact we are closer to the device time than we are to the stored
        // server time.  So device time effectively becomes a unique identifier
        // for server time synchronisation based at the start of the server time
        // requests.
        Log("Current energy " + m_iCurrentEnergy + " " + m_TimeNextBlipFilled.ToString());
        GameData.SaveString("Energy.NextBlipFilledTime", m_TimeNextBlipFilled.Ticks.ToString());
    }

    public void Load()
    {
        m_iMaxEnergy = CalcMaxEnergy();
        // With no saved value the player starts at full max energy.
        m_iCurrentEnergy = GameData.LoadInt("Energy.LastKnownValue", m_iMaxEnergy);
        m_iFreeRefillAvailable = GameData.LoadInt("Energy.FreeRefillAvailable", 0);

        string sBlipFilledTime = GameData.LoadString("Energy.NextBlipFilledTime", String.Empty);
        if (sBlipFilledTime == String.Empty)
        {
            m_TimeNextBlipFilled = PTServerTime.GetDeviceDateTime();
        }
        else
        {
            // Load time saved as ticks and construct date time for later use.
            Int64 numTicks = System.Convert.ToInt64(sBlipFilledTime);
            m_TimeNextBlipFilled = DateTime.FromBinary(numTicks);
            
            // Test if the saved date time is more than the recharge time and if so
            // then limit the restore to that so that we don't get more than a
            // 'full' recharge. Particularly relevant after switching servers.
            DateTime recalcTime = PTServerTime.GetDeviceDateTime().AddSeconds(m_iEnergyBlipRechargeTimeSec);
            // The loaded due time is capped at one interval from now.
            if(m_TimeNextBlipFilled > recalcTime)
            {
                m_TimeNextBlipFilled = recalcTime;
            }
        }

        Log("Current energy " + m_iCurrentEnergy + " Max " + m_iMaxEnergy + " " + m_TimeNextBlipFilled.ToString());
        // recheck if blip need to be refilled
        RecalculateEnergy();
    }

    // Show energy refill dialog
    public void PromptForEnergyRefill()
    {
        if (GameData.GetInstance().GetEnergy().FreeRefillAvailable())
        {
            string strTitleText = Text.Get("STR_OUTOFENERGY").ToUpper();
            string strMessageText = string.Format(Text.Get("STR_OUTOFENERGY_MESSAGE"), Text.Orange(), Text.White());
            UIScreen_Dialog_MessageBoxLarge.GetInstance().Setup(strTitleText, strMessageText, true, true, FreeEnergyOkCallback, null);
            UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxLarge", EUIScreenActivate.ActivateModalDialog);
        }
        else
        {
            DisplayRefillScreen();
        }
    }

    public static void DisplayRefillScreen()
    {
        if (GameData.GetInstance().IsSpecialAgent())
        {
            UIScreenManager.GetInstance().ActivateScreen("SpecialAgentEnergyRefill", EUIScreenActivate.ActivateModalDialog);
        }
        else
        { 
            UIScreenManager.GetInstance().ActivateScreen("EnergyRefill", EUIScreenActivate.ActivateModalDialog);
        }
    }

    // Callbacks
    private void FreeEnergyOkCallback()
    {
        Log("Energy refilled for FREE !");
        // Read before the refill so the analytics event can report both values.
        int iEnergyBefore = GameData.GetInstance().GetEnergy().GetCurrentEnergy();

        GameData.GetInstance().GetEnergy().RefillEnergy(true);  // free = true

        GameData.GetInstance().GetEnergy().RefillEvent(iEnergyBefore, "FreeRefill");
    }
}
