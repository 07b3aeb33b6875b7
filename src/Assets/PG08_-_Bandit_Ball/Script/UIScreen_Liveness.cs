/*
 * Daily activity meter with a once-per-day prize. The static m_LevelValue is kept in PlayerPrefs
 * under "UIScreen_Liveness.LevelValue" and is raised by Sky_setting.AddLevelValue. The
 * "FirstLiveness" flag is 0 while today's prize is unclaimed and 1 after claiming. Init resets the
 * meter to 10 and clears the flag when the device day changes. Refresh then draws the bars and
 * enables the claim button. GetPrizeButtonPress grants a random LivenessData reward and shows it
 * in the LuckMessBox popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class UIScreen_Liveness : UIScreen
{
    public UISprite ButtonLevelSprite;
    public UISprite PanelLevelSprite;
    public UILabel PanelLevelable;

    public UIScreenButton GetLivenessButton;
    public float m_LevelMax = 100;
    /// <summary>
    /// Static so AddLevelValue can change it without a screen instance; it is shared by all
    /// instances.
    /// </summary>
    public static float m_LevelValue;
    private bool IsGetPrize;

    public AudioClip sting;
    public GameObject m_LuckMessageBox;
    public UISprite PrizeSprite;
    public GameObject star;

    public void Refresh()
    {
        // For example, 50 of 100 gives 0.5, so the button bar is 56 wide and the panel bar 192;
        // the int cast truncates.
        ButtonLevelSprite.width = (int)(112 * GetFillAmount(m_LevelValue));
        PanelLevelSprite.width = (int)(384 * GetFillAmount(m_LevelValue));
        PanelLevelable.text = m_LevelValue.ToString();
        // The prize can only be claimed at a full meter while today's flag is still 0.
        if (m_LevelValue >= m_LevelMax && PlayerPrefs.GetInt("UIScreen_Liveness.FirstLiveness", 0) == 0)
        {
            GetLivenessButton.isEnabled = true;
            PrizeSprite.spriteName = "Prize";
            star.SetActive(true);
        }
        else
        {
            GetLivenessButton.isEnabled = false;
            PrizeSprite.spriteName = "PrizeGraw";
            star.SetActive(false);
        }
        // After claiming, the panel bar is greyed and the button bar hidden until the next day's
        // reset.
        if (PlayerPrefs.GetInt("UIScreen_Liveness.FirstLiveness", 0) == 0)
        {
            ButtonLevelSprite.gameObject.SetActive(true);
            PanelLevelSprite.color = new Color(1, 1, 1);
        }
        else
        {
            PanelLevelSprite.color = new Color(0.3f, 0.3f, 0.3f);
            ButtonLevelSprite.gameObject.SetActive(false);
        }
    }

    private float GetFillAmount(float LevelValue)
    {
        // The ratio is not clamped here; AddLevelValue caps the stored value at 100.
        return LevelValue / m_LevelMax;
    }
    public override void Init()
    {
        DateTime ServerTime = PTServerTime.GetDeviceDateTime();
        Debug.Log("Sky_" + ServerTime.ToString());
        // On first run no time is stored, so the meter starts at 10 and now is saved as the last
        // prize time.
        string LastGetTime = PlayerPrefs.GetString("LastGetPrizeTime", string.Empty);
        if (LastGetTime == string.Empty)
        {
            m_LevelValue = 10;
            PlayerPrefs.SetFloat("UIScreen_Liveness.LevelValue", 10);
            PlayerPrefs.SetString("LastGetPrizeTime", ServerTime.ToString());
        }
        // The default of -1 tells a missing key apart from a stored 0.
        int FirstGetPrize = PlayerPrefs.GetInt("UIScreen_Liveness.FirstLiveness", -1);
        if (FirstGetPrize == -1)
            PlayerPrefs.SetInt("UIScreen_Liveness.FirstLiveness", 0);
        DateTime LastTime = DateTime.Parse(PlayerPrefs.GetString("LastGetPrizeTime", "01/01/2000 00:00:00"));
        // A reset happens only when now is later than the stored time and has a different day of
        // year; the year itself is not compared.
        if (ServerTime.CompareTo(LastTime) > 0 && ServerTime.DayOfYear != LastTime.DayOfYear)
        {
            PlayerPrefs.SetInt("UIScreen_Liveness.FirstLiveness", 0);
            m_LevelValue = 10;
            Debug.Log("================================Force reset to 10!");
            PlayerPrefs.SetFloat("UIScreen_Liveness.LevelValue", 10);
        }
        int isFirst = PlayerPrefs.GetInt("UIScreen_Liveness.FirstLiveness", 0);
        // Once claimed, the meter is shown full for the rest of the day.
        if (isFirst == 1)
        {
            m_LevelValue = m_LevelMax;
            PlayerPrefs.SetFloat("UIScreen_Liveness.LevelValue", m_LevelValue);
            Refresh();
        }
        else
        {
            m_LevelValue = PlayerPrefs.GetFloat("UIScreen_Liveness.LevelValue", 0);
            Refresh();
        }
    }
    public void GetPrizeButtonPress()
    {
        List<LivenessDataItem> ListLDI = LivenessData.Instance().items;
        // Unity's int Random.Range excludes the maximum, so with 5 items an index from 1 to 4 is
        // drawn.
        int RandomNumber = UnityEngine.Random.Range(1, ListLDI.Count);
        foreach (LivenessDataItem LDI in ListLDI)
        {
            // Every item with the drawn index is granted; if none matches, nothing is granted and
            // the flag stays unchanged.
            if (LDI.index == RandomNumber)
            {
                Sky_setting.setGameData(LDI.ID, LDI.Count);
                // The flag is set before OpenBox, so the Refresh inside OpenBox already disables
                // the claim button.
                PlayerPrefs.SetInt("UIScreen_Liveness.FirstLiveness", 1);
                PlayerPrefs.SetString("LastGetPrizeTime", PTServerTime.GetDeviceDateTime().ToString());
                OpenBox(LDI, LDI.Count);
            }
        }
    }
    public override void Enter()
    {
        Refresh();
    }
    private void OpenBox(LivenessDataItem LDI, int num)
    {
        m_LuckMessageBox.GetComponent<LuckMessBox>().obj.spriteName = LDI.SpriteName;
        // Rewards whose ID contains "Premium" show a half-height icon and no count label.
        if (LDI.ID.Contains("Premium"))
        {
            m_LuckMessageBox.GetComponent<LuckMessBox>().obj.height = 75;
            m_LuckMessageBox.GetComponent<LuckMessBox>().num.gameObject.SetActive(false);
        }
        else
        {
            m_LuckMessageBox.GetComponent<LuckMessBox>().obj.height = 150;
            m_LuckMessageBox.GetComponent<LuckMessBox>().num.gameObject.SetActive(true);

        }
        m_LuckMessageBox.GetComponent<LuckMessBox>().num.text = "X" + num;
        // The popup grows to full size over half a second; CloseBox shrinks it back to zero.
        iTween.ScaleTo(m_LuckMessageBox, new Vector3(1.0f, 1.0f, 1.0f), 0.5f);
        Refresh();
    }
    private void CloseBox()
    {
        iTween.ScaleTo(m_LuckMessageBox, new Vector3(0.0f, 0.0f, 0.0f), 0.5f);
    }

    public override void ButtonPressed(string strButton)
    {
        if (strButton == "Back" || strButton == "HWBack")
        {
            m_ScreenManager.Back();
        }
        else if (strButton == "GotoShop")
        {
            m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.DoNotAddToBackStack);
        }
        else if (strButton == "EnergyRefill")
        {
            Energy.DisplayRefillScreen();
        }
    }
    public void OkButtonPressed()
    {
        m_ScreenManager.Back();
    }
}
