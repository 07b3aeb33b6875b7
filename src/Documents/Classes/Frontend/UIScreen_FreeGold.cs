/*
 * Sets up a free-gold screen with two shop panels. The first entry in m_PanelList becomes a
 * Facebook button and the second becomes an ad-video button. Back and energy-refill presses are
 * sent to the screen manager and the energy system.
 */
using UnityEngine;

public class UIScreen_FreeGold : UIScreen_PanelBase
{
    public string m_Currency = string.Empty;

    /// <summary>
    /// Needs at least two entries in m_PanelList, each carrying a ShopPanel component.
    /// </summary>
    public override void InitPanels()
    {
        string facebook = "Facebook";
        string Movie = "Play_Movie";

        ShopPanel facebookPanel = m_PanelList[0].GetComponent<ShopPanel>();
        facebookPanel.SetAsNewScreenButton(Text.Get("STR_SHOP_PANEL_FACEBOOK"), facebook, string.Empty);
        facebookPanel.SetFBStuffActive();
        NGUITools.SetActive(m_PanelList[0], true);

        ShopPanel moviePanel = m_PanelList[1].GetComponent<ShopPanel>();
        moviePanel.SetAsNewScreenButton(Text.Get("STR_SHOP_PANEL_VUNGLEVIDEO"), Movie, string.Empty);
        moviePanel.SetAdStuffActive();
        NGUITools.SetActive(m_PanelList[1], true);
    }

    /// <summary>
    /// Button names not matched here are ignored.
    /// </summary>
    public override void ButtonPressed(string strButton)
    {
        if (strButton == "Back" || strButton == "HWBack")
        {
            m_ScreenManager.Back();
        }
        else if (strButton == "EnergyRefill")
        {
            Energy.DisplayRefillScreen();
        }
    }
}
