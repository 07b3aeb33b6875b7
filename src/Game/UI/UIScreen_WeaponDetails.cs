/*
 * Drives one weapon's detail screen in the armoury. SetWeapon or DoPreviewWeapon picks the weapon
 * and an EWeaponDetailsView, and RefreshLayout rebuilds every panel from that weapon, the view and
 * the selected upgrade or mod. Button handlers change the view or start a purchase. Purchases and
 * hurried deliveries wait in m_PendingItem and m_eCurrentCurrency until a yes/no message box calls
 * back, and each callback checks the item's state again before spending. Process polls running
 * deliveries every frame and refreshes the layout while any are under way.
 */
using System.Collections.Generic;
using UnityEngine;

// One weapon of the armoury: its model and stats, buying it (preview), hurrying its delivery, equipping it,
// and its upgrades (body, clip, sights) and mods.
public class UIScreen_WeaponDetails : UIScreen
{
    // weapon
    public UISprite m_WeaponSprite;
    public UILabel m_WeaponName;
    public UILabel m_WeaponDesc;
    public FrontEndWeaponRenderToTexture m_WeaponRTT;

    // stats, indexed by EWeaponStat
    public FrontEndWeaponStat[] m_aStats;
    public UILabel m_BasePower;
    public UILabel m_MaxPower;
    public UISegmentedProgressBar m_PowerBar;

    // locked (preview of a weapon that can't be bought yet)
    public GameObject m_LockedPanel;
    public UILabel m_LockedMessage;

    // owned: equip, upgrades and mods
    public GameObject m_OwnedPanel;
    public GameObject m_EquipButton;
    public GameObject m_EquippedText;
    public FrontEndUpgradeButton[] m_UpgradeButtons;
    public UILabel m_UpgradeDesc;
    public FrontEndWeaponModsButton m_ModsButton;

    // buying the weapon (preview) or the selected upgrade
    public GameObject m_BuyPanel;
    public GameObject m_BuyButtonSingle;
    public GameObject m_BuyButton1;
    public GameObject m_BuyButton2;
    public UICurrencyValue m_CurrencySingle;
    public UICurrencyValue m_Currency1;
    public UICurrencyValue m_Currency2;

    // delivery of the weapon or the selected upgrade
    public GameObject m_DeliveryPanel;
    public GameObject m_DeliverNowButton;
    public UILabel m_DeliveryTimer;
    public UICurrencyValue m_CurrencyDelivery;

    // mods
    public GameObject m_ModsPanel;
    public FrontEndWeaponMod[] m_WeaponMods;
    public UILabel m_ModInfo;
    public UILabel m_ModDesc;
    public UILabel m_ModPoints;
    public GameObject m_ModBuyButton;
    public UICurrencyValue m_ModCost;

    // the mission requirement that sent the player here
    public GameObject m_RecommendationPanel;
    public UILabel m_RecommendationText;
    public UISprite m_RecommendationIcon;

    /// <summary>
    /// This fixed order is shared by the upgrade buttons, the three upgrade views (BodyUpgrade plus
    /// index) and the model's upgrade levels, so reordering it breaks all three mappings.
    /// </summary>
    private static readonly string[] s_aUpgradeIDs = { "Body", "Clip", "Sights" };

    /// <summary>
    /// Set by Init, so GetInstance returns null until Init has run.
    /// </summary>
    private static UIScreen_WeaponDetails s_Instance = null;

    private GameDataStoreWeaponItem m_Weapon;
    /// <summary>
    /// Only SetView, Exit and the weapon-purchase confirm flow write this; RefreshLayout reads it
    /// to decide which panels show.
    /// </summary>
    private EWeaponDetailsView m_eView = EWeaponDetailsView.NoSelection;
    /// <summary>
    /// The view to go back to when a weapon purchase confirmation ends, either through the dialog
    /// or by leaving the screen.
    /// </summary>
    private EWeaponDetailsView m_eViewBeforeConfirm = EWeaponDetailsView.NoSelection;
    /// <summary>
    /// May be null; it is shown only when it matches the weapon's class and is not a perk.
    /// </summary>
    private GameDataWeaponRequirement m_Requirement;
    private GameDataStoreUpgradeItem m_SelectedUpgrade;
    private FrontEndWeaponMod m_SelectedMod;
    /// <summary>
    /// The loaded 3D model seen through m_WeaponRTT; it is released on Exit and before every
    /// reload.
    /// </summary>
    private FrontEndWeaponModel m_WeaponModel;

    // the purchase or delivery waiting for the player's yes
    private GameDataStoreItem m_PendingItem;
    /// <summary>
    /// The callbacks price and charge in this currency, not in whichever currency the buttons show
    /// later.
    /// </summary>
    private ECurrencyType m_eCurrentCurrency;
    /// <summary>
    /// The weapon select panel that started the purchase, refreshed after the dialog; it is null
    /// when the purchase started on this screen.
    /// </summary>
    private FrontEndWeaponPanel m_PurchasePanel;

    public override void Init()
    {
        s_Instance = this;
    }

    public static UIScreen_WeaponDetails GetInstance()
    {
        return s_Instance;
    }

    public override void Enter()
    {
        // The model is loaded first, so the last step of RefreshLayout has a model to apply
        // upgrade levels to.
        SetupWeaponModel();
        RefreshLayout();
    }

