/*
 * Shows a scrollable list of panels cloned from a template: two score rows first, then one row for
 * each achievement that PTAchievements returns. Start pre-allocates eight clones.
 * PopulateAchievementsList grows that pool when needed, fills and shows the rows in use, hides the
 * rest, and then refreshes the scroll view and grid layout. Enter populates the list. Update
 * repopulates every frame until a pass finds at least one achievement.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_WPAchievements : UIScreen
{
    public GameObject m_AchievementPanelParent;
    public GameObject m_AchievementPanelTemplate;

    /// <summary>
    /// Pool of clones. Indices 0 and 1 are the score rows, and index i from 2 onward shows
    /// achievement i-2. Rows are only added, never removed, so surplus rows are hidden.
    /// </summary>
    private List<GameObject> m_AchievementPanelList = new List<GameObject>();
    public UIScrollView m_ScrollView = null;
    public UIGrid m_UIGrid = null;

    /// <summary>
    /// Becomes true only after a pass finds achievements; while it is false, Update repopulates
    /// each frame.
    /// </summary>
    private bool populated = false;

    private static UIScreen_WPAchievements s_Instance = null;
    /// <summary>
    /// Each construction overwrites the static instance that GetInstance returns.
    /// </summary>
    public UIScreen_WPAchievements() { s_Instance = this; }

    public void Update()
    {
        if (!populated)
        {
            PopulateAchievementsList();
        }
    }

    //- Unity Start  
    public void Start()
    {
        // Hides the template so that only clones appear in the list.
        m_AchievementPanelTemplate.SetActive(false);
        // Eight rows: two score rows plus room for six achievements before the pool has to grow.
        while (m_AchievementPanelList.Count<8)
        {
            m_AchievementPanelList.Add(AllocAchievementPanel());
        }
    }


    // Static Functions
    public static UIScreen_WPAchievements GetInstance() { return s_Instance; }

    public override void Process(float fTimeStep) { }
    public override void Enter() { PopulateAchievementsList(); }

    private void PopulateScores()
    {
        GlobalWPAchievementPanel pPanel = m_AchievementPanelList[0].GetComponent<GlobalWPAchievementPanel>();
        pPanel.SetScore(Text.Get("STR_ACHI_TOTALSCORE"), GetTotalScore(), "TotalScore");
        NGUITools.SetActive(m_AchievementPanelList[0], true);


        GlobalWPAchievementPanel pPanel2 = m_AchievementPanelList[1].GetComponent<GlobalWPAchievementPanel>();
        pPanel2.SetScore(Text.Get("STR_ACHI_ZOMBIESKILLED"), GetZombiesKilled(), "TotalZombiesKilled");
        NGUITools.SetActive(m_AchievementPanelList[1], true);
    }

    private void PopulateAchievementsList()
    {
        // Writes rows 0 and 1, so the pool must already hold at least two entries.
        PopulateScores();

        List<Achievement> allAchievements = PTAchievements.GetInstance().GetAchievements();

        // For example, 10 achievements need 12 rows, so four are added to the initial eight.
        while (m_AchievementPanelList.Count < allAchievements.Count + 2)
        {
            m_AchievementPanelList.Add(AllocAchievementPanel());
        }

        for (int i = 2; i < allAchievements.Count + 2; i++)
        {
            GlobalWPAchievementPanel pPanel = m_AchievementPanelList[i].GetComponent<GlobalWPAchievementPanel>();
            pPanel.SetAchievement(allAchievements[i - 2]);

            NGUITools.SetActive(m_AchievementPanelList[i], true);
        }

        // For example, 3 achievements with 8 pooled rows hides indices 5 to 7.
        for (int i = allAchievements.Count + 2; i < m_AchievementPanelList.Count; i++)
        {
            NGUITools.SetActive(m_AchievementPanelList[i], false);
        }

        // Resets the scroll, repositions the grid, lets the anchor recalculate, then resets the
        // scroll again so its position matches the new layout.
        m_ScrollView.ResetPosition();
        m_UIGrid.Reposition();

        FrontEndScrollViewAnchor anchor = m_ScrollView.GetComponent<FrontEndScrollViewAnchor>();
        if (anchor != null)
            anchor.ForceRecalc();

        m_ScrollView.ResetPosition();

        // An empty achievement list leaves this false, so Update retries on the next frame.
        populated = (allAchievements.Count > 0);
    }
    
    private GameObject AllocAchievementPanel()
    {
        // The clone is parented under m_AchievementPanelParent with an identity local transform,
        // so the grid lays it out from zero offset and unit scale.
        GameObject pPanel = (GameObject)GameObject.Instantiate(m_AchievementPanelTemplate);
        pPanel.transform.parent = m_AchievementPanelParent.transform;
        pPanel.transform.localPosition = Vector3.zero;
        pPanel.transform.localScale = Vector3.one;
        pPanel.transform.localRotation = Quaternion.identity;
        return pPanel;
    }


    public override void ButtonPressed(string strButton)
    {
        if (strButton == "Back" || strButton == "HWBack")
        {
            // Back, including the hardware back button, always opens ChallengeMap rather than the
            // previous screen.
            m_ScreenManager.ActivateScreen("ChallengeMap");
        }
        else if (strButton == "GotoShop")
        {
            m_ScreenManager.ActivateScreen("ShopSelect");
        }
        else if (strButton == "EnergyRefill")
        {
            Energy.DisplayRefillScreen();
        }
    }

    /// <summary>
    /// Same effect as pressing Back.
    /// </summary>
    public void ContinueButtonPressed()
    {
        ButtonPressed("Back");
    }
    


    private string GetTotalScore()
    {
        return GameData.GetInstance().GetPlayerData().GetCurrentScore().ToString();
    }

    private string GetZombiesKilled()
    {
        return GameData.GetInstance().GetPlayerData().GetZombiesKilled().ToString();
    }
}
