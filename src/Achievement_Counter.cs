/*
 * Achievement that unlocks when an integer counter reaches a target, counting up for a target of
 * zero or more and down for a negative target. The constructor and Increment both re-check the
 * target, and the counter is saved under the base key plus ".int".
 */
using UnityEngine;

public class Achievement_Counter : Achievement
{
    int m_iCountTarget;		// Positive or Negative! (+ve means count upwards, -ve means count downwards)
    int m_iCounter;
    public Achievement_Counter(string strGameID, string strName, string strDescription, string strUnlockText, int iValue,
                               bool bVisible, int iCountTarget, int iCount = 0)
				    : base(strGameID, strName, strDescription, strUnlockText, iValue, bVisible)
    {
        m_iCountTarget = iCountTarget;
        m_iCounter = iCount;
        // A starting count that already meets the target unlocks at construction, and
        // PTAchievements.Add then queues it for display.
        CheckCount();
    }

    public override void Reset()
    {
        base.Reset();
        // Resets to zero, not to the starting count given to the constructor.
        m_iCounter = 0;
    }

    public override bool IsIncremental()
    {
        return true;
    }

    public void Increment(int iIncrement = 1)
    {
        m_iCounter += iIncrement;
        CheckCount();
    }

    private bool IsCountFulfilled()
    {
        // [a] 'Upward' counter
        if ((m_iCountTarget >= 0 && m_iCounter >= m_iCountTarget) ||

            // [b] 'Downward' counter
            (m_iCountTarget < 0 && m_iCounter <= m_iCountTarget))
        {
            return true;
        }
        return false;
    }

    private void CheckCount()
    {
        if (IsCountFulfilled())
        {
            m_bUnlocked = true;
        }
    }

    public override void Save()
    {
        base.Save();
        GameData.SaveInt(GetSaveLoadKey() + ".int", m_iCounter);
    }

    public override void Load()
    {
        base.Load();
        m_iCounter = GameData.LoadInt(GetSaveLoadKey() + ".int", 0);
    }

    public override float PercentComplete()
    {
        if (m_bUnlocked)
        {
            return 100.0f;
        }
        // Counter 25 with target 100 gives 25; counter -5 with target -20 also gives 25; a counter
        // on the wrong side of zero gives a negative result, which is clamped to 0.
        float fcomplete = ((float)m_iCounter / (float)m_iCountTarget) * 100.0f;
        
        return Mathf.Max(0.0f, fcomplete);
    }
}
