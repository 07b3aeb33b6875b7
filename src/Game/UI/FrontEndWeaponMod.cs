/*
 * Shows one weapon-mod stat row. Init binds a WeaponModStat, hides the row when the stat is null,
 * and picks the localized label and the icon from the stat type. Refresh then draws the points
 * bar, the percentage text and the plus button, either for the current state or, when selected, as
 * a preview of one more point. Presses are forwarded to UIScreen_WeaponDetails with this row.
 * AddPoint changes the bound stat directly, so a Refresh is needed afterwards to show the new
 * value.
 */
using UnityEngine;

public class FrontEndWeaponMod : MonoBehaviour
{
    public GameObject m_RowRoot;
    public UILabel m_Value;
    public UILabel m_Label;
    public UISprite m_Icon;
    public UISprite m_PlusButtonSprite;
    public UIScreenButton m_PlusButton;
    public UISegmentedProgressBar m_Bar;

    private WeaponModStat m_ModStat;
    /// <summary>
    /// Set by each Refresh. It is true once the stat's points reach its maximum, which also
    /// disables the plus button.
    /// </summary>
    public bool m_IsMax;

    public void Init(WeaponModStat modStat)
    {
        m_ModStat = modStat;
        if (modStat == null)
        {
            NGUITools.SetActive(m_RowRoot, false);
        }
        else
        {
            NGUITools.SetActive(m_RowRoot, true);
            // The label key is built from the enum name in upper case, so HeadShotDamage gives
            // STR_WEAPONMOD_HEADSHOTDAMAGE.
            m_Label.text = Text.Get("STR_WEAPONMOD_" + m_ModStat.eType.ToString().ToUpper());
            switch (m_ModStat.eType)
            {
                case EWeaponModStatType.Damage:
                    m_Icon.spriteName = "WeaponUpgradeStat_Damage";
                    break;
                case EWeaponModStatType.HeadShotDamage:
                    m_Icon.spriteName = "WeaponUpgradeStat_Headshot";
                    break;
                case EWeaponModStatType.Reload:
                    m_Icon.spriteName = "WeaponUpgradeStat_Reload";
                    break;
                case EWeaponModStatType.ComboExtend:
                    m_Icon.spriteName = "WeaponUpgradeStat_ComboExtend";
                    break;
                // Any other stat type reuses the damage icon.
                default:
                    m_Icon.spriteName = "WeaponUpgradeStat_Damage";
                    break;
            }

            Refresh(false); // Not selected
        }
    }

    /// <summary>
    /// Needs a bound stat, so it must not be called on a row that Init hid.
    /// </summary>
    public void Refresh(bool bIsSelected = false)
    {
        // The selected state previews the next point. With 3 of 10 points at 2.5 each, the bar
        // fills 4 segments with the last one focused and the value reads +10.0% in green.
        // Unselected, it shows 3 segments and +7.5% in white.
        if (bIsSelected)
        {
            m_Bar.numSegments = m_ModStat.iMaxPoints;
            m_Bar.fillAmount = m_ModStat.iPoints + 1;
            m_Bar.focusLastLitSegment = true;
            m_Value.text = GetPercentageString(m_ModStat, true);
            m_Value.color = Text.ColorGreen;
            m_PlusButtonSprite.spriteName = "PurpleSelectedButton";
        }
        else
        {
            m_Bar.numSegments = m_ModStat.iMaxPoints;
            m_Bar.fillAmount = m_ModStat.iPoints;
            m_Bar.focusLastLitSegment = false;
            m_Value.text = GetPercentageString(m_ModStat, false);
            m_Value.color = Color.white;
            m_PlusButtonSprite.spriteName = "PurpleCurrencyButton";
        }

        // The plus button stays enabled while points are below the maximum, and m_IsMax mirrors
        // that: a stat at 10 of 10 is maxed and its button is disabled.
        m_PlusButton.isEnabled = m_ModStat.iPoints < m_ModStat.iMaxPoints;
        m_IsMax = !m_PlusButton.isEnabled;
    }

    public void PlusButtonPressed()
    {
        UIScreen_WeaponDetails.GetInstance().OnWeaponModButtonPressed(this);
    }

    private string GetPercentageString(WeaponModStat stat, bool bNextPoint = false)
    {
        // The value comes from the bound m_ModStat: its points, plus one when bNextPoint is set,
        // times the per-point percentage, formatted with one decimal place.
        int iPoints = bNextPoint ? m_ModStat.iPoints + 1 : m_ModStat.iPoints;
        float fVal = iPoints * m_ModStat.fPercentPerPoint;
        return string.Format("+{0:0.0}%", fVal);
    }

    public string GetInfoString()
    {
        if (m_ModStat == null)
            return string.Empty;

        return Text.Get("STR_WEAPONMOD_INFO_" + m_ModStat.eType.ToString().ToUpper());
    }

    public string GetUpgradeDescString()
    {
        if (m_ModStat == null)
            return string.Empty;

        // Describes the gain from a single point; for example, 2.5 per point gives +2.5% followed
        // by the localized stat name.
        float fVal = m_ModStat.fPercentPerPoint;
        return string.Format("+{0:0.0}% {1}", fVal, Text.Get("STR_WEAPONMOD_" + m_ModStat.eType.ToString().ToUpper()));
    }

    public void AddPoint()
    {
        // Clamped at the maximum, so a call at 10 of 10 leaves the stat unchanged. It does not
        // redraw the row.
        if (m_ModStat != null)
            m_ModStat.iPoints = Mathf.Min(m_ModStat.iPoints + 1, m_ModStat.iMaxPoints);
    }

    public int GetTotalLevel()
    {
        // Unlike the getters around it, this one needs a bound stat.
        return m_ModStat.iMaxPoints;
    }

    public int GetModLevel()
    {
        if (m_ModStat != null)
            return m_ModStat.iPoints;

        return 0;
    }

    public EWeaponModStatType GetModType()
    {
        if (m_ModStat != null)
            return m_ModStat.eType;

        // When no stat is bound, the Count member is returned, so callers can tell an empty row
        // from a real stat type.
        return EWeaponModStatType.Count;
    }
}