    public override void Exit()
    {
        ReleaseWeaponModel();
        if (m_WeaponRTT != null)
            m_WeaponRTT.gameObject.SetActive(false);

        // Leaving during a confirmation restores the earlier view, so a later Enter does not show
        // a stale purchase question.
        if (m_eView == EWeaponDetailsView.ConfirmWeaponPurchase)
            m_eView = m_eViewBeforeConfirm;
    }

    public override void Process(float fTimeStep)
    {
        // There is nothing to poll until SetWeapon has chosen a weapon.
        if (m_Weapon == null)
            return;

        // follow the deliveries on their timers
        bool bDelivering = false;
        // CheckIfDelivered runs only on items still awaiting delivery. Any such item, whether it
        // arrives this frame or not, triggers a refresh so the timer text keeps ticking.
        if (m_Weapon.IsAwaitingDelivery())
        {
            m_Weapon.CheckIfDelivered();
            bDelivering = true;
        }
        foreach (string strID in s_aUpgradeIDs)
        {
            GameDataStoreUpgradeItem upgrade = m_Weapon.GetUpgrade(strID);
            if (upgrade != null && upgrade.IsAwaitingDelivery())
            {
                upgrade.CheckIfDelivered();
                bDelivering = true;
            }
        }

        if (bDelivering)
        {
            RefreshLayout();
            // The armoury list refreshes every frame that something is delivering, except while
            // the weapon itself is still on its way.
            if (!m_Weapon.IsAwaitingDelivery())
                RefreshWeaponSelect();
        }
    }

