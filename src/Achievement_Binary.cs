/*
 * Achievement that is either locked or unlocked; Unlock switches it once and reports online only
 * on the first call.
 */
using UnityEngine;

public class Achievement_Binary : Achievement
{

    public Achievement_Binary(string strGameID, string strName, string strDescription, string strUnlockText, int iValue = 1, bool bVisible = true)
        : base(strGameID, strName, strDescription, strUnlockText, iValue, bVisible)
    {
    }

    public void Unlock()
    {
        if (!m_bUnlocked)
        {
            m_bUnlocked = true;
            ReportUnlockedAchievementOnline();
        }
    }
}
