using UnityEngine;

// One row of the player profile's stats table: the stat's name, its value and a tick once it is complete

public class PTPlayerProfileStatsRow : MonoBehaviour
{
    public UILabel m_NameLabel;
    public UILabel m_ValueLabel;
    public GameObject m_CompletedIcon;
    public UISprite m_RowBG;
    public Color m_NormalRowColor = Color.white;
    public Color m_AltRowColor = Color.white;

    public void Show(GameDataPlayerStat stat, bool bEvenRow)
    {
        m_NameLabel.text = stat.strName;
        m_ValueLabel.text = stat.strValue;
        m_ValueLabel.color = stat.bCompleted ? Text.ColorGreen : Color.white;

        NGUITools.SetActive(m_CompletedIcon, stat.bCompleted);

        m_RowBG.color = bEvenRow ? m_AltRowColor : m_NormalRowColor;
    }
}
