/*
 * Builds the mod-point shop screen from ModPriceData.xml. InitPanels sets m_NumPanels to the
 * number of Item nodes and calls Start. It then reads m_PanelList, so Start must run first. Each
 * parsed item fills the next ShopPanel with title, texture, mod amount, gold cost and optional
 * discount text, and activates that panel. ButtonPressed handles back and energy refill, and
 * OnApplicationPause passes suspend and resume to PTInAppPurchasing.
 */
using System.IO;
using System.Text;
using UnityEngine;
using RedBlueGames.StringUtils;

public class UIScreen_CurrencyModShop : UIScreen_PanelBase
{
    public string[] m_strTexture;
    public string[] m_strTitle;
    public string[] m_strNumber;
    public string[] m_strCost;
    public string[] m_DiscountPercentageID;
    public string m_Currency = string.Empty;

    /// <summary>
    /// Unity passes true when the app goes to the background and false when it returns.
    /// </summary>
    public void OnApplicationPause(bool bPauseState)
    {
        if (!bPauseState)
        {
            PTInAppPurchasing.OnAppResume();
        }
        else
        {
            PTInAppPurchasing.OnAppSuspend();
        }
    }

    public override void InitPanels()
    {
        PTXmlDocument doc = new PTXmlDocument();
        try
        {
            doc.Load(new StringReader(FileUtility.LoadFileAsString("ModPriceData.xml")));
        }
        catch
        {
            Debug.Log("Load ModPriceData.xml Failed!");
        }

        PTXmlNode rootnode = doc.SelectSingleNode("ModPriceData");
        PTXmlNodeList itemnodes = rootnode.SelectNodes("Item");
        // The panel count includes every Item node, even ones skipped below for bad numbers.
        m_NumPanels = itemnodes.Count;
        Start();
        int i = 0;

        foreach (PTXmlNode itemnode in rootnode.SelectNodes("Item"))
        {

            string title = XmlUtil.GetString(itemnode, "Title", "[null]");
            string texturename = XmlUtil.GetString(itemnode, "Texture", "[null]");
            string discount = XmlUtil.GetString(itemnode, "Discount", "[null]");
            int Number = 0;
            int Cost = 0;
            try
            {
                Number = int.Parse(XmlUtil.GetString(itemnode, "Number", "[null]"));
                Cost = int.Parse(XmlUtil.GetString(itemnode, "Cost", "[null]"));
            }
            catch
            {
                // A skipped item does not advance i, so the next valid item takes its panel slot.
                // Panels past the last valid item are not activated here.
                continue;
            }

            ShopPanel m_ShopPanel = m_PanelList[i].GetComponent<ShopPanel>();
            string strTexture = texturename;
            string strTitle = title;
            // For example, Number 50 and Cost 20 give ":MOD:50" and "20:GOLD:".
            string strNumber = ":MOD:" + Number;
            string strCost = Cost + ":GOLD:";
            // An empty Discount passes null, so the panel gets no discount text. Any other value
            // is resolved through Text.Get.
            string m_DiscountText = discount == string.Empty ? null : Text.Get(discount);
            m_ShopPanel.SetAsPurchaseItem(strTitle, strNumber, strCost, strTexture, null, m_DiscountText, null, 0);
            NGUITools.SetActive(m_PanelList[i], true);
            i++;

        }

    }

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
