/*
 * Keeps a static catalogue of purchasable packs and runs a small purchase state machine around it.
 * PurchaseProduct stores the product and the result callbacks and moves to Purchasing. The Android
 * billing bridge, hooked up in Start, reports back through AndroidPurchaseFinished. That handler
 * goes through PurchaseResult, which logs analytics, calls the stored callback and returns to
 * Idle, and then grants the item and shows a dialog. Catalogue lookups scan s_Items in order, and
 * s_Items_Copy holds the starting values so the first-purchase multiplication can be undone; the
 * suspend and resume handlers park a purchase so it can be sent again a second after returning.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Collections.Generic;

public class PTInAppPurchasing : MonoBehaviour
{

	/// <summary>
	/// Tracks where the single shared purchase flow is; CanPurchase allows a new purchase only in
	/// Idle.
	/// </summary>
	public enum EPurchasingState
    {
        Idle,
        Purchasing,                 // user selected a product to purchase
        AwaitingConfirmation,       // user is currently entering confirmation details
        RestoringPreviousTransactions,
	    Suspended                   // if app was suspended whilst purchasing, put back in this state once we have silently checked with store
	}

    /// <summary>
    /// In Restoring mode PurchaseResult only forwards results to TransactionCompleted, and
    /// PurchaseInProg leaves the state unchanged.
    /// </summary>
    public enum EPurchaseMode
    {
        Normal,
        Restoring
    }

    /// <summary>
    /// Refresh period in seconds for StoreIsReachable_flag; CheckConnecTime starts at the same
    /// value, so the first Update call refreshes the flag straight away.
    /// </summary>
    private const float CheckConnectivityTime = 3f;
    /// <summary>
    /// Cached answer returned by StoreIsReachable; it stays false until Update first samples
    /// StoreIsReachable_.
    /// </summary>
    private static bool StoreIsReachable_flag = false;
    private static float CheckConnecTime = 3f;
    private static EPurchasingState s_State = EPurchasingState.Idle;
    private static EPurchaseMode s_Mode = EPurchaseMode.Normal;

    /// <summary>
    /// Product name of the current purchase; on success PurchaseResult passes it to the ended
    /// callback in place of the incoming store text.
    /// </summary>
    private static string s_Purchase = null;


    /// <summary>
    /// Sent to analytics as PackageID; AndroidPurchaseFinished sets it to the GameID reported by
    /// the bridge.
    /// </summary>
    public static string s_PurchaseID = null;
    /// <summary>
    /// Sent to analytics as MoneyPaid, alongside s_PurchaseCurrency as Currency.
    /// </summary>
    private static string s_PurchasePrice = null;
    private static string s_PurchaseCurrency = null;
    /// <summary>
    /// Symbols that RemoveUnsupportedCurrencySymbols strips from formatted prices, checked in this
    /// order.
    /// </summary>
    private static char[] m_unsupportedCurrencySymbols =
        {
            '\u00A5', // ¥ yen
            '\u20B9', // ₹ indian rupee
            '\u20B1', // ₱ philippine peso
            '\u20A9', // ₩ south korean won
            '\u20AD', // ₭ lao kip
            '\u20A1', // ₡ costa rican colon
            '\u20A3', // ₣ french franc
            '\u20A6', // ₦ nigerian naira
            '\u20AE', // ₮ mongolian tugrik
            '\u20B4', // ₴ ukrainian hryvnia
            '\u0E3F', // ฿ Thai baht
            '\u20BA', // ₺ Turkey lira
        };

    /// <summary>
    /// The body is empty, so every Log call in this class produces no output; only the string
    /// concatenation in its arguments still runs.
    /// </summary>
    public static void Log(string strString = "")
    {
    }

    /// <summary>
    /// The live catalogue. Every lookup scans it in order, and GetSmallestIAPToCoverCost steps to
    /// neighbouring indices, which yields larger packs only while each currency's packs stay
    /// grouped in ascending order. Entry i must describe the same product as s_Items_Copy[i],
    /// because relaseItem restores values by index; Value fields here are changed in place by the
    /// first-purchase multiplication in GetIAPItem.
    /// </summary>
    private static IAPItem[] s_Items = {

        new IAPItem("Coins_0", "gunfinger_coins_smallest", ECurrencyType.Cash, 15000,    null,      null,              true, 6f),
        new IAPItem("Coins_1", "gunfinger_coins_small", ECurrencyType.Cash, 31000,        "STR_10PC",null,              true, 12f),
        new IAPItem("Coins_2", "gunfinger_coins_medium", ECurrencyType.Cash, 49000,       "STR_20PC","STR_MOSTPOPULAR", true, 18f),
        new IAPItem("Coins_3", "gunfinger_coins_medium2", ECurrencyType.Cash, 88000,      "STR_30PC",null,              true, 30f),
        new IAPItem("Coins_4", "gunfinger_coins_large", ECurrencyType.Cash, 220000,       "STR_40PC",null,              true, 68f),
        new IAPItem("Coins_5", "gunfinger_coins_largest", ECurrencyType.Cash, 460000,     "STR_50PC","STR_BESTVALUE",   true, 128f),
        new IAPItem("Gold_0", "gunfinger_gold_smallest", ECurrencyType.Gold, 30,          null,      null,              true, 6f),
        new IAPItem("Gold_1", "gunfinger_gold_small", ECurrencyType.Gold, 65,             "STR_10PC",null,              true, 12f),
        new IAPItem("Gold_2", "gunfinger_gold_medium", ECurrencyType.Gold, 105,           "STR_20PC","STR_MOSTPOPULAR", true, 18f),
        new IAPItem("Gold_3", "gunfinger_gold_medium2", ECurrencyType.Gold, 190,          "STR_30PC",null,              true, 30f),
        new IAPItem("Gold_4", "gunfinger_gold_large", ECurrencyType.Gold, 480,            "STR_40PC",null,              true, 68f),
        new IAPItem("Gold_5", "gunfinger_gold_largest", ECurrencyType.Gold, 1000,         "STR_50PC","STR_BESTVALUE",   true, 128f),

        new IAPDealItem("Deal_1", "gunfinger_pack_1", "PistolTier1Premium_1", "ShotgunTier1Premium_1", "MachineGunTier1Premium_1", "Coins_0", "Gold_0", 24, false, 15f),
        new IAPDealItem("Deal_2", "gunfinger_pack_2", "PistolTier2Premium_1", "ShotgunTier2Premium_1", "MachineGunTier2Premium_1", "SniperRifleTier2Premium_1", "Gold_0", 24, false, 35f),
        new IAPDealItem("Deal_3", "gunfinger_pack_3", "PistolTier3Premium_1", "ShotgunTier3Premium_1", "MachineGunTier3Premium_1", "SniperRifleTier3Premium_1", "Gold_0", 24, false, 65f),
        new IAPCurrencyPackItem ("CrazyDeal_1", "gunfinger_crazy_deal", 195 , 100000, null, null, false, Sky_setting.PayDif), //crazy deal
        new IAPCurrencyPackItem ("CrazyDeal_2", "gunfinger_insane_deal", 230 , 100000, null, null, false, 12f), //insane deal

    };



    /// <summary>
    /// GameID to send again after a suspended purchase resumes; PurchaseResult clears it.
    /// </summary>
    private static string s_CurrentItemPurchasing = null;
    /// <summary>
    /// Set by OnAppResume and consumed by UpdateDelayForcePurchase after its one-second wait.
    /// </summary>
    private static bool s_SuspendedPurchasePending = false;
    private static float s_SuspendedPurchaseTimer   = 0f;


    /// <summary>
    /// Only a purchase that OnAppSuspend moved to Suspended, and that still has an item name, is
    /// queued to be sent again; the timer restarts so the wait is measured from this resume.
    /// </summary>
    public static void OnAppResume()
    {
        if (s_State == EPurchasingState.Suspended && s_CurrentItemPurchasing != null)
        {
            s_SuspendedPurchasePending = true;	// flag to wait 1 second before resuming purchase
            s_SuspendedPurchaseTimer = 0f;
        }
    }
    /// <summary>
    /// Cancels any queued resend first, so a suspend during the one-second wait drops it; only the
    /// Purchasing state is parked, and AwaitingConfirmation or Restoring states are left as they
    /// are.
    /// </summary>
    public static void OnAppSuspend()
    {
        s_SuspendedPurchasePending = false;	// we'll have to start the purchase over again
        s_SuspendedPurchaseTimer = 0f;
        if (s_State == EPurchasingState.Purchasing)
        {
            s_State = EPurchasingState.Suspended;
        }
    }

    /// <summary>
    /// Adds up frame time while a resend is queued. The first frame that passes one second sends
    /// the stored item to the store manager with argument 1 and clears the queue. At 60 frames per
    /// second that is about the 61st frame.
    /// </summary>
    private static void UpdateDelayForcePurchase()
    {
        if (s_SuspendedPurchasePending)
        {
            s_SuspendedPurchaseTimer += Time.deltaTime;
            if (s_SuspendedPurchaseTimer > 1f && s_CurrentItemPurchasing != null)
            {
		        PTStoreManager.GetInstance().purchaseProduct( s_CurrentItemPurchasing, 1 );
                s_SuspendedPurchasePending = false;
                s_SuspendedPurchaseTimer = 0f;
            }
        }
    }

    /// <summary>
    /// On the first call made while Sky_setting.firstbuy is true, it multiplies the Value of every
    /// non-zero entry whose GameID contains Gold by buy_gold_double, and of every one containing
    /// Coins by buy_coin_double. The search then returns the first entry whose GameID matches
    /// exactly, or null. Example: with a factor of 2, Gold_0 goes from 30 to 60.
    /// </summary>
    public static IAPItem GetIAPItem( string GameID )
    {
        //首次购买奖励翻倍
        for (int i = 0; i < s_Items.Length; i++)
        {
            if (s_Items[i].Value!=0 && Sky_setting.firstbuy)
            {
                //改gold银币
                if (s_Items[i].GameID.Contains("Gold"))
                {
                    s_Items[i].Value = s_Items[i].Value* Sky_setting.buy_gold_double;
                }
                if (s_Items[i].GameID.Contains("Coins"))
                {
                    s_Items[i].Value = s_Items[i].Value* Sky_setting.buy_coin_double;
                }
            }
            }
            // The flag is cleared on every call, including calls whose GameID is not found, so the
            // multiplication happens at most once until firstbuy is set again.
            Sky_setting.firstbuy = false;
        for( int i = 0; i < s_Items.Length; i++ )
        {
            if( s_Items[i].GameID == GameID )
            {
                return s_Items[i] ;
            }
        }
        return null;
    }

   
    //同步银币
    private static IAPItem[] s_Items_Copy = {

        new IAPItem("Coins_0", "gunfinger_coins_smallest", ECurrencyType.Cash, 15000,    null,      null,              true, 6f),
        new IAPItem("Coins_1", "gunfinger_coins_small", ECurrencyType.Cash, 31000,        "STR_10PC",null,              true, 12f),
        new IAPItem("Coins_2", "gunfinger_coins_medium", ECurrencyType.Cash, 49000,       "STR_20PC","STR_MOSTPOPULAR", true, 18f),
        new IAPItem("Coins_3", "gunfinger_coins_medium2", ECurrencyType.Cash, 88000,      "STR_30PC",null,              true, 30f),
        new IAPItem("Coins_4", "gunfinger_coins_large", ECurrencyType.Cash, 220000,       "STR_40PC",null,              true, 68f),
        new IAPItem("Coins_5", "gunfinger_coins_largest", ECurrencyType.Cash, 460000,     "STR_50PC","STR_BESTVALUE",   true, 128f),
        new IAPItem("Gold_0", "gunfinger_gold_smallest", ECurrencyType.Gold, 30,          null,      null,              true, 6f),
        new IAPItem("Gold_1", "gunfinger_gold_small", ECurrencyType.Gold, 65,             "STR_10PC",null,              true, 12f),
        new IAPItem("Gold_2", "gunfinger_gold_medium", ECurrencyType.Gold, 105,           "STR_20PC","STR_MOSTPOPULAR", true, 18f),
        new IAPItem("Gold_3", "gunfinger_gold_medium2", ECurrencyType.Gold, 190,          "STR_30PC",null,              true, 30f),
        new IAPItem("Gold_4", "gunfinger_gold_large", ECurrencyType.Gold, 480,            "STR_40PC",null,              true, 68f),
        new IAPItem("Gold_5", "gunfinger_gold_largest", ECurrencyType.Gold, 1000,         "STR_50PC","STR_BESTVALUE",   true, 128f),


        new IAPDealItem("Deal_1", "gunfinger_pack_1", "PistolTier1Premium_1", "ShotgunTier1Premium_1", "MachineGunTier1Premium_1", "Coins_0", "Gold_0", 24, false, 15f),
        new IAPDealItem("Deal_2", "gunfinger_pack_2", "PistolTier2Premium_1", "ShotgunTier2Premium_1", "MachineGunTier2Premium_1", "SniperRifleTier2Premium_1", "Gold_0", 24, false, 35f),
        new IAPDealItem("Deal_3", "gunfinger_pack_3", "PistolTier3Premium_1", "ShotgunTier3Premium_1", "MachineGunTier3Premium_1", "SniperRifleTier3Premium_1", "Gold_0", 24, false, 65f),
        new IAPCurrencyPackItem ("CrazyDeal_1", "gunfinger_crazy_deal", 195 , 100000, null, null, false, Sky_setting.PayDif),
        new IAPCurrencyPackItem ("CrazyDeal_2", "gunfinger_insane_deal", 230 , 100000, null, null, false, 12f)

    };

    /// <summary>
    /// Display titles keyed by GameID, filled in Start; GetProductTitle indexes the map directly,
    /// so a GameID missing here throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, string> IapNameCn = new Dictionary<string, string>();

    /// <summary>
    /// Copies the starting Value from s_Items_Copy at the same index into each non-zero entry whose
    /// GameID contains paytype, undoing the multiplication for that currency; for example "Gold"
    /// puts Gold_0 back to 30.
    /// </summary>
    public static void relaseItem(string paytype)
    {
        for (int i = 0; i < s_Items.Length; i++)
        {
            if (s_Items[i].Value != 0)
            {
                if (s_Items[i].GameID.Contains(paytype))
                    s_Items[i].Value = s_Items_Copy[i].Value;
            }
        }
    }
    /// <summary>
    /// Picks the entry of the given type with the lowest Value that is still at or above iCurrency;
    /// on ties the first one wins. It then walks up to iPackOffset places further along the array
    /// and keeps the last entry of the same type it meets. With the starting table, Cash 20000
    /// selects Coins_1 (31000) and an offset of 2 gives Coins_3. Gold 900 selects Gold_5, and an
    /// offset of 1 stays there because the next entry is a deal. If no pack covers the cost, nIndex
    /// stays 0 and only the offset walk can produce a result.
    /// </summary>
    public static IAPItem GetSmallestIAPToCoverCost(ECurrencyType Type, int iCurrency, int iPackOffset = 0)
    {
        DebugUtil.Assert(iPackOffset >= 0, "Invalid iPackOffset");

        IAPItem Item = null;
        int nIndex = 0;

        for (int i = 0; i < s_Items.Length; i++)
        {
            if (s_Items[i].Type == Type && s_Items[i].Value >= iCurrency)
            {
                if ((Item == null) || (s_Items[i].Value < Item.Value))
                {
                    Item = s_Items[i];
                    nIndex = i;
                }
            }
        }

        if (iPackOffset > 0)
        {
            for (int i = 1; i <= iPackOffset; i++)
            {
                if (nIndex + i < s_Items.Length && s_Items[nIndex + i].Type == Type)
                {
                    Item = s_Items[nIndex + i];
                }
            }
        }

        return Item;
    }

    /// <summary>
    /// Linear scan for the first exact GameID match; StoreConnectID is null whenever false is
    /// returned.
    /// </summary>
    public static bool GetStoreConnectID( string GameID, out string StoreConnectID )
    {
        for( int i = 0; i < s_Items.Length; i++ )
        {
            if( s_Items[i].GameID == GameID )
            {
                StoreConnectID = s_Items[i].StoreConnectID;
                return true;
            }
        }
        StoreConnectID = null;
        return false;
    }

    /// <summary>
    /// The reverse of GetStoreConnectID, using the same first-match scan over StoreConnectID.
    /// </summary>
    public static bool GetGameID( string StoreConnectID, out string GameID )
    {
        for( int i = 0; i < s_Items.Length; i++ )
        {
            if( s_Items[i].StoreConnectID == StoreConnectID )
            {
                GameID = s_Items[i].GameID;
                return true;
            }
        }
        GameID = null;
        return false;
    }

    /// <summary>
    /// Returns the first IAPDealItem in catalogue order that reports itself purchasable, so Deal_1
    /// is chosen over Deal_2 when both are available.
    /// </summary>
    public static IAPDealItem GetAvailableDeal()
    {
        for( int i = 0; i < s_Items.Length; i++ )
        {
            IAPDealItem Deal = s_Items[i] as IAPDealItem;
            if( Deal != null && Deal.IsAvailableToPurchase() )
            {
                return Deal;
            }
        }
        return null;
    }


    /// <summary>
    /// Fills the static title map with Add, which throws ArgumentException on a repeated key, so a
    /// second Start on any instance would throw while the map lives.
    /// </summary>
    void Start()
    {
        IapNameCn.Add("Coins_0", "小额银币");
        IapNameCn.Add("Coins_1", "一把银币");
        IapNameCn.Add("Coins_2", "一箱银币");
        IapNameCn.Add("Coins_3", "一袋银币");
        IapNameCn.Add("Coins_4", "大额银币");
        IapNameCn.Add("Coins_5", "巨额银币");
        IapNameCn.Add("Gold_0", "一把金条");
        IapNameCn.Add("Gold_1", "一堆金条");
        IapNameCn.Add("Gold_2", "一箱金条");
        IapNameCn.Add("Gold_3", "一车金条");
        IapNameCn.Add("Gold_4", "大额金条");
        IapNameCn.Add("Gold_5", "巨额金条");
        IapNameCn.Add("Deal_1", "入门礼包");
        IapNameCn.Add("Deal_2", "威力礼包");
        IapNameCn.Add("Deal_3", "超能礼包");
        IapNameCn.Add("CrazyDeal_1", "超值礼包");
        IapNameCn.Add("CrazyDeal_2", "疯狂大礼包");
        // Purchase results reach AndroidPurchaseFinished only after this Start has run.
        AndroidInterface.PurchaseFinished += AndroidPurchaseFinished;
    }

    // The Android billing bridge answers each AndroiaStartPurchase here. A paid answer grants the item, and the
    // first pack of gold or of coins bought ends the first-buy doubling of that currency.
    private static void AndroidPurchaseFinished(string strGameID, bool bPaid)
    {
        // Both fields are set before PurchaseResult, which reads s_Purchase as the success message
        // and s_PurchaseID as the analytics PackageID.
        s_Purchase = strGameID;
        s_PurchaseID = strGameID;
        // PurchaseResult runs before GameData.PurchaseMade, so the analytics balances and the
        // ended callback reflect the state from before the grant.
        PurchaseResult(bPaid ? EPurchaseResult.Succeeded : EPurchaseResult.Failed, strGameID);

        string strMessage = Text.Get("STR_PURCHASE_FAILED");
        if (bPaid)
        {
            // strGameID must be a catalogue GameID, because GetIAPItem returns null otherwise;
            // this call can also apply the first-purchase multiplication if Sky_setting.firstbuy
            // is still set.
            ECurrencyType eType = GetIAPItem(strGameID).Type;
            GameData.GetInstance().PurchaseMade(strGameID);
            if (eType == ECurrencyType.Gold)
            {
                // Setting the factor to 1 and restoring the table values ends the bonus for gold
                // only; coin values keep any multiplication until a coin pack is bought.
                Sky_setting.buy_gold_double = 1;
                relaseItem("Gold");
            }
            else if (eType == ECurrencyType.Cash)
            {
                Sky_setting.buy_coin_double = 1;
                relaseItem("Coins");
            }
            // Saved after the grant and the factor change.
            GameData.GetInstance().Save();
            strMessage = Text.Get("STR_PURCHASE_SUCCEEDED") + GetProductTitle(strGameID);
        }

        // The dialog is shown for failures too, with the failure text under the product title.
        UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup(GetProductTitle(strGameID), strMessage, true, true, null, null);
        UIScreenManager.GetInstance().ActivateScreen("Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog);
    }


    public static EPurchasingState GetState()
    {
        return s_State;
    }


    /// <summary>
    /// Returns the value cached by Update, so it can trail the real state by up to
    /// CheckConnectivityTime seconds.
    /// </summary>
    public static bool StoreIsReachable()
    {
        return StoreIsReachable_flag;
    }

    /// <summary>
    /// Always reports the store as reachable.
    /// </summary>
    private static bool StoreIsReachable_()
    {

        //platform specific implementation here
        return true;
    }

    public static bool ProductDataAvailable()
    {
        //platform specific implementation here

        return true;
    }


    // can only call Purchase if idle (i.e. not currently in the middle of a purchase)
    public static bool CanPurchase()
    {
        //platform specific implementation here
        return s_State == EPurchasingState.Idle;
    }

    //platform specific implementation here
    // call PurchaseProduct to initiate a purchase of the named item. The name given here must match
    // that given with RequestProductData.
    public static bool PurchaseProduct(string ProductName, PTStoreManager.PurchaseEndedDelegate purchaseEnded = null, PTStoreManager.SimplePurchaseDelegate purchaseInProg = null)
    {
        Log("ERROR : Platform implementation not found");

        // The callbacks go into PTStoreManager's static fields and each call replaces them, so
        // PurchaseResult and PurchaseInProg notify only the most recent caller.
        PTStoreManager.s_PurchaseEndedDelegate = purchaseEnded;
        PTStoreManager.s_PurchaseInProgDelegate = purchaseInProg;

        // No store request is made here; the state and product name wait for a result through
        // AndroidPurchaseFinished. Callers check CanPurchase first, because this method overwrites
        // any pending product.
        s_State = EPurchasingState.Purchasing;
        s_Purchase = ProductName;


        return true;

    }

    // Force method get updated purchase data.
    public static void ForceUpdatePurchases()
    {
        // Does nothing while the cached reachability flag is false; otherwise it requests store
        // data for the StoreConnectID of every catalogue entry, in catalogue order.
        if (StoreIsReachable() == true)
        {
			Debug.Log("*** Updating Purchases");	

            string[] storeIDs = new string[s_Items.Length];
            for (int i = 0; i < s_Items.Length; i++)
            {
                storeIDs[i] = s_Items[i].StoreConnectID;
            }
            PTStoreManager.GetInstance().RequestStoreProductData(storeIDs);
        }
    }

    // Call Update at regular intervals to check connectivity (if this is required to determine whether store is reachable)
    public static void Update(float fTimeStep)
    {
        // Adds the time step passed by the caller. The flag is refreshed every 3 seconds, and on
        // the very first call because the counter starts at 3.
        CheckConnecTime += fTimeStep;
        if (CheckConnecTime >= CheckConnectivityTime)
        {
            CheckConnecTime = 0f;
            StoreIsReachable_flag = StoreIsReachable_();
        }
    }


    /// <summary>
    /// Common end point of a purchase. It clears the resend item, then either hands the result to
    /// TransactionCompleted in Restoring mode, or builds a result label, logs two analytics events,
    /// calls the stored ended callback and returns to Idle.
    /// </summary>
    private static void PurchaseResult(EPurchaseResult result, string strMessage)
    {
        PTInAppPurchasing.Log(result + ", " + strMessage);
        s_CurrentItemPurchasing = null;

        if (s_Mode == EPurchaseMode.Restoring)
        {
            // Restoring results skip the analytics, the callback and the state change.
            TransactionCompleted(result, PTStoreManager.GetInstance().ExtractStrStoreConnectID(strMessage));
            return;
        }

        string strresult = "Unknown";
        switch (result)
        {
            case EPurchaseResult.Succeeded:
                PTInAppPurchasing.Log("Success! " + strMessage);
                // On success the callback receives the product name recorded for the purchase
                // instead of the incoming text; a Failed result passes the incoming text through
                // unchanged.
                strMessage = s_Purchase;
                strresult = "Success";
                break;

            case EPurchaseResult.Cancelled:
                PTInAppPurchasing.Log("Cancelled! " + strMessage);
                strresult = strMessage = "Cancelled";
                break;

            case EPurchaseResult.Failed:
                strresult = "Failed";
                PTInAppPurchasing.Log("Failed! " + strMessage);
                break;
        }

        //
        // Log purchase event to analytics.
        //
        string strRandomSubID = MathUtil.Md5Sum(SystemInfo.deviceUniqueIdentifier + DateTime.Now.ToString());
        // SubID is an MD5 of the device identifier joined with the current time text. It changes
        // on every call and is shared by both events, so they can be matched.
        Dictionary<string, string> Params = new Dictionary<string, string>();
        Params.Add("SubID", strRandomSubID);
        Params.Add("PackageID", s_PurchaseID);
        Params.Add("PlayerLevel", GameData.GetInstance().GetPlayerData().GetCurrentLevel().ToString());
        Params.Add("CashAtPurchaseTime", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Cash).ToString());
        Params.Add("GoldAtPurchaseTime", GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.Gold).ToString());
        Params.Add("Result", strresult);
        Params.Add("Cheater", PTCheatDetection.HasEverBeenFlaggedACheat() ? "1" : "0");
        Params.Add("MoneyPaid", s_PurchasePrice);
        Params.Add("Currency", s_PurchaseCurrency);

        PTAnalytics.LogEventWithParameters("M_Purchase", Params);

        //
        // Log cheating event to analytics
        //
        Dictionary<string, string> CheatParams = new Dictionary<string, string>();
        // The cheat event is logged for every non-restoring result, whatever the outcome.
        CheatParams.Add("SubID", strRandomSubID);
        CheatParams.Add("Tools", PTCheatDetection.GetCrackInfo());
        CheatParams.Add("AppIntegrity", (PTCheatDetection.IsDeviceCracked() ? "0" : "1"));
        CheatParams.Add("EverCheated", (PTCheatDetection.HasEverBeenFlaggedACheat() ? "1" : "0"));
        CheatParams.Add("TotalActiveTime", PTAnalytics.GetTotalActiveTime().TotalSeconds.ToString());

        PTAnalytics.LogEventWithParameters("S_Cheat", CheatParams);


        // report back to client
        if (PTStoreManager.s_PurchaseEndedDelegate != null)
        {
            PTStoreManager.s_PurchaseEndedDelegate(result, strMessage);
        }

        // Idle is set only after the callback returns, so CanPurchase is still false inside the
        // callback, and a purchase started from there has its Purchasing state replaced by Idle
        // here.
        s_State = EPurchasingState.Idle;
    }

    /// <summary>
    /// Moves a normal purchase to AwaitingConfirmation and calls the in-progress callback stored by
    /// PurchaseProduct; in Restoring mode nothing changes.
    /// </summary>
    private static void PurchaseInProg()
    {
        PTInAppPurchasing.Log();

        if (s_Mode != EPurchaseMode.Restoring)
        {
            s_State = EPurchasingState.AwaitingConfirmation;

            if (PTStoreManager.s_PurchaseInProgDelegate != null)
            {
                PTStoreManager.s_PurchaseInProgDelegate();
            }
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for names that Start did not add to IapNameCn.
    /// </summary>
    public static string GetProductTitle(string strName)
    {
        //platform specific implementation here
        return IapNameCn[strName];
    }

    /// <summary>
    /// Returns the same fixed text for every product.
    /// </summary>
    public static string GetProductDescription(string strName)
    {
        return("NotSupported");
    }

    /// <summary>
    /// Formats the catalogue Price with the current culture, so a price of 6 becomes "6"; it throws
    /// if strName is not a catalogue GameID.
    /// </summary>
    public static string GetProductPrice(string strName)
    {
        double price= GetIAPItem(strName).Price;
        return price.ToString();
    }

    // Get currency as ISO 4217 code e.g. USD for US dollar, GBP for UK Pound.
    public static string GetCurrencyCode(string strName)
    {
        return "CC";
    }

    // Get currency as symbol e.g. $ for US dollar, £ for UK Pound.
    public static string GetCurrencySymbol(string strName)
    {
        return "$";
    }

	/// <summary>
	/// Checks the symbols in array order and removes only the first occurrence of the first one
	/// found, returning at once; text without any of them is returned unchanged.
	/// </summary>
	public static string RemoveUnsupportedCurrencySymbols(string formattedString)
	{
		string newFormattedString = formattedString;
		
		foreach (char currencySymbol in m_unsupportedCurrencySymbols)
		 {
            if (formattedString.Contains(currencySymbol.ToString()))
			{
                string substring = currencySymbol.ToString();
				int index = formattedString.IndexOf(substring);
				newFormattedString = formattedString.Remove(index, substring.Length);
				return  newFormattedString;
			}
		}
		return newFormattedString;
	}
	
    // This is a nicely formatted price (localized), ready to display, e.g. "$1.99"
    public static string GetProductFormattedPrice(string strName)
    {
            double price = GetIAPItem(strName).Price;
            // Always uses the zh-CN culture with two decimals, whatever the device locale, so 6
            // becomes "¥6.00"; the next line strips the yen sign, leaving "6.00".
            string Price = price.ToString("C2", new CultureInfo("zh-CN"));
            Price = RemoveUnsupportedCurrencySymbols(Price);
            return Price;
    }


    // Save all persistent data to disk
    public static void Save()
    {
        // Persists only the entries that are IAPDealItem; Load below reads back the same set.
        for (int i = 0; i < s_Items.Length; i++)
        {
            IAPDealItem deal = s_Items[i] as IAPDealItem;
            if (deal != null)
            {
                deal.Save();
            }
        }
    }

    // Load all persistent data from disk
    public static void Load()
    {
        for (int i = 0; i < s_Items.Length; i++)
        {
            IAPDealItem deal = s_Items[i] as IAPDealItem;
            if (deal != null)
            {
                deal.Load();
            }
        }
    }

    /// <summary>
    /// Unlike Save and Load, this also clears IAPCurrencyPackItem entries.
    /// </summary>
    public static void ClearSave()
    {
        for (int i = 0; i < s_Items.Length; i++)
        {
            IAPDealItem deal = s_Items[i] as IAPDealItem;
            if (deal != null)
            {
                deal.ClearSave();
            }
            IAPCurrencyPackItem cash = s_Items[i] as IAPCurrencyPackItem;
            if (cash != null)
            {
                cash.ClearSave();
            }
        }
    }


    // platform specific implementation here
    // this will tell the store's backend to restore any previously successful transaction.
    public static bool RestoreCompletedTransactions(PTStoreManager.PurchaseEndedDelegate purchaseCompleted)
    {
        // Returns false without contacting the store or calling purchaseCompleted.
        return false;
    }


    /// <summary>
    /// Expects the RestoringPreviousTransactions state and returns to Idle without any UI.
    /// </summary>
    private static void RestoreSuccess()
    {
        DebugUtil.Assert(s_State == EPurchasingState.RestoringPreviousTransactions, "unexpected state");

        PTInAppPurchasing.Log();
        s_State = EPurchasingState.Idle;
    }

    /// <summary>
    /// Shows the restore-failed dialog with an upper-cased title, then returns to Idle.
    /// </summary>
    private static void RestoreFail()
    {
        DebugUtil.Assert(s_State == EPurchasingState.RestoringPreviousTransactions, "unexpected state");

        PTInAppPurchasing.Log();

        string	strTitle = Text.Get( "STR_RESTOREFAILEDTITLE" ).ToUpper();
        string	strMessage = Text.Get( "STR_RESTOREFAILEDMESSAGE" );
        UIScreen_Dialog_MessageBoxMedium.GetInstance().Setup( strTitle, strMessage, true, true, null, null );
        UIScreenManager.GetInstance().ActivateScreen( "Dialog_MessageBoxMedium", EUIScreenActivate.ActivateModalDialog );

        s_State = EPurchasingState.Idle;
    }

    // Store requests a callback to register a purchase with the client.
    private static void TransactionCompleted(EPurchaseResult result, string strStoreConnectID)
    {
        PTInAppPurchasing.Log(result.ToString() + ", " + strStoreConnectID);
    }
}