    public override void ButtonPressed(string strButton)
    {
        if (strButton == "Back" || strButton == "HWBack")
        {
            m_ScreenManager.Back();
        }
        else if (strButton == "GotoShop")
        {
            m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.Normal);
        }
        else if (strButton == "EnergyRefill")
        {
            Energy.DisplayRefillScreen();
        }
    }

    // Chooses the weapon shown, the upgrade selected on entry, and the requirement that sent the player here
    public void SetWeapon(GameDataStoreWeaponItem wpn, EWeaponDetailsView eView, GameDataWeaponRequirement requirement)
    {
        // Compared before m_Weapon is overwritten, so the 3D model is reloaded only when the
        // weapon actually changes.
        bool bNewWeapon = (wpn != m_Weapon);

        m_Weapon = wpn;
        m_Requirement = requirement;
        // Any earlier upgrade or mod selection is cleared, even when the same weapon is set again.
        m_SelectedMod = null;
        m_SelectedUpgrade = null;

        // With a null weapon the view is left as it was, and RefreshLayout and Process then do
        // nothing.
        if (m_Weapon == null)
            return;

        m_Weapon.CalcUpgradedStats();

        // Button i shows upgrade s_aUpgradeIDs[i], and any button past the three IDs gets null.
        for (int i = 0; i < m_UpgradeButtons.Length; ++i)
        {
            if (m_UpgradeButtons[i] != null)
                m_UpgradeButtons[i].SetUpgrade(i < s_aUpgradeIDs.Length ? m_Weapon.GetUpgrade(s_aUpgradeIDs[i]) : null);
        }

        List<WeaponModStat> modStats = m_Weapon.GetModStats();
        // Mod slot i gets the weapon's i-th mod stat, or null when the weapon has fewer mods than
        // slots: with 5 slots and 3 mods, slots 3 and 4 get null.
        for (int i = 0; i < m_WeaponMods.Length; ++i)
        {
            if (m_WeaponMods[i] != null)
                m_WeaponMods[i].Init(i < modStats.Count ? modStats[i] : null);
        }

        // SetView may downgrade the requested view; for example, an upgrade view on a weapon that
        // isn't owned becomes NoSelection.
        SetView(eView);

        // While the screen is inactive the model is not loaded here and is left for Enter.
        if (bNewWeapon && m_eState != EUIScreenState.Inactive)
            SetupWeaponModel();
    }

    public GameDataStoreWeaponItem GetSelectedWeapon()
    {
        return m_Weapon;
    }

    public GameDataStoreUpgradeItem GetSelectedUpgrade()
    {
        return m_SelectedUpgrade;
    }

    // Shows a weapon the player doesn't own yet, with what it can become and its price
    public void DoPreviewWeapon(GameDataStoreWeaponItem wpn, bool bSelectWeaponClass)
    {
        // An owned weapon has no preview, so it opens with nothing selected.
        SetWeapon(wpn, wpn.IsOwned() ? EWeaponDetailsView.NoSelection : EWeaponDetailsView.PreviewWeapon, null);

        // the armoury behind this screen shows the weapon's class
        if (bSelectWeaponClass && UIScreen_WeaponSelect.GetInstance() != null)
            UIScreen_WeaponSelect.GetInstance().SetWeaponClass(wpn.GetWeaponClass());

        // Brought up after SetWeapon, so the screen enters with the new weapon and view already
        // chosen.
        m_ScreenManager.ActivateScreen("WeaponDetails", EUIScreenActivate.Normal);
    }

    // Asks the player to confirm buying a weapon; bShowDetails brings this screen up behind the question
    public void DoConfirmWeaponPurchase(GameDataStoreWeaponItem wpn, ECurrencyType eCurr, string strTitle, string strMessage, FrontEndWeaponPanel panel, bool bShowDetails)
    {
        // Stored before the dialog so that WeaponPurchaseDialogCallback knows what to buy, in
        // which currency, and which panel to refresh.
        m_PendingItem = wpn;
        m_eCurrentCurrency = eCurr;
        m_PurchasePanel = panel;

        if (bShowDetails)
        {
            // Only a different weapon is swapped in; the same weapon keeps its model.
            if (m_Weapon != wpn)
                SetWeapon(wpn, EWeaponDetailsView.PreviewWeapon, null);

            // If a confirmation is already showing, the saved view stays as it is instead of being
            // overwritten with ConfirmWeaponPurchase, so the callback can still go back to the
            // real previous view.
            m_eViewBeforeConfirm = (m_eView == EWeaponDetailsView.ConfirmWeaponPurchase) ? m_eViewBeforeConfirm : m_eView;
            m_eView = EWeaponDetailsView.ConfirmWeaponPurchase;

            // When this screen is already current it is only refreshed, not activated again.
            if (m_ScreenManager.GetCurrentScreen() != this)
                m_ScreenManager.ActivateScreen("WeaponDetails", EUIScreenActivate.Normal);
            else
                RefreshLayout();
        }

        // The question is asked whether or not bShowDetails brought this screen up.
        UIScreen_Dialog_MessageBox.GetInstance().ShowMessageBox(strTitle, strMessage, EMessageBoxButtons.YesNo, WeaponPurchaseDialogCallback, GetSpendSound(eCurr));
    }

    private void WeaponPurchaseDialogCallback(EMessageBoxResult eRes)
    {
        // The pending state is taken and cleared first, so nothing from this purchase is left
        // behind whatever the answer.
        GameDataStoreWeaponItem wpn = m_PendingItem as GameDataStoreWeaponItem;
        FrontEndWeaponPanel panel = m_PurchasePanel;
        m_PendingItem = null;
        m_PurchasePanel = null;

        if (m_eView == EWeaponDetailsView.ConfirmWeaponPurchase)
            m_eView = m_eViewBeforeConfirm;

        // Purchasability and funds are checked again because either may have changed while the
        // question was open.
        if (eRes == EMessageBoxResult.Yes && wpn != null && wpn.IsPurchasable())
        {
            GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
            int iPrice = wpn.GetStorePrice(m_eCurrentCurrency);

            if (playerData.GetCurrentCurrency(m_eCurrentCurrency) >= iPrice)
            {
                // The price read above goes into the log; the charge itself is left to
                // PurchaseItem.
                GameData.GetInstance().GetStoreData().PurchaseItem(wpn, m_eCurrentCurrency);

                // bought for gold, it is here already: put it in the player's hands
                if (wpn.IsOwned())
                    playerData.SetActiveWeapon(wpn);
                // Saved once, after both the purchase and any equip.
                playerData.Save();

                Debug.Log("UIScreen_WeaponDetails: bought " + wpn.GetID() + " for " + iPrice + " " + m_eCurrentCurrency);

                // This also covers a weapon that is now awaiting delivery: it is not owned, so
                // otherwise it would stay in the preview view.
                if (wpn == m_Weapon && m_eView == EWeaponDetailsView.PreviewWeapon)
                    m_eView = EWeaponDetailsView.NoSelection;
            }
            else
            {
                PTPurchaseHelper.NotEnoughPrompt(m_eCurrentCurrency, iPrice);
            }
        }

        // The panels are refreshed on every answer, because a no also ended the confirm view.
        if (panel != null)
            panel.RefreshLayout();
        RefreshWeaponSelect();
        RefreshLayout();
    }

    public void UpgradeButtonPressed(GameDataStoreUpgradeItem upgrade)
    {
        if (upgrade == null || m_Weapon == null || !m_Weapon.IsOwned())
            return;

        // Pressing the selected upgrade again deselects it.
        if (upgrade == m_SelectedUpgrade)
        {
            SetView(EWeaponDetailsView.NoSelection);
        }
        else
        {
            // An upgrade whose ID is not one of the three gives NoSelection and leaves the view
            // unchanged.
            EWeaponDetailsView eView = GetUpgradeView(upgrade);
            if (eView != EWeaponDetailsView.NoSelection)
                SetView(eView);
        }

        RefreshLayout();
    }

    public void ModsButtonPressed()
    {
        if (m_Weapon == null || !m_Weapon.IsOwned())
            return;

        // Toggles the mods view. Entering it through SetView clears the selected upgrade but keeps
        // the selected mod; leaving it clears both.
        SetView(m_eView == EWeaponDetailsView.WeaponMod ? EWeaponDetailsView.NoSelection : EWeaponDetailsView.WeaponMod);
        RefreshLayout();
    }

    public void OnWeaponModButtonPressed(FrontEndWeaponMod mod)
    {
        // A mod whose type is Count counts as no mod here, as it does in RefreshMods.
        if (mod == null || mod.GetModType() == EWeaponModStatType.Count || m_Weapon == null || !m_Weapon.IsOwned())
            return;

        SetView(EWeaponDetailsView.WeaponMod);
        m_SelectedMod = mod;
        RefreshLayout();
    }

    // spends mod points on one more point of the selected mod
    public void ModBuyButtonPressed()
    {
        if (m_SelectedMod == null || m_Weapon == null || !m_Weapon.IsOwned())
            return;

        // A mod already at its total level can't take another point.
        if (m_SelectedMod.GetModLevel() >= m_SelectedMod.GetTotalLevel())
            return;

        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        int iCost = m_Weapon.GetModCost(m_SelectedMod.GetModType());

        if (playerData.GetCurrentCurrency(ECurrencyType.ModPoints) >= iCost)
        {
            // Points are spent before the mod is raised. The weapon's mod totals and stats are
            // then recalculated before both saves, so the stored data matches the screen.
            playerData.DecrementCurrentCurrency(ECurrencyType.ModPoints, iCost);
            m_SelectedMod.AddPoint();

            m_Weapon.CalcTotalModPoints();
            m_Weapon.CalcUpgradedStats();
            GameData.GetInstance().SaveStoreData();
            playerData.Save();

            Debug.Log("UIScreen_WeaponDetails: " + m_Weapon.GetID() + " mod " + m_SelectedMod.GetModType() + " now " + m_SelectedMod.GetModLevel());

            // A maxed mod is deselected, so the mods panel clears its info and cost.
            if (m_SelectedMod.GetModLevel() >= m_SelectedMod.GetTotalLevel())
                m_SelectedMod = null;

            RefreshWeaponSelect();
            RefreshLayout();
        }
        else
        {
            PTPurchaseHelper.NotEnoughPrompt(ECurrencyType.ModPoints, iCost);
        }
    }

    public void EquipButtonPressed()
    {
        if (m_Weapon == null || !m_Weapon.IsOwned())
            return;

        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        // RefreshLayout compares this against GetActiveWeapon for the weapon's class to swap the
        // equip button for the equipped text.
        playerData.SetActiveWeapon(m_Weapon);
        playerData.Save();

        RefreshWeaponSelect();
        RefreshLayout();
    }

    public void Buy1ButtonPressed()
    {
        // Each buy button buys in the currency RefreshBuyButtons last gave its label.
        if (m_Currency1 != null)
            AttemptPurchase(m_Currency1.GetCurrency());
    }

    public void Buy2ButtonPressed()
    {
        if (m_Currency2 != null)
            AttemptPurchase(m_Currency2.GetCurrency());
    }

    public void SingleBuyButtonPressed()
    {
        if (m_CurrencySingle != null)
            AttemptPurchase(m_CurrencySingle.GetCurrency());
    }

    public void DeliverButtonPressed()
    {
        GameDataStoreItem item = GetDeliveringItem();
        if (item == null)
            return;

        // Without a delivery currency label the charge falls back to gold.
        ECurrencyType eCurr = (m_CurrencyDelivery != null) ? m_CurrencyDelivery.GetCurrency() : ECurrencyType.Gold;
        int iCharge = item.GetDeliveryCharge(eCurr);

        // Funds are checked before the question is shown; too few go straight to the not-enough
        // prompt.
        if (GameData.GetInstance().GetPlayerData().GetCurrentCurrency(eCurr) >= iCharge)
        {
            // Passed on to DeliverDialogCallback.
            m_PendingItem = item;
            m_eCurrentCurrency = eCurr;

            string strMessage = string.Format(Text.Get("STR_WEAPONUI_DELIVERPURCHASEMESSAGE"), Text.Orange(), GetItemName(item), Text.White(),
                                              Text.Currency(iCharge, eCurr, true));
            UIScreen_Dialog_MessageBox.GetInstance().ShowMessageBox(Text.Get("STR_WEAPONUI_CONFIRMPURCHASE"), strMessage, EMessageBoxButtons.YesNo, DeliverDialogCallback, GetSpendSound(eCurr));
        }
        else
        {
            PTPurchaseHelper.NotEnoughPrompt(eCurr, iCharge);
        }
    }

    private void DeliverDialogCallback(EMessageBoxResult eRes)
    {
        GameDataStoreItem item = m_PendingItem;
        m_PendingItem = null;

        // IsAwaitingDelivery is checked again because the timer may have run out while the
        // question was open, and then nothing is delivered.
        if (eRes == EMessageBoxResult.Yes && item != null && item.IsAwaitingDelivery())
        {
            GameData.GetInstance().GetStoreData().DeliverItemNow(item, m_eCurrentCurrency);

            // A weapon hurried in this way is equipped at once, as with a weapon that arrives on
            // purchase.
            if (item == m_Weapon && m_Weapon.IsOwned())
            {
                GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
                playerData.SetActiveWeapon(m_Weapon);
                playerData.Save();
            }

            // Runs after a weapon or an upgrade delivery, so the stats include the item that has
            // just arrived.
            m_Weapon.CalcUpgradedStats();
            RefreshWeaponSelect();
        }

        RefreshLayout();
    }

    // buys the weapon in preview, or the next level of the selected upgrade
    private void AttemptPurchase(ECurrencyType eCurr)
    {
        if (m_Weapon == null)
            return;

        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

        // In preview the weapon itself is bought, through the confirmation in
        // DoConfirmWeaponPurchase; otherwise the selected upgrade's next level is bought. With
        // neither, nothing happens.
        if (m_eView == EWeaponDetailsView.PreviewWeapon)
        {
            // The weapon must be purchasable and free of level and challenge locks before a
            // purchase can reach the dialog.
            if (!m_Weapon.IsPurchasable() || m_Weapon.IsLevelLocked() || m_Weapon.IsChallengeLocked())
                return;

            int iPrice = m_Weapon.GetStorePrice(eCurr);
            if (playerData.GetCurrentCurrency(eCurr) >= iPrice)
            {
                string strMessage = string.Format(Text.Get("STR_WEAPONUI_CONFIRMPURCHASEMESSAGE"), Text.Orange(), m_Weapon.GetName(), Text.White(),
                                                  Text.Currency(iPrice, eCurr, true));
                // The panel is null because the purchase started here, and true keeps this screen
                // up behind the question.
                DoConfirmWeaponPurchase(m_Weapon, eCurr, Text.Get("STR_WEAPONUI_CONFIRMPURCHASE"), strMessage, null, true);
            }
            else
            {
                PTPurchaseHelper.NotEnoughPrompt(eCurr, iPrice);
            }
        }
        else if (m_SelectedUpgrade != null && m_SelectedUpgrade.IsPurchasable())
        {
            int iPrice = m_SelectedUpgrade.GetStorePrice(eCurr);
            if (playerData.GetCurrentCurrency(eCurr) >= iPrice)
            {
                // Stored for UpgradePurchaseDialogCallback, which prices the upgrade and checks
                // the funds again itself.
                m_PendingItem = m_SelectedUpgrade;
                m_eCurrentCurrency = eCurr;

                string strMessage = string.Format(Text.Get("STR_WEAPONUI_CONFIRMPURCHASEMESSAGE"), Text.Orange(), GetItemName(m_SelectedUpgrade), Text.White(),
                                                  Text.Currency(iPrice, eCurr, true));
                UIScreen_Dialog_MessageBox.GetInstance().ShowMessageBox(Text.Get("STR_WEAPONUI_CONFIRMPURCHASE"), strMessage, EMessageBoxButtons.YesNo, UpgradePurchaseDialogCallback, GetSpendSound(eCurr));
            }
            else
            {
                PTPurchaseHelper.NotEnoughPrompt(eCurr, iPrice);
            }
        }
    }

    private void UpgradePurchaseDialogCallback(EMessageBoxResult eRes)
    {
        GameDataStoreUpgradeItem upgrade = m_PendingItem as GameDataStoreUpgradeItem;
        m_PendingItem = null;

        if (eRes == EMessageBoxResult.Yes && upgrade != null && upgrade.IsPurchasable())
        {
            int iPrice = upgrade.GetStorePrice(m_eCurrentCurrency);
            if (GameData.GetInstance().GetPlayerData().GetCurrentCurrency(m_eCurrentCurrency) >= iPrice)
            {
                GameData.GetInstance().GetStoreData().PurchaseItem(upgrade, m_eCurrentCurrency);
                // Recalculated right after the purchase so the stats and model show the new level.
                m_Weapon.CalcUpgradedStats();
                GameData.GetInstance().GetPlayerData().Save();

                Debug.Log("UIScreen_WeaponDetails: bought " + m_Weapon.GetID() + " " + upgrade.GetID() + " level " + upgrade.GetCurrentLevel() + " for " + iPrice + " " + m_eCurrentCurrency);

                // Once the upgrade reaches its last level there is nothing more to buy, so the
                // selection ends.
                if (upgrade == m_SelectedUpgrade && upgrade.GetCurrentLevel() >= upgrade.GetNumLevels())
                    SetView(EWeaponDetailsView.NoSelection);

                RefreshWeaponSelect();
            }
            else
            {
                PTPurchaseHelper.NotEnoughPrompt(m_eCurrentCurrency, iPrice);
            }
        }

        RefreshLayout();
    }

    private void SetView(EWeaponDetailsView eView)
    {
        // Every call clears the upgrade selection; only the mods view keeps the selected mod.
        m_SelectedUpgrade = null;
        if (eView != EWeaponDetailsView.WeaponMod)
            m_SelectedMod = null;

        // Without a weapon every view becomes NoSelection.
        if (m_Weapon == null)
        {
            m_eView = EWeaponDetailsView.NoSelection;
            return;
        }

        switch (eView)
        {
            case EWeaponDetailsView.BodyUpgrade:
            case EWeaponDetailsView.ClipUpgrade:
            case EWeaponDetailsView.SightsUpgrade:
            {
                // The view's offset from BodyUpgrade indexes s_aUpgradeIDs, so ClipUpgrade gives
                // index 1, "Clip". The three upgrade values of the enum must stay consecutive and
                // in this order.
                GameDataStoreUpgradeItem upgrade = m_Weapon.GetUpgrade(s_aUpgradeIDs[(int)eView - (int)EWeaponDetailsView.BodyUpgrade]);
                // An upgrade can be selected on an owned weapon while it is awaiting delivery or
                // has levels left. A maxed upgrade, such as level 3 of 3, falls back to
                // NoSelection.
                bool bCanSelect = m_Weapon.IsOwned() && upgrade != null &&
                                  (upgrade.IsAwaitingDelivery() || upgrade.GetCurrentLevel() < upgrade.GetNumLevels());
                m_SelectedUpgrade = bCanSelect ? upgrade : null;
                m_eView = bCanSelect ? eView : EWeaponDetailsView.NoSelection;
                break;
            }
            case EWeaponDetailsView.WeaponMod:
                m_eView = m_Weapon.IsOwned() ? eView : EWeaponDetailsView.NoSelection;
                break;
            case EWeaponDetailsView.PreviewWeapon:
                m_eView = m_Weapon.IsOwned() ? EWeaponDetailsView.NoSelection : eView;
                break;
            default:
                // NoSelection, ConfirmWeaponPurchase and every other view are taken exactly as
                // asked.
                m_eView = eView;
                break;
        }
    }

    private EWeaponDetailsView GetUpgradeView(GameDataStoreUpgradeItem upgrade)
    {
        for (int i = 0; i < s_aUpgradeIDs.Length; ++i)
        {
            if (upgrade.GetID() == s_aUpgradeIDs[i])
                return (EWeaponDetailsView)((int)EWeaponDetailsView.BodyUpgrade + i);
        }
        return EWeaponDetailsView.NoSelection;
    }

    // the item whose delivery the deliver button hurries
    private GameDataStoreItem GetDeliveringItem()
    {
        if (m_Weapon == null)
            return null;
        // The weapon's own delivery takes priority over a selected upgrade's.
        if (m_Weapon.IsAwaitingDelivery())
            return m_Weapon;
        if (m_SelectedUpgrade != null && m_SelectedUpgrade.IsAwaitingDelivery())
            return m_SelectedUpgrade;
        return null;
    }

    private string GetItemName(GameDataStoreItem item)
    {
        // An upgrade is named after its weapon: the weapon's name, a dash, then the upgrade's
        // name.
        if (item is GameDataStoreUpgradeItem)
            return m_Weapon.GetName() + " - " + item.GetName();
        return item.GetName();
    }

    private static SoundManager.ESound GetSpendSound(ECurrencyType eCurr)
    {
        // Any currency other than gold plays the cash sound.
        return (eCurr == ECurrencyType.Gold) ? SoundManager.ESound.UI_SpendGold : SoundManager.ESound.UI_SpendCash;
    }

    private void RefreshWeaponSelect()
    {
        UIScreen_WeaponSelect weaponSelect = UIScreen_WeaponSelect.GetInstance();
        if (weaponSelect != null)
            weaponSelect.RefreshPanels();
    }

    public void RefreshLayout()
    {
        if (m_Weapon == null)
            return;

        // a delivered upgrade may have ended the selection
        if (m_SelectedUpgrade != null && !m_SelectedUpgrade.IsAwaitingDelivery() && m_SelectedUpgrade.GetCurrentLevel() >= m_SelectedUpgrade.GetNumLevels())
            SetView(EWeaponDetailsView.NoSelection);
        // A weapon that became owned while it was previewed leaves the preview view.
        if (m_eView == EWeaponDetailsView.PreviewWeapon && m_Weapon.IsOwned())
            SetView(EWeaponDetailsView.NoSelection);

        // Recalculated on every refresh, before RefreshStats reads the stats.
        m_Weapon.CalcUpgradedStats();

        m_WeaponSprite.spriteName = m_Weapon.GetID();
        m_WeaponName.text = m_Weapon.GetName().ToUpper();
        m_WeaponDesc.text = string.Format("\"{0}\"", m_Weapon.GetStoreDescription());

        RefreshStats();

        bool bOwned = m_Weapon.IsOwned();
        bool bAwaitingDelivery = m_Weapon.IsAwaitingDelivery();
        // Preview panels show only for a weapon that is neither owned nor on its way. The confirm
        // view counts as preview, so the buy panel and the maximum bonuses stay visible behind the
        // question.
        bool bPreview = (m_eView == EWeaponDetailsView.PreviewWeapon || m_eView == EWeaponDetailsView.ConfirmWeaponPurchase) && !bOwned && !bAwaitingDelivery;
        bool bLocked = m_Weapon.IsChallengeLocked() || m_Weapon.IsLevelLocked();

        // locked
        NGUITools.SetActive(m_LockedPanel, bPreview && bLocked);
        if (bPreview && bLocked)
        {
            GameDataChallenge challenge = m_Weapon.GetLockedUntilChallenge();
            // A challenge lock with a known challenge names that challenge; otherwise the message
            // shows the rank to reach.
            if (m_Weapon.IsChallengeLocked() && challenge != null)
                m_LockedMessage.text = string.Format("'{0}'", challenge.GetName().ToUpper());
            else
                m_LockedMessage.text = string.Format(Text.Get("STR_WEAPONUI_UNLOCKEDATRANK"), m_Weapon.GetLockedUntilLevel());
        }

        // owned
        NGUITools.SetActive(m_OwnedPanel, bOwned);
        if (bOwned)
        {
            // Equipped means this is the player's active weapon for its class.
            bool bEquipped = (GameData.GetInstance().GetPlayerData().GetActiveWeapon(m_Weapon.GetWeaponClass()) == m_Weapon);
            NGUITools.SetActive(m_EquipButton, !bEquipped);
            NGUITools.SetActive(m_EquippedText, bEquipped);

            foreach (FrontEndUpgradeButton button in m_UpgradeButtons)
            {
                if (button != null)
                    button.Refresh();
            }

            if (m_ModsButton != null)
            {
                // Hidden for a weapon with no mods; Refresh is told whether the mods view is open.
                NGUITools.SetActive(m_ModsButton.gameObject, m_Weapon.GetModStats().Count > 0);
                m_ModsButton.Refresh(m_eView == EWeaponDetailsView.WeaponMod);
            }
        }
        // Written even while the owned panel is hidden, so it is empty outside an upgrade
        // selection.
        m_UpgradeDesc.text = (m_SelectedUpgrade != null) ? m_SelectedUpgrade.GetStoreDescription() : string.Empty;

        // buying
        GameDataStoreItem buyItem = null;
        // A weapon purchase comes before an upgrade; with neither, the buy panel hides.
        if (bPreview && !bLocked && m_Weapon.IsPurchasable())
            buyItem = m_Weapon;
        else if (m_SelectedUpgrade != null && m_SelectedUpgrade.IsPurchasable())
            buyItem = m_SelectedUpgrade;
        NGUITools.SetActive(m_BuyPanel, buyItem != null);
        if (buyItem != null)
            RefreshBuyButtons(buyItem);

        // delivery
        GameDataStoreItem deliveryItem = GetDeliveringItem();
        NGUITools.SetActive(m_DeliveryPanel, deliveryItem != null);
        if (deliveryItem != null)
        {
            // The charge for hurrying a delivery is shown in gold. A zero charge hides the
            // deliver-now button but keeps the timer.
            int iCharge = deliveryItem.GetDeliveryCharge(ECurrencyType.Gold);
            if (iCharge > 0)
            {
                if (m_CurrencyDelivery != null)
                    m_CurrencyDelivery.SetValue(ECurrencyType.Gold, iCharge);
                NGUITools.SetActive(m_DeliverNowButton, true);
            }
            else
            {
                NGUITools.SetActive(m_DeliverNowButton, false);
            }

            GameDataStoreUpgradeItem deliveringUpgrade = deliveryItem as GameDataStoreUpgradeItem;
            // The timer text comes from the upgrade when an upgrade is delivering, and from the
            // weapon otherwise.
            m_DeliveryTimer.text = (deliveringUpgrade != null) ? deliveringUpgrade.GetDeliveryTimerText() : m_Weapon.GetDeliveryTimerText();
        }

        RefreshMods();
        RefreshRecommendation();
        // Model upgrades are applied last, so they use whatever selection the SetView calls above
        // left.
        RefreshWeaponModelUpgrades();
    }

    private void RefreshStats()
    {
        // Stat rows are indexed by EWeaponStat; null rows and rows past Count are skipped.
        for (int i = 0; i < m_aStats.Length && i < (int)EWeaponStat.Count; ++i)
        {
            FrontEndWeaponStat stat = m_aStats[i];
            if (stat == null)
                continue;

            EWeaponStat eStat = (EWeaponStat)i;
            string strBonus = string.Empty;
            // A selected upgrade shows its next level's bonus, but none while it is awaiting
            // delivery. A preview shows what full upgrades would add; otherwise only the current
            // stat shows.
            if (m_SelectedUpgrade != null && !m_SelectedUpgrade.IsAwaitingDelivery())
                strBonus = m_SelectedUpgrade.GetNextStatBonusString(eStat);
            else if (m_eView == EWeaponDetailsView.PreviewWeapon || m_eView == EWeaponDetailsView.ConfirmWeaponPurchase)
                strBonus = m_Weapon.GetMaxUpgradeStatBonusString(eStat);

            if (strBonus == string.Empty)
                stat.Set(m_Weapon.GetStatString(eStat));
            else
                stat.Set(m_Weapon.GetStatString(eStat), strBonus);
        }

        m_BasePower.text = m_Weapon.GetBaseStat(EWeaponStat.FakePower).ToString();
        m_MaxPower.text = m_Weapon.GetMaxxedStat(EWeaponStat.FakePower).ToString();

        if (m_PowerBar != null)
        {
            int iUpgradesInside = 0;
            int iUpgradesTotal = 0;
            m_Weapon.GetNumUpgrades(ref iUpgradesInside, ref iUpgradesTotal);
            // At least one segment, so a weapon with no upgrades still has a bar.
            m_PowerBar.numSegments = (iUpgradesTotal > 0) ? iUpgradesTotal : 1;
            m_PowerBar.focusLastLitSegment = (m_SelectedUpgrade != null);
            // A selected upgrade lights one segment past those fitted: with 4 of 9 fitted and a
            // selection, 5 segments fill and the fifth is focused.
            m_PowerBar.fillAmount = iUpgradesInside + ((m_SelectedUpgrade != null) ? 1 : 0);
        }
    }

    private void RefreshBuyButtons(GameDataStoreItem item)
    {
        // Cash is listed before gold, so when both are allowed the first button shows cash and the
        // second shows gold.
        List<ECurrencyType> currencies = new List<ECurrencyType>();
        if (item.CanBuyWithCurrency(ECurrencyType.Cash))
            currencies.Add(ECurrencyType.Cash);
        if (item.CanBuyWithCurrency(ECurrencyType.Gold))
            currencies.Add(ECurrencyType.Gold);

        // One currency uses the single button and two use the pair. With none, all three buttons
        // hide while the buy panel itself stays shown.
        if (currencies.Count == 1)
        {
            if (m_CurrencySingle != null)
                m_CurrencySingle.SetValue(currencies[0], item.GetStorePrice(currencies[0]));
            NGUITools.SetActive(m_BuyButtonSingle, true);
            NGUITools.SetActive(m_BuyButton1, false);
            NGUITools.SetActive(m_BuyButton2, false);
        }
        else if (currencies.Count == 2)
        {
            if (m_Currency1 != null)
                m_Currency1.SetValue(currencies[0], item.GetStorePrice(currencies[0]));
            if (m_Currency2 != null)
                m_Currency2.SetValue(currencies[1], item.GetStorePrice(currencies[1]));
            NGUITools.SetActive(m_BuyButtonSingle, false);
            NGUITools.SetActive(m_BuyButton1, true);
            NGUITools.SetActive(m_BuyButton2, true);
        }
        else
        {
            NGUITools.SetActive(m_BuyButtonSingle, false);
            NGUITools.SetActive(m_BuyButton1, false);
            NGUITools.SetActive(m_BuyButton2, false);
        }
    }

    private void RefreshMods()
    {
        bool bShowMods = (m_eView == EWeaponDetailsView.WeaponMod);
        NGUITools.SetActive(m_ModsPanel, bShowMods);

        foreach (FrontEndWeaponMod mod in m_WeaponMods)
        {
            // A slot whose type is Count is left as it is.
            if (mod != null && mod.GetModType() != EWeaponModStatType.Count)
                mod.Refresh(bShowMods && mod == m_SelectedMod);
        }

        // The points balance is updated whether or not the mods view is open.
        int iModPoints = GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.ModPoints);
        m_ModPoints.text = Text.Currency(iModPoints, ECurrencyType.ModPoints, true);

        // Buying is offered only in the mods view, with a selected mod that is below its total
        // level.
        bool bCanMod = bShowMods && m_SelectedMod != null && m_SelectedMod.GetModLevel() < m_SelectedMod.GetTotalLevel();
        NGUITools.SetActive(m_ModBuyButton, bCanMod);
        if (m_SelectedMod != null && bShowMods)
        {
            m_ModInfo.text = m_SelectedMod.GetInfoString();
            m_ModDesc.text = m_SelectedMod.GetUpgradeDescString();
            if (m_ModCost != null)
                m_ModCost.SetValue(ECurrencyType.ModPoints, m_Weapon.GetModCost(m_SelectedMod.GetModType()));
        }
        else
        {
            m_ModInfo.text = string.Empty;
            m_ModDesc.text = string.Empty;
        }
    }

    private void RefreshRecommendation()
    {
        // Perk requirements and requirements for another class are not shown here.
        bool bShow = (m_Requirement != null && !m_Requirement.IsPerk() && m_Requirement.GetClass() == m_Weapon.GetWeaponClass());
        NGUITools.SetActive(m_RecommendationPanel, bShow);
        if (bShow)
        {
            string strText = m_Requirement.GetRecommendationText();
            // A requirement that is met gets the green colour code in front.
            m_RecommendationText.text = m_Requirement.Check() ? Text.Green() + strText : strText;
            m_RecommendationIcon.spriteName = m_Requirement.GetStatIcon();
        }
    }

    private void SetupWeaponModel()
    {
        // Any previous model is released first, so a reload never leaves the old model active.
        ReleaseWeaponModel();

        // If the weapon, the render target or the weapon manager is missing, there is no model,
        // and the render target is not switched on either.
        if (m_Weapon == null || m_WeaponRTT == null || WeaponManager.GetInstance() == null)
            return;

        m_WeaponModel = WeaponManager.GetInstance().LoadAndInitFrontEndWeapon(m_Weapon);
        if (m_WeaponModel != null)
        {
            // The model is parented to the render target's pivot and centred on it, then dressed
            // with upgrades, then aligned with the camera.
            m_WeaponModel.SetActive(m_WeaponRTT.GetWeaponPivotNode());
            m_WeaponModel.GetRootNode().transform.localPosition = Vector3.zero;
            RefreshWeaponModelUpgrades();
            m_WeaponRTT.Align3DWeaponAndCamera(m_WeaponModel);
        }

        // Switched on even when loading gave no model.
        m_WeaponRTT.gameObject.SetActive(true);
    }

    private void ReleaseWeaponModel()
    {
        if (m_WeaponModel != null)
        {
            // The reference is cleared so that a second call does nothing.
            m_WeaponModel.SetInactive();
            m_WeaponModel = null;
        }
    }

    // the model wears the weapon's fitted upgrades, plus the next level of the selected one
    private void RefreshWeaponModelUpgrades()
    {
        if (m_WeaponModel == null || m_WeaponModel.GetGunModel() == null)
            return;

        // Levels stay 0 for any upgrade the weapon lacks.
        int[] aLevels = new int[s_aUpgradeIDs.Length];
        for (int i = 0; i < s_aUpgradeIDs.Length; ++i)
        {
            GameDataStoreUpgradeItem upgrade = m_Weapon.GetUpgrade(s_aUpgradeIDs[i]);
            if (upgrade == null)
                continue;

            aLevels[i] = upgrade.GetCurrentLevel();
            // Only a selected upgrade with levels left is shown one level up: level 1 of 3 shows
            // as 2, and 3 of 3 stays 3.
            if (upgrade == m_SelectedUpgrade && aLevels[i] < upgrade.GetNumLevels())
                aLevels[i]++;
        }

        // The arguments follow the Body, Clip, Sights order of s_aUpgradeIDs.
        m_WeaponModel.GetGunModel().ApplyUpgradeLevels(aLevels[0], aLevels[1], aLevels[2]);
    }
}
