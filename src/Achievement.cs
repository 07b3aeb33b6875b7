/*
 * Holds one achievement's text, point value, display style and two flags (unlocked, and unlock
 * displayed), and saves and loads them through GameData under a key built from the game id.
 * Subclasses add progress tracking and override Reset, Save, Load and PercentComplete, calling the
 * base version first. PTAchievements owns the instances and shows an unlocked one through its
 * dialog with Display. DisplayFinishedCallback then marks whichever achievement PTAchievements
 * reports as on screen. Save also tries to report online, and when that cannot happen it leaves a
 * pending flag on PTAchievements for a later retry.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievement
{

    #region Types

    /// <summary>
    /// Saved as its int value (Invalid 0, Locked 1, Unlocked 2, UnlockedAndDisplayed 3), so
    /// reordering or inserting members changes how existing saves are read.
    /// </summary>
    private enum ESaveState : int
    {
        Invalid = 0,
        Locked,
        Unlocked,
        UnlockedAndDisplayed
    }
	#endregion

    const string c_strHiddenDescription = "This is a hidden Achievement. Unlock it to learn more about it!";

    protected string m_strGameID = string.Empty;
    protected string m_strName = string.Empty;
    protected string m_strDescription = string.Empty;
    protected string m_strUnlockText = string.Empty;
    protected int m_iValue;
    protected bool m_bHidden;
    protected bool m_bUnlocked;
    protected bool m_bUnlockDisplayed;
    protected Dialog_Achievement.Style m_eStyle;
    /// <summary>
    /// How long the dialog is shown; the constructor always overwrites this default with its own
    /// argument.
    /// </summary>
    protected float m_secondsActive = 3.0f;
    protected Texture2D m_texAvatar = null;

	/// <summary>
	/// Shared by all instances: maps a game id to the id used by the online service; filled by
	/// PTAchievements.AddAchievementMapping and read only when reporting online.
	/// </summary>
	public static Dictionary<string,string> s_AchievementMapping = new Dictionary<string, string>();
	
	void Start ()
	{
		sky_static.log+="achieveManager\n";
	}
	
	/// <summary>
	/// bVisible is stored inverted as m_bHidden, and iValue must be positive because it is the
	/// point value that GetRank turns into a rank.
	/// </summary>
	public Achievement( string strGameID, string strName, string strDescription, string strUnlockText, int iValue = 1, bool bVisible = true,
						Dialog_Achievement.Style eStyle = Dialog_Achievement.Style.Achievement,
                        float secondsActive = 3.0f, Texture2D texAvatar = null)
    {
        m_strGameID = strGameID;
        m_strName = strName;
        m_strDescription = strDescription;
        m_strUnlockText = strUnlockText;
        m_eStyle = eStyle;
        m_secondsActive = secondsActive;
        m_texAvatar = texAvatar;
        DebugUtil.Assert(iValue > 0, "Achievement() ERROR value should be > 0");
        m_iValue = iValue;
        m_bHidden = !bVisible;
    }
	
	public Dialog_Achievement.Style GetStyle()
	{
		return m_eStyle;
	}

	public bool IsUnlocked()
	{
		return m_bUnlocked;
	}

	public virtual bool IsIncremental()
	{
		return false;
	}

	public bool HasUnlockBeenDisplayed()
	{
		return m_bUnlockDisplayed;
	}

	public virtual void Reset()
	{
		m_bUnlocked = false;
		m_bUnlockDisplayed = false;
	}

	public string GetId()
	{
		return m_strGameID;
    }

    public string GetName()
    {
        return m_strName;
    }

	public string GetDescription()
	{
	    // The user shouldn't be able to find out about this achievement until it is unlocked
	    if (m_bHidden && !m_bUnlocked)
	    {
	        return c_strHiddenDescription;
	    }

        return m_strDescription;
    }

    public AchievementRank GetRank()
    {
        // Values 1 to 10 give Bronze, 11 to 29 Silver, 30 and above Gold; for example 10 is
        // Bronze, 20 Silver and 50 Gold.
        if (m_iValue >= 11 && m_iValue < 30)
        {
            return AchievementRank.Silver;
        }
        else if (m_iValue >= 30)
        {
            return AchievementRank.Gold;
        }
        return AchievementRank.Bronze;
    }

	public string GetUnlockText()
	{
        return m_strUnlockText;
    }

    public int GetValue()
    {
        return m_iValue;
    }

    public Texture2D GetAvatarTexture()
    {
        return m_texAvatar;
    }

	/// <summary>
	/// Handed to the dialog by Display; it marks the achievement PTAchievements currently holds as
	/// displayed, not a particular instance, so that entry must still be on screen when the
	/// callback runs.
	/// </summary>
	public static void DisplayFinishedCallback()
	{
		Achievement cheevo = PTAchievements.GetInstance().GetDisplayedAchievementUnlock();
		cheevo.m_bUnlockDisplayed = true;
	}
		
	/// <summary>
	/// Uses the dialog held by PTAchievements, so m_Dialog_Achievement must be set before this
	/// call; PTAchievements.Update checks that before calling.
	/// </summary>
	public void Display()
	{
        PTAchievements.GetInstance().m_Dialog_Achievement.Activate(m_strName,
                                                                   m_strUnlockText,
                                                                   DisplayFinishedCallback,
                                                                   m_secondsActive, m_eStyle,
                                                                   m_texAvatar);
    }


    /// <summary>
    /// For example, "Achievement.Achievement_ZSlayer"; subclasses append ".int" or ".float" to this
    /// key for their counters.
    /// </summary>
    protected string GetSaveLoadKey()
    {
        return "Achievement." + m_strGameID;
    }


    public virtual void Save()
    {
        ESaveState eState = ESaveState.Invalid;

        // Displayed is only recorded together with unlocked; a locked achievement is saved as
        // Locked whatever its displayed flag says.
        if (m_bUnlocked && m_bUnlockDisplayed)
        {
            eState = ESaveState.UnlockedAndDisplayed;
        }
        else if (m_bUnlocked)
        {
            eState = ESaveState.Unlocked;
		}
		else
		{
			eState = ESaveState.Locked;
        }
        GameData.SaveInt(GetSaveLoadKey(), (int)eState);
        // Runs on every save, locked or not, so each save also reports or marks a pending online
        // report.
        ReportUnlockedAchievementOnline();
    }

    public virtual void Load()
    {
        // A missing key reads as Locked.
        ESaveState eState = (ESaveState)GameData.LoadInt(GetSaveLoadKey(), (int)ESaveState.Locked);

        // Locked and Invalid leave both flags as they are, so loading does not clear an unlock
        // already held in memory.
        switch (eState)
        {
            case ESaveState.Unlocked:
                {
                    m_bUnlocked = true;
                    break;
                }
            case ESaveState.UnlockedAndDisplayed:
                {
                    m_bUnlocked = true;
                    m_bUnlockDisplayed = true;
                    break;
                }
        }
    }

    /// <summary>
    /// The base version is all or nothing; the counter subclasses return partial progress.
    /// </summary>
    public virtual float PercentComplete()
    {
        if (m_bUnlocked)
        {
            return 100.0f;
        }
        return 0.0f;
    }


    /// <summary>
    /// Reports only when the internet is reachable and the local login flag is true; otherwise it
    /// sets the shared pending flag so PTAchievements can call SynchroniseOnline later. A game id
    /// missing from s_AchievementMapping is logged as an error.
    /// </summary>
    public void ReportUnlockedAchievementOnline()
    {
        bool connectedAndLoggedInOnline = false;

		if (PTInternet.IsConnected() && connectedAndLoggedInOnline)
        {
			string ID = string.Empty;
						
			if (s_AchievementMapping.TryGetValue(m_strGameID, out ID))
			{
				Debug.Log("Achievement.ReportOnline() - achievementID " + ID + " " + PercentComplete() + "%");
			}
			else {
				Debug.LogError("Achievement.ReportOnline() - could not find achievementID for " + m_strName);
			}
            
        }
        else
        {
            PTAchievements.GetInstance().m_bPendingOnlineNotifications = true;
        }
    }
}
