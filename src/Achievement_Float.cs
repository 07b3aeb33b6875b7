/*
 * Float version of the counter achievement: a target of zero or more is reached from below, a
 * negative one from above, and the counter is saved under the base key plus ".float".
 */
using UnityEngine;

public class Achievement_Float : Achievement
{
    float m_fTarget;		// Positive or Negative! (+ve means count upwards, -ve means count downwards)
    float m_fCounter;
    public Achievement_Float(string strGameID, string strName, string strDescription, string strUnlockText, int iValue,
                             bool bVisible, float fTarget, float fCounter = 0.0f)
						: base(strGameID, strName, strDescription, strUnlockText, iValue, bVisible)
    {
        m_fTarget = fTarget;
        m_fCounter = fCounter;
        CheckCount();
    }

    public override void Reset()
    {
        base.Reset();
        m_fCounter = 0.0f;
    }

    public void Increment(float fIncrement)
    {
        m_fCounter += fIncrement;
        CheckCount();
    }

    private void CheckCount()
    {
        // [a] 'Upward' counter
        if ((m_fTarget >= 0 && m_fCounter >= m_fTarget) ||

                // [b] 'Downward' counter
            (m_fTarget < 0 && m_fCounter <= m_fTarget))
        {
            m_bUnlocked = true;
            // This reports online as soon as the target is met, on every call that finds it met,
            // rather than waiting for Save.
            ReportUnlockedAchievementOnline();
        }
    }

    public override void Save()
    {
        base.Save();
        GameData.SaveFloat(GetSaveLoadKey() + ".float", m_fCounter);
    }

    public override void Load()
    {
        base.Load();
        m_fCounter = GameData.LoadFloat(GetSaveLoadKey() + ".float", 0.0f);
    }

    public override float PercentComplete()
    {
        if (m_bUnlocked)
        {
            return 100.0f;
        }
        // For example, counter 1.5 against target 6 gives 25.
        float fComplete = (m_fCounter / m_fTarget) * 100.0f;
        return Mathf.Max(0.0f, fComplete);
    }
}
