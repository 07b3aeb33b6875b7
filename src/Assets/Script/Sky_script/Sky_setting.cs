/*
 * Holds global static settings and grants rewards by ID. setGameData sends an ID to cash, mod
 * points, gold, a weapon or a perk count. AddLevelValue raises the liveness meter, saves it and
 * refreshes the Liveness screen if one is registered. Awake keeps the object across scenes and
 * lowers PayDif to 9 on GooglePlay.
 */
using System;
using UnityEngine;


public class Sky_setting : MonoBehaviour
{
    /************ all values are defined here **************/

    public static PhonePlatform pla = PhonePlatform.other;
    /// <summary>
    /// Sky_DoubleLable shows "Plus" only when both double flags are 1, and "Double" otherwise.
    /// </summary>
    public static int buy_gold_double = 2;
    public static int buy_coin_double = 2;
    public static bool firstbuy = true;
    public static bool showWeaponPanel = false;
    public static string lastWeaponID = string.Empty;
    public static bool LevelFail = false;
    public static bool hasShowAnnouncement = false;
    public static string levelName = string.Empty;
    public static bool FirstUpWeapon = false;
    public static int PayDif = 10;
    public static IAPItem iapItem = new IAPItem();
    public static bool DealOpen = true; // If deal should be opened;

    public static string XmlFileNameWhichChanged = string.Empty;

    void Awake()
    {
        DontDestroyOnLoad(this);
        if (pla == PhonePlatform.GooglePlay)
        {
            PayDif = 9;
        }
    }

    void Start()
    {
        iapItem = new IAPItem(string.Empty, string.Empty, ECurrencyType.Cash, 0, string.Empty, string.Empty, true, 1);
    }

    void OnGUI()
    {
    }

    public static void setGameData(string ID, int num = 0)
    {
        // Null or empty IDs grant nothing.
        if (ID == string.Empty || ID == null)
        {
            return;
        }

        GameDataPlayer player = GameData.GetInstance().GetPlayerData();

        if (ID == "Coin")
        {
            player.AddCurrency(ECurrencyType.Cash, num, true);

        }
        else if (ID == "Mod")
        {
            player.AddCurrency(ECurrencyType.ModPoints, num, true);
        }
        else if (ID == "Gold")
        {
            player.AddCurrency(ECurrencyType.Gold, num, true);
        }
        else if (ID.Contains("Tier"))
        {
            GameData.GetInstance().GetStoreData().RewardItem(ID);

            player.SetActiveWeapon(GameData.GetInstance().GetStoreData().GetWeapon(ID));
        }
        else
        {
            // For example, a stored count of 2 and num 3 saves and sets 5. Enum.Parse throws for
            // an ID that is not an EPerk name, after the new count is already saved.
            int perkNum = GameData.LoadInt("PerkData." + ID + ".m_perkNum", 0);
            GameData.SaveInt("PerkData." + ID + ".m_perkNum", num + perkNum);
            EPerk perkType = (EPerk)Enum.Parse(typeof(EPerk), ID);
            GameDataPerk data = GameData.GetInstance().GetPerkData().GetPerk(perkType);
            data.SetPerkNum(num + perkNum);
        }
    }
    public static void AddLevelValue(float PlusFloat)
    {
        // Capped at 100 whatever m_LevelMax is; for example, 95 plus 10 stores 100.
        UIScreen_Liveness.m_LevelValue = Math.Min(UIScreen_Liveness.m_LevelValue + PlusFloat, 100f);
        PlayerPrefs.SetFloat("UIScreen_Liveness.LevelValue", UIScreen_Liveness.m_LevelValue);
        UIScreen_Liveness US = UIScreenManager.GetInstance().FindScreenByName("Liveness") as UIScreen_Liveness;
        if (US != null)
        {
            US.Refresh();
        }
    }
}
