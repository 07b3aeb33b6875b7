/*
 * Fills one shop entry's widgets from strings and keeps its in-app purchase id. PurchasePressed
 * later passes that id to the Android purchase call and uses it to record the current item in
 * Sky_setting. SetAsPurchaseItem therefore has to run before a purchase so the id is set. Exit
 * swaps the entry's texture back to a placeholder loaded from Resources.
 */
using UnityEngine;

public class MiniShopPanel : MonoBehaviour
{
    public UITexture m_Sprite;
    public UILabel m_Title;
    public UILabel m_Number;
    public UILabel m_Price;
    public GameObject m_MainButton;
    public GameObject m_RoundSticker;
    public GameObject m_SpecialAgentRibbon;
    public UILabel m_StickerPercentage;
    public GameObject m_DoubleStamp;

    private string m_GameIAPID;

    public void SetAsPurchaseItem(bool bStoreReachable, string strTitle, string strNumber, string strCost, string strTexture, string strGameIAPID, string strPercentage = null)
    {
        string unavailableMessage = Text.Get("STR_SHOP_ITEMUNAVAILABLE");

        if (strNumber != null && m_DoubleStamp != null)
        {
            // The stamp is shown when the number text contains GOLD or COIN and the matching
            // double setting equals 2. The stamp is left as it was when either the number or the
            // stamp is null.
            if (strNumber.Contains("GOLD") && Sky_setting.buy_gold_double == 2)//二倍金币翻倍
            {
                m_DoubleStamp.SetActive(true);
            }
            else if (strNumber.Contains("COIN") && Sky_setting.buy_coin_double == 2)//二倍币翻倍
            {
                m_DoubleStamp.SetActive(true);
            }
            else
            {
                m_DoubleStamp.SetActive(false);
            }
        }

        if (m_Title != null && strTitle != null)
        {
            // A null title leaves the existing text. When the store is unreachable, both the title
            // and the price show the unavailable message.
            m_Title.text = (bStoreReachable) ? strTitle : unavailableMessage;
        }

        if (m_Number != null)
        {
            if (strNumber != null)
            {
                m_Number.text = strNumber;
            }
            else
            {
                // Without a number the label is hidden rather than cleared; this method never
                // re-activates it.
                m_Number.gameObject.SetActive(false);
            }
        }

        if (m_Price != null)
        {
            m_Price.text = (bStoreReachable) ? strCost : unavailableMessage;
            m_Price.enabled = true;
        }

        if (strTexture != null && m_Sprite != null)
        {
            // Resources.Load returns null for a path it cannot find, so the sprite then gets no
            // texture rather than the call throwing.
            Texture texture = Resources.Load(strTexture) as Texture;
            m_Sprite.mainTexture = texture;
        }

        m_GameIAPID = strGameIAPID;

        if (m_RoundSticker != null)
        {
            // The sticker appears only when both the percentage label and a percentage string
            // exist, so leaving the optional argument at null hides it.
            if (m_StickerPercentage != null && strPercentage != null)
            {
                m_RoundSticker.SetActive(true);
                m_StickerPercentage.text = strPercentage;
            }
            else
            {
                m_RoundSticker.SetActive(false);
            }
        }
        // Always hidden here, and used without a null check, so this field has to be assigned.
        m_SpecialAgentRibbon.SetActive(false);
    }

    public virtual void PurchasePressed()
    {
        AndroidInterface.Instance.AndroiaStartPurchase(m_GameIAPID);//具体的购买物品
        IAPItem x = PTInAppPurchasing.GetIAPItem(m_GameIAPID);
        Sky_setting.iapItem = x;//当前购买物品赋值给指定位置
    }

    public void Exit()
    {
        m_Sprite.mainTexture = Resources.Load("CurrencyShopPlaceholder") as Texture;
    }

    
}
