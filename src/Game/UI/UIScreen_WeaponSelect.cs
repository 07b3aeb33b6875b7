/*
 * Runs the weapon-select screen, a scroll list with four weapon-class tabs and a gadget tab for
 * perks. The current tab is kept in a static field, where EWeaponClass.Count stands for gadgets,
 * so it survives between visits. Weapon and perk panels are cloned from hidden templates into one
 * grid and pooled. Each populate pass fills and shows one panel per item, hides the rest, and
 * hides every panel of the other kind. Start, Enter and the tab handlers all route into these
 * passes, and each pass then resets the grid, the anchor and the scroll position.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScreen_WeaponSelect : UIScreen
{
    public GameObject m_WeaponPanelParent;
    public GameObject m_WeaponPanelTemplate;
    public GameObject m_PerkPanelTemplate;
    public UIScrollView m_ScrollView;
    public UIGrid m_UIGrid;
    public UISprite[] m_aTabButtonSprites;

    /// <summary>
    /// Pooled panel instances. They are only ever added to and hidden, never removed.
    /// </summary>
    private List<GameObject> m_WeaponPanelList = new List<GameObject>();
    private List<GameObject> m_PerkPanelList = new List<GameObject>();

    /// <summary>
    /// Static, so the last chosen tab carries over to later visits. Count means the gadget tab.
    /// </summary>
    private static EWeaponClass s_eSelectedWeaponClass;

    /// <summary>
    /// A pending tab request from SetWeaponClass, used up by the next Enter. Count here requests
    /// the gadget tab.
    /// </summary>
    private EWeaponClass m_eForceWeaponClass = EWeaponClass.Count;
    private bool m_bForceWeaponClass = false;

	/// <summary>
	/// Cleared at the end of the first Enter. Until then, the tab handlers repopulate even when the
	/// tab has not changed.
	/// </summary>
	private bool m_bFirstTime = true;

    private static UIScreen_WeaponSelect s_Instance = null;
    public UIScreen_WeaponSelect()
    {
        // Records the most recently constructed instance for GetInstance.
        s_Instance = this;
    }

    public void Start()
    {
        // The templates stay hidden so only their clones show in the grid. Six weapon panels are
        // cloned up front; more are added later only when a class has more weapons than that.
        m_WeaponPanelTemplate.SetActive(false);
        m_PerkPanelTemplate.SetActive(false);

        // Pre-populate the panel list
        while (m_WeaponPanelList.Count < 6)
            m_WeaponPanelList.Add(AllocWeaponPanel());

        // Start shows whichever tab the static field holds: the gadget list for Count, or
        // otherwise that weapon class scrolled to its equipped weapon.
        if (s_eSelectedWeaponClass == EWeaponClass.Count)
        {
            PopulateGadgetList();
        }
        else
        {
            PopulateWeaponList(s_eSelectedWeaponClass);
            FocusOnEquippedWeapon();
        }
    }

    public static UIScreen_WeaponSelect GetInstance()
    {
        return s_Instance;
    }

    // Used if you want to force the menu to select a specific weapon class
    public void SetWeaponClass(EWeaponClass eClass)
    {
        m_eForceWeaponClass = eClass;
        m_bForceWeaponClass = true;
    }

    public override void Process(float fTimeStep)
    {
    }

    public override void Enter()
    {
        if (m_bForceWeaponClass)
        {
            // The stored tab is first set to Count, so any forced weapon class differs from it and
            // gets repopulated. A forced Count instead sets the tab to Pistol first, so the gadget
            // handler also sees a change.
            s_eSelectedWeaponClass = EWeaponClass.Count; // Force a refresh
            if (m_eForceWeaponClass == EWeaponClass.Pistol)
                PistolsButtonPressed();
            if (m_eForceWeaponClass == EWeaponClass.Shotgun)
                ShotgunsButtonPressed();
            if (m_eForceWeaponClass == EWeaponClass.MachineGun)
                MachinegunsButtonPressed();
            if (m_eForceWeaponClass == EWeaponClass.SniperRifle)
                RiflesButtonPressed();
            if (m_eForceWeaponClass == EWeaponClass.Count)
            {
                s_eSelectedWeaponClass = EWeaponClass.Pistol;
                GadgetsButtonPressed();
            }
            // The request applies only once.
            m_bForceWeaponClass = false;
        }
        else
        {
            // Without a request, the stored tab is entered again. Its handler repopulates only
            // while m_bFirstTime is still set; otherwise it just refreshes the panels.
            if (s_eSelectedWeaponClass == EWeaponClass.Pistol)
                PistolsButtonPressed();
            if (s_eSelectedWeaponClass == EWeaponClass.Shotgun)
                ShotgunsButtonPressed();
            if (s_eSelectedWeaponClass == EWeaponClass.MachineGun)
                MachinegunsButtonPressed();
            if (s_eSelectedWeaponClass == EWeaponClass.SniperRifle)
                RiflesButtonPressed();
            if (s_eSelectedWeaponClass == EWeaponClass.Count)
                GadgetsButtonPressed();
        }

        // Coming back from the weapon-details screen keeps the scroll position. Arriving from any
        // other screen scrolls to the equipped weapon.
        if (m_ScreenManager.GetPrevScreen().GetName() != "WeaponDetails")
            FocusOnEquippedWeapon();
		m_bFirstTime = false;
    }

    // Make sure the scroll view is pointing at the equipped weapon
    private void FocusOnEquippedWeapon()
    {
        // Only weapon tabs have an equipped item. The view centres on the x position of any active
        // panel whose weapon is the active one for the stored class.
        if (s_eSelectedWeaponClass != EWeaponClass.Count)
        {
            foreach (GameObject go in m_WeaponPanelList)
            {
                if (go.activeSelf)
                {
                    FrontEndWeaponPanel panel = go.GetComponent<FrontEndWeaponPanel>();
                    if (panel.GetWeapon() == GameData.GetInstance().GetPlayerData().GetActiveWeapon(s_eSelectedWeaponClass))
                        m_ScrollView.FocusOnItemX(panel.gameObject.transform.localPosition.x);
                }
            }
        }
    }

    // Makes the panels update their display (EG after storing attachments)
    public void RefreshPanels()
    {
        // Redraws the active panels of both pools in place, without rebinding data or moving the
        // scroll view.
        foreach (GameObject  go in m_WeaponPanelList)
        {
            if (go.activeSelf)
            {
                FrontEndWeaponPanel panel = go.GetComponent<FrontEndWeaponPanel>();
                if (panel != null)
                    panel.RefreshLayout();
            }
        }
        foreach (GameObject go in m_PerkPanelList)
        {
            if (go.activeSelf)
            {
                FrontEndPerkPanel panel = go.GetComponent<FrontEndPerkPanel>();
                if (panel != null)
                    panel.RefreshLayout();
            }
        }
    }

    // Updates all the weapon panels to reflect the current weapon class
    private void PopulateWeaponList(EWeaponClass eClass)
    {
        GameDataStore store = GameData.GetInstance().GetStoreData();
        List<GameDataStoreWeaponItem> weapons = store.GetWeaponsByClass(eClass);
        // The cell width is set before the grid is repositioned below.
        UpdateGridSpacing();
        // Grows the pool to the weapon count; for example, eight weapons with six panels clones
        // two more.
        while (m_WeaponPanelList.Count < weapons.Count)
            m_WeaponPanelList.Add(AllocWeaponPanel());

        // Update the template based on the WMW
        for (int i = 0; i < weapons.Count; i++)
        {
            FrontEndWeaponPanel panel = m_WeaponPanelList[i].GetComponent<FrontEndWeaponPanel>();
            panel.SetWeapon(weapons[i]);
            NGUITools.SetActive(m_WeaponPanelList[i], true);
        }

        // Disable all unused panels
        for (int i = weapons.Count; i < m_WeaponPanelList.Count; i++)
        {
            // Hidden panels are also moved back to the origin.
            NGUITools.SetActive(m_WeaponPanelList[i], false);
            m_WeaponPanelList[i].transform.localPosition = Vector3.zero;
        }

        // Disable all the unused perk panels
        for (int i = 0; i < m_PerkPanelList.Count; i++)
        {
            NGUITools.SetActive(m_PerkPanelList[i], false);
            m_PerkPanelList[i].transform.localPosition = Vector3.zero;
        }

        // Move back to first weapon
        m_ScrollView.ResetPosition();
        // The grid is laid out before the anchor is forced, because the anchor sizes the panel
        // clip from the grid's bounds. The scroll view is then reset a second time against the new
        // clip width.
        m_UIGrid.Reposition(true);
        FrontEndScrollViewAnchor anchor = m_ScrollView.GetComponent<FrontEndScrollViewAnchor>();
        if (anchor != null)
            anchor.ForceRecalc();
        m_ScrollView.ResetPosition();

        FocusOnEquippedWeapon();
    }

    // Updates all the 'gadget' panels
    private void PopulateGadgetList()
    {
        UpdateGridSpacing();

        GameDataPerks perkData = GameData.GetInstance().GetPerkData();
        // Unlock states are refreshed before the perks are read.
        perkData.CheckIfUnlocked();
        List<GameDataPerk> perks = new List<GameDataPerk>();
        // Reads the EPerk values 0 to 6, so this pass always shows exactly seven perk panels.
        for (int i = 0; i < 7; ++i)
        {
            GameDataPerk perk = perkData.GetPerk((EPerk)i);
            perks.Add(perk);
        }

        while (m_PerkPanelList.Count < perks.Count)
            m_PerkPanelList.Add(AllocPerkPanel());

        // Update the template based on the gadgets
        for (int i = 0; i < perks.Count; i++)
        {
            FrontEndPerkPanel panel = m_PerkPanelList[i].GetComponent<FrontEndPerkPanel>();
            panel.SetPerk(perks[i]);
            NGUITools.SetActive(m_PerkPanelList[i], true);
        }

        // Disable all unused panels
        for (int i = perks.Count; i < m_PerkPanelList.Count; i++)
        {
            NGUITools.SetActive(m_PerkPanelList[i], false);
            m_PerkPanelList[i].transform.localPosition = Vector3.zero;
        }

        // Disable all the unused weapon panels
        for (int i = 0; i < m_WeaponPanelList.Count; i++)
        {
            NGUITools.SetActive(m_WeaponPanelList[i], false);
            m_WeaponPanelList[i].transform.localPosition = Vector3.zero;
        }

        // Move back to first perk
        m_ScrollView.ResetPosition();
        m_UIGrid.Reposition(true);
        FrontEndScrollViewAnchor anchor = m_ScrollView.GetComponent<FrontEndScrollViewAnchor>();
        if (anchor != null)
            anchor.ForceRecalc();
        m_ScrollView.ResetPosition();
    }

    private void UpdateGridSpacing()
    {
        // Picks the cell width from the root's manualHeight. Above 640, for example 1080, cells
        // are 360 wide; 640 or less gives 330.
        if (m_uiRoot != null)
        {
            UIRoot rt = m_uiRoot.GetComponent<UIRoot>();
            if (rt != null)
            {
                // Hack to give more room to 1920x1080 screens
                int iActualHeight = m_uiRoot.GetComponent<UIRoot>().manualHeight;
                if (iActualHeight > 640)
                    m_UIGrid.cellWidth = 360.0f;
                else
                    m_UIGrid.cellWidth = 330.0f;
            }
        }
    }

    private GameObject AllocWeaponPanel()
    {
        // Clones the template under the shared parent and resets its local transform. The clone
        // keeps the template's inactive state until a populate pass shows it.
        GameObject newPanel = (GameObject)GameObject.Instantiate(m_WeaponPanelTemplate) as GameObject;
        newPanel.transform.parent = m_WeaponPanelParent.transform;
        newPanel.transform.localPosition = Vector3.zero;
        newPanel.transform.localScale = Vector3.one;
        newPanel.transform.localRotation = Quaternion.identity;
        return newPanel;
    }

    private GameObject AllocPerkPanel()
    {
        // Perk panels share one parent with weapon panels, which is why each populate pass hides
        // the other kind.
        GameObject newPanel = (GameObject)GameObject.Instantiate(m_PerkPanelTemplate) as GameObject;
        newPanel.transform.parent = m_WeaponPanelParent.transform;
        newPanel.transform.localPosition = Vector3.zero;
        newPanel.transform.localScale = Vector3.one;
        newPanel.transform.localRotation = Quaternion.identity;
        return newPanel;
    }

    public void ShowWeaponDetails(GameDataStoreWeaponItem wpn)
    {
        UIScreen_WeaponDetails s = UIScreen_WeaponDetails.GetInstance();
        // Opens the details screen for this weapon in its NoSelection view.
        s.SetWeapon(wpn, EWeaponDetailsView.NoSelection, null);
        m_ScreenManager.ActivateScreen("WeaponDetails", EUIScreenActivate.Normal);
    }

    // Make the selected weapon the next equipped one
    public void EquipWeapon(GameDataStoreWeaponItem wpn)
    {
        GameData.GetInstance().GetPlayerData().SetActiveWeapon(wpn);
        // The panels are refreshed in place after the change, with no repopulating or scrolling.
        RefreshPanels();
    }

    public override void ButtonPressed(string strButton)
    {
        // Both the on-screen and the hardware back buttons return to the challenge map.
        if (strButton == "Back" || strButton == "HWBack")
        {
            m_ScreenManager.ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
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

    public void PistolsButtonPressed()
    {
        // Each weapon tab repopulates only when the class changes or before the first Enter has
        // finished; a repeat press just refreshes the panels. The index passed to SetFocusedTab is
        // the position in m_aTabButtonSprites, from 0 for pistols to 4 for gadgets.
        if (s_eSelectedWeaponClass != EWeaponClass.Pistol || m_bFirstTime)
        {
            s_eSelectedWeaponClass = EWeaponClass.Pistol;
            PopulateWeaponList(s_eSelectedWeaponClass);
            FocusOnEquippedWeapon();
        }
        else
            RefreshPanels();

        SetFocusedTab(0);
    }

    public void ShotgunsButtonPressed()
    {
        if (s_eSelectedWeaponClass != EWeaponClass.Shotgun || m_bFirstTime)
        {
            s_eSelectedWeaponClass = EWeaponClass.Shotgun;
            PopulateWeaponList(s_eSelectedWeaponClass);
            FocusOnEquippedWeapon();
        }
        else
            RefreshPanels();

        SetFocusedTab(1);
    }

    public void MachinegunsButtonPressed()
    {
        if (s_eSelectedWeaponClass != EWeaponClass.MachineGun || m_bFirstTime)
        {
            s_eSelectedWeaponClass = EWeaponClass.MachineGun;
            PopulateWeaponList(s_eSelectedWeaponClass);
            FocusOnEquippedWeapon();
        }
        else
            RefreshPanels();

        SetFocusedTab(2);
    }

    public void RiflesButtonPressed()
    {
        if (s_eSelectedWeaponClass != EWeaponClass.SniperRifle || m_bFirstTime)
        {
            s_eSelectedWeaponClass = EWeaponClass.SniperRifle;
            PopulateWeaponList(s_eSelectedWeaponClass);
            FocusOnEquippedWeapon();
        }
        else
            RefreshPanels();

        SetFocusedTab(3);
    }

    public void GadgetsButtonPressed()
    {
        // The gadget tab scrolls back to the start whether or not it repopulates.
        if (s_eSelectedWeaponClass != EWeaponClass.Count || m_bFirstTime)
        {
            s_eSelectedWeaponClass = EWeaponClass.Count;
            PopulateGadgetList();
            m_ScrollView.FocusOnItemX(0.0f);
        }
        else
        {
            RefreshPanels();
            m_ScrollView.FocusOnItemX(0.0f);
        }

        SetFocusedTab(4);
    }

    private void SetFocusedTab(int iSel)
    {
        // Exactly one sprite gets the selected look. An index outside the array leaves every tab
        // floating.
        for (int i = 0; i < m_aTabButtonSprites.Length; ++i)
        {
            if (i == iSel)
                m_aTabButtonSprites[i].spriteName = "ButtonBox_SelectedTab";
            else
                m_aTabButtonSprites[i].spriteName = "ButtonBox_Floating";
        }
    }
}
