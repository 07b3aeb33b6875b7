/*
 * Drives one upgrade row on the weapon-details screen. SetUpgrade binds a
 * GameDataStoreUpgradeItem, and Refresh turns that item's level, maxed state, selection and
 * pending delivery into the button text, sprites, enable state and a segmented bar. Selection is
 * read from UIScreen_WeaponDetails on every Refresh, so the row only shows a selection change
 * after it is refreshed again. While a delivery is pending, Update calls Refresh every frame.
 * Presses are handed back to the details screen together with this row's item.
 */
using UnityEngine;

public class FrontEndUpgradeButton : MonoBehaviour
{
    private const string c_DefaultButtonBoxSprite = "PurpleButtonBox";
    private const string c_SelectedButtonBoxSprite = "PurpleSelectedButton";
    private const string c_DisabledButtonBoxSprite = "PurpleCurrencyButton";
    private const string c_OrangeTextCol = "[FAA314]";

    public UISegmentedProgressBar m_UpgradeBar;
    public UISprite m_UpgradeBarBG;
    public GameObject m_UpgradeBarPanel;
    public GameObject m_DeliveryBarPanel;
    public UILabel m_DeliveryTimer;

    public UIScreenButton m_Button;
    public UISprite m_ButtonBox;
    public UILabel m_ButtonText;
    public string m_strTextIDNormal;
    public string m_strTextIDMaxed;

    private GameDataStoreUpgradeItem m_Upgrade;

    private Color m_DefaultBarBGCol;
    private Color m_SelectedBarBGCol = Color.white;

    private bool m_bAwaitingDelivery = false;

    private void Awake()
    {
        // Captures the bar background's scene colour before any Refresh overwrites it, so an
        // unselected row can be restored to it.
        m_DefaultBarBGCol = m_UpgradeBarBG.color;
    }

    public void SetUpgrade(GameDataStoreUpgradeItem upgrade)
    {
        m_Upgrade = upgrade;
    }

    public void Update()
    {
        // Polls only while Refresh has recorded a pending delivery. Refresh clears that flag once
        // the item reports delivered, so the relayout call below fires on the frame the delivery
        // lands, and polling stops on the next frame.
        if (m_bAwaitingDelivery && m_Upgrade != null)
        {
            Refresh();

            if (!m_Upgrade.IsAwaitingDelivery())
                UIScreen_WeaponDetails.GetInstance().RefreshLayout();
        }
    }

    public void Refresh()
    {
        if (m_Upgrade == null)
        {
            // With no upgrade bound, the row shows a disabled placeholder with an empty
            // one-segment bar and stops any delivery polling.
            m_ButtonText.text = "(NOT FOUND)";
            m_Button.isEnabled = false;
            m_UpgradeBarBG.color = m_DefaultBarBGCol;
            m_ButtonBox.spriteName = c_DefaultButtonBoxSprite;
            m_UpgradeBar.numSegments = 1;
            m_UpgradeBar.fillAmount = 0;
            m_bAwaitingDelivery = false;
            m_UpgradeBarPanel.SetActive(true);
            m_DeliveryBarPanel.SetActive(false);
        }
        else
        {
            // CheckIfDelivered runs only while a delivery is, or was, pending. Its result is
            // cached in m_bAwaitingDelivery so Update knows whether to keep polling.
            if (m_bAwaitingDelivery || m_Upgrade.IsAwaitingDelivery())
            {
                m_Upgrade.CheckIfDelivered();
                m_bAwaitingDelivery = m_Upgrade.IsAwaitingDelivery();
            }

            bool bIsSelected = UIScreen_WeaponDetails.GetInstance().GetSelectedUpgrade() == m_Upgrade;
            // Maxed means the current level has reached the level count, for example level 5 of 5.
            // A maxed row shows the maxed text and the disabled sprite, and its button is off
            // whatever the selection.
            bool bIsMaxed = m_Upgrade.GetCurrentLevel() >= m_Upgrade.GetNumLevels();
            bool bIsAwaitingDelivery = m_Upgrade.IsAwaitingDelivery();

            // Exactly one of the level bar and the delivery timer panel is visible.
            m_UpgradeBarPanel.SetActive(!bIsAwaitingDelivery);
            m_DeliveryBarPanel.SetActive(bIsAwaitingDelivery);

            m_ButtonText.text = bIsMaxed ? Text.Get(m_strTextIDMaxed) : Text.Get(m_strTextIDNormal);
            m_UpgradeBarBG.color = bIsSelected ? m_SelectedBarBGCol : m_DefaultBarBGCol;
            m_ButtonBox.spriteName = bIsMaxed ? c_DisabledButtonBoxSprite : (bIsSelected ? c_SelectedButtonBoxSprite : c_DefaultButtonBoxSprite);
            m_Button.isEnabled = bIsMaxed ? false : true;
            m_UpgradeBar.numSegments = m_Upgrade.GetNumLevels();
            if ( bIsAwaitingDelivery )
            {
                m_DeliveryTimer.text = m_Upgrade.GetDeliveryTimerText();
                // During a delivery the bar shows only the levels already owned, with no
                // highlighted preview segment.
                m_UpgradeBar.focusLastLitSegment = false;
                m_UpgradeBar.fillAmount = m_Upgrade.GetCurrentLevel();
            }
            else
            {
                // A selected row that is not maxed lights one extra segment as a preview of the
                // next level. Level 2 of 5 fills 3 segments with the last one focused; otherwise
                // it fills 2.
                bool bIsUpgrading = bIsSelected && !bIsMaxed;
                m_UpgradeBar.focusLastLitSegment = bIsUpgrading;
                m_UpgradeBar.fillAmount = m_Upgrade.GetCurrentLevel() + (m_UpgradeBar.focusLastLitSegment ? 1 : 0);
            }
        }
    }

    public void UpgradeButtonPressed()
    {
        UIScreen_WeaponDetails.GetInstance().UpgradeButtonPressed(m_Upgrade);
    }

    public GameDataStoreUpgradeItem GetUpgrade()
    {
        return m_Upgrade;
    }

}
