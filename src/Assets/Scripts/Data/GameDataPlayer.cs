/*
 * Holds the player's saved profile: currency, XP and level, score and kill counts, avatar, the
 * equipped weapon for each class, weapon-deal rejection counters, currency-deal flags and lockouts
 * tied to challenges. The constructor sets starting values and allocates the deal arrays. Load
 * must run after it, because it reads into those arrays and falls back to the constructor's
 * currency values. In memory XP is a cumulative total, but Save writes only the part earned within
 * the current level, and Load adds that level's base back. Some mutators save at once, while
 * others only change fields and wait for a later Save.
 */
using UnityEngine;
using System;
using System.Text;

public class GameDataPlayer
{
    /// <summary>
    /// Share of a challenge level's three-star XP paid for each newly earned star. The three add up
    /// to 1.0, so going from zero to three stars in one award pays the full amount.
    /// </summary>
    const float c_fPercentageOfXPForFirstStar = 0.25f;
    const float c_fPercentageOfXPForSecondStar = 0.35f;
    const float c_fPercentageOfXPForThirdStar = 0.40f;
    const int k_iStartingCash = 300;
    const int k_iStartingGold = 3;
    const int k_iStartingModPoints = 0;
    /// <summary>
    /// Eleven avatar textures, indexed 0 to 10; the avatar getter and setter clamp to this range.
    /// </summary>
    const int k_iNumAvatarImages = 11; // 0..10

    Texture2D[] m_aAvatarTextures = new Texture2D[k_iNumAvatarImages];

    int m_iCash = k_iStartingCash;
    int m_iGold = k_iStartingGold;
    int m_iModPoints = k_iStartingModPoints;
    /// <summary>
    /// Zero-based index into the GameDataLevelling player levels. AwardXP recomputes it from
    /// m_iCurrentXP.
    /// </summary>
    int m_iCurrentLevel = 0;
    /// <summary>
    /// When positive, replaces m_iCurrentLevel in the damage-scaling methods; zero means no
    /// override.
    /// </summary>
    int m_iPlayerLevelOverride = 0;
    int m_iCurrentScore = 0;
    /// <summary>
    /// Cumulative XP across all levels, not XP within the current level; GetCurrentXP derives the
    /// in-level value.
    /// </summary>
    int m_iCurrentXP = 0;
    /// <summary>
    /// Cumulative XP as it stood before the last AwardXP call, read back through
    /// GetPrevCumulativeXP.
    /// </summary>
    int m_iPrevXP = 0;
    int m_iTotalKills = 0;
    int m_iZombieKills = 0;
    int m_iSelectedAvatar = 0;
    bool m_bSyncedGSScores = false;
    int m_iHighestLevelUnlocked = 0;
    /// <summary>
    /// Number of revives used; it picks the entry in m_aReviveCost, and ResetReviveCount sets it
    /// back to zero.
    /// </summary>
    int m_iReviveCount = 0;

    /// <summary>
    /// Gold cost per revive, indexed by m_iReviveCount and clamped to the last entry, so the fourth
    /// and every later revive costs 8.
    /// </summary>
    protected int[] m_aReviveCost = new int[] { 1, 2, 4, 8 };

    /// <summary>
    /// Indexed by casting an EPlayerLockouts value, so entry n answers for the lockout whose enum
    /// value is n. Each entry looks up its challenge by ID when it is constructed.
    /// </summary>
    protected GameDataPlayerLockout[] m_aLockouts = new GameDataPlayerLockout[]{
        new GameDataPlayerLockout("StablesIII"),
        new GameDataPlayerLockout("BarnII"),
        new GameDataPlayerLockout("BarnII"),
        new GameDataPlayerLockout("FarmI"),
        new GameDataPlayerLockout("FarmII")
    };

    /// <summary>
    /// One equipped weapon per weapon class, indexed by the class enum's integer value; Save and
    /// Load walk exactly four slots.
    /// </summary>
    GameDataStoreWeaponItem[] m_ActiveWeapons = new GameDataStoreWeaponItem[4];

    bool m_bNewGame = true;
    PTLeaderboardView.EView m_eLeaderboardView = PTLeaderboardView.EView.MyScore;

    int m_iDealCooldown = WeaponDealManager.m_defaultCooldown;
    /// <summary>
    /// Rejection counters per deal type. They stay null until the constructor sizes them from
    /// WeaponDealManager, and Save and Load both iterate over them.
    /// </summary>
    int[] m_DealRejectionsPaid = null;
    int[] m_DealRejectionsNonPaid = null;

    /// <summary>
    /// Keys hold the full save prefix plus the game ID, so Save can write each entry under its own
    /// key directly.
    /// </summary>
    System.Collections.Generic.Dictionary<string, bool> m_CurrencyDeals = new System.Collections.Generic.Dictionary<string, bool>();

    string m_LastChallengeCompleted = null;

    public GameDataPlayer ()
    {
        m_bNewGame = true;
        m_iCurrentLevel = 0;
        m_iCurrentScore = 0;
        m_iCurrentXP = 0;
        m_iCash = k_iStartingCash;
        m_iGold = k_iStartingGold;
        m_iModPoints = k_iStartingModPoints;
        m_iDealCooldown = WeaponDealManager.m_defaultCooldown;
        // These arrays must exist before Load runs, because Load fills them in place and does not
        // allocate them.
        m_DealRejectionsPaid = new int[WeaponDealManager.GetNumDealTypes (true)];
        m_DealRejectionsNonPaid = new int[WeaponDealManager.GetNumDealTypes (false)];
        m_CurrencyDeals.Clear ();
        m_bSyncedGSScores = false;
        SelectRandomAvatar ();

        GameDataLevelling.Init ();

        // Default loadout for a new profile. Load replaces a slot only when a saved weapon ID
        // exists for it, so these stay in any slot that was never saved.
        m_ActiveWeapons[0] = GameData.GetInstance ().GetStoreData ().FindStartingWeapon (EWeaponClass.Pistol);
        m_ActiveWeapons[1] = GameData.GetInstance ().GetStoreData ().FindStartingWeapon (EWeaponClass.MachineGun);
        m_ActiveWeapons[3] = GameData.GetInstance ().GetStoreData ().FindStartingWeapon (EWeaponClass.Shotgun);
        m_ActiveWeapons[2] = GameData.GetInstance ().GetStoreData ().FindStartingWeapon (EWeaponClass.SniperRifle);

        for (int i = 0; i < k_iNumAvatarImages; i++) {
            // Builds a two-digit resource path: index 3 gives avatars/03 and index 10 gives
            // avatars/10.
            string strImgPath = i < 10 ? "avatars/0" + i.ToString () : "avatars/" + i.ToString ();
            m_aAvatarTextures [i] = Resources.Load (strImgPath) as Texture2D;
        }
    }

    void SelectRandomAvatar ()
    {
        // The int overload of Random.Range excludes its upper bound, so the result is 0 to 10
        // inclusive.
        m_iSelectedAvatar = UnityEngine.Random.Range (0, k_iNumAvatarImages);
    }

    public Texture2D GetAvatarImage (int iIdx)
    {
        // Out-of-range indices are clamped, not rejected: -2 returns avatar 0 and 15 returns
        // avatar 10.
        int iIndex = Mathf.Clamp (iIdx, 0, k_iNumAvatarImages - 1);
        return m_aAvatarTextures [iIndex];
    }

    public int GetSelectedAvatar ()
    {
        return m_iSelectedAvatar;
    }

    public void SetSelectedAvatar (int iIdx)
    {
        // Clamped to 0..10 before it is stored; the avatar reaches storage only on the next Save.
        m_iSelectedAvatar = Mathf.Clamp (iIdx, 0, k_iNumAvatarImages - 1);

        //Let PTFriends object know player changed avatar...
        PTBackEnd.GetFriends ().OnPlayerAvatarChanged (iIdx);
    }

    public int GetNumAvatars ()
    {
        return k_iNumAvatarImages;
    }

    public GameDataStoreWeaponItem GetActiveWeapon (EWeaponClass eWpn)
    {
        // The class's enum value is used directly as the slot index into the four-slot array.
        return m_ActiveWeapons [(int)eWpn];
    }

    public void SetActiveWeapon (GameDataStoreWeaponItem wpn)
    {
        // Replaces whatever was equipped in that weapon's class slot, then saves the whole profile
        // at once.
        m_ActiveWeapons [(int)wpn.GetWeaponClass ()] = wpn;
        Save ();
    }

    public int GetCurrentCurrency (ECurrencyType eCurr)
    {
        // Any type other than Cash, Gold or ModPoints asserts and returns 0.
        if (ECurrencyType.Cash == eCurr) {
            return m_iCash;
        } 
        else if (ECurrencyType.Gold == eCurr) {
            return m_iGold;
        } 
        else if (ECurrencyType.ModPoints == eCurr) {
            return m_iModPoints;
        }
        DebugUtil.Assert (false, "Invalid currency type!");
        return 0;
    }

    public void SetCurrentCurrency (ECurrencyType eCurr, int iValue)
    {
        if (ECurrencyType.Cash == eCurr) {
            // Sets the balance outright, even to a lower or negative value. It does not call Save,
            // so the change reaches storage only after a later Save.
            m_iCash = iValue;
        } else if (ECurrencyType.Gold == eCurr) {
            m_iGold = iValue;
        } else if (ECurrencyType.ModPoints == eCurr) {
            m_iModPoints = iValue;
        } else {
            DebugUtil.Assert (false, "Invalid currency type!");
        }
    }

    public void RefreshWeaponStats ()
    {       
        //Before we reload we need to check if any new weapons have been delivered.
        GameData.GetInstance ().GetStoreData ().CheckForDeliveries ();

        // Slots that are still empty are skipped.
        for (int i = 0; i < m_ActiveWeapons.Length; ++i) {
            if (m_ActiveWeapons [i] != null) {
                m_ActiveWeapons [i].CalcUpgradedStats ();
            }
        }
    }

    public void RefreshLockouts ()
    {
        for (int i = 0; i < m_aLockouts.Length; i++) {
            m_aLockouts [i].Refresh ();
        }
    }

    //The public API to the player lockouts
    bool IsLockoutLocked (EPlayerLockouts eLockout)
    {
        // Private; outside code goes through the static IsLockedOut, which also honours the unlock
        // cheat.
        return m_aLockouts [(int)eLockout].IsLocked ();
    }

    public static bool IsLockedOut (EPlayerLockouts eLockout)
    {
        // The unlock cheat returns before any of the player's lockout entries are checked.
        if (GameData.GetInstance ().GetUnlockCheat ()) {
            return false;
        }
            
        // Static, so it reads the player data from the GameData singleton rather than from any
        // particular instance.
        return GameData.GetInstance ().GetPlayerData ().IsLockoutLocked (eLockout);
    }

    public void AddCurrency (ECurrencyType eCurr, int iAmount, bool bAllowCoinIncreases = true)
    {
        // Spending goes through DecrementCurrentCurrency, which floors at zero; absolute changes
        // go through SetCurrentCurrency.
        DebugUtil.Assert (iAmount >= 0, "GameDataPlayer.AddCurrency() - ERROR cannot add negative cash using 'AddCash()'. Try SetCurrentCurrency() instead.");
        if (ECurrencyType.Cash == eCurr)
            m_iCash += iAmount;
        else if (ECurrencyType.Gold == eCurr)
            m_iGold += iAmount;
        else if (ECurrencyType.ModPoints == eCurr)
            m_iModPoints += iAmount;
        else
            DebugUtil.Assert (false, "Invalid currency type!");
        // Saves after every call, so each award reaches storage without waiting for a later Save.
        Save ();
    }

    public void DecrementCurrentCurrency (ECurrencyType eCurr, int iAmount)
    {
        // Floors at zero instead of going negative: 50 cash minus 80 leaves 0, not -30.
        if (ECurrencyType.Cash == eCurr)
            m_iCash = MathUtil.Max (0, m_iCash - iAmount);
        else if (ECurrencyType.Gold == eCurr)
            m_iGold = MathUtil.Max (0, m_iGold - iAmount);
        else if (ECurrencyType.ModPoints == eCurr)
            m_iModPoints = MathUtil.Max (0, m_iModPoints - iAmount);
        else
            DebugUtil.Assert (false, "Invalid currency type!");
        Save ();
    }

    public int GetZombiesKilled ()
    {
        return m_iZombieKills;
    }

    public int GetCurrentScore ()
    {
        return m_iCurrentScore;
    }

    public int GetCurrentXP ()
    {
        // Turns cumulative XP into progress within the current level: with a level base of 100 and
        // 180 cumulative XP, this returns 80.
        int iPrevLvlReq = GameDataLevelling.GetPlayerLevel (m_iCurrentLevel).m_iBaseXP;
        return (m_iCurrentXP - iPrevLvlReq);
    }

    public int GetXPForCurrentLevel ()
    {
        // Denominator of the XP bar; the bar methods pair it with GetCurrentXP.
        return GameDataLevelling.GetPlayerLevel (m_iCurrentLevel).m_iXPDelta;
    }

    public void PlayerLevelCheat (int iAdjust)
    {
        int iClampMax = GameDataLevelling.GetNumPlayerLevels () - 1;
        // Moves the level by iAdjust but keeps it within the table, so -5 from level 2 lands on 0.
        int iPlayerLevel = Mathf.Clamp (m_iCurrentLevel + iAdjust, 0, iClampMax);

        m_iCurrentLevel = iPlayerLevel;
        // Sets cumulative XP to the new level's base plus half its delta: base 100 and delta 150
        // give 175.
        m_iCurrentXP = GameDataLevelling.GetPlayerLevel (m_iCurrentLevel).m_iBaseXP + (GameDataLevelling.GetPlayerLevel (m_iCurrentLevel).m_iXPDelta / 2);       
    }

    public int GetCurrentLevel ()
    {
        return m_iCurrentLevel;
    }

    //Deal Cooldown
    public int GetDealCooldown ()
    {
        return m_iDealCooldown;
    }

    public void SetDealCooldown (int coolDown)
    {
        // Negative cooldowns are clamped to zero; nothing is saved until Save runs.
        if (coolDown < 0) {
            coolDown = 0;
        }
        m_iDealCooldown = coolDown;
    }

    // Paid weapon deals.
    public int GetDealRejections (int index, bool paid)
    {
        // The paid flag chooses which counter array is read; Load fills both from index-numbered
        // keys.
        return paid ? m_DealRejectionsPaid [index] : m_DealRejectionsNonPaid [index];
    }

    public void SetDealRejected (int index, bool paid)
    {
        if (paid) {
            // Out-of-range indices are ignored silently rather than throwing.
            if (index >= 0 && index < m_DealRejectionsPaid.Length) {
                m_DealRejectionsPaid [index]++;
            }
        } else {
            if (index >= 0 && index < m_DealRejectionsNonPaid.Length) {
                m_DealRejectionsNonPaid [index]++;
            }
        }
    }

    //Currency Deal availibility.
    public void SetCurrencyDealAvailable (string gameID, bool available)
    {
        // Uses the same prefixed key form as Load and Save, so an entry set here is stored under
        // the key Load will read.
        string fullDataID = "GameDataPlayer.m_CurrencyDeals." + gameID;
        if (m_CurrencyDeals.ContainsKey (fullDataID)) {
            m_CurrencyDeals [fullDataID] = available;
        } else {
            m_CurrencyDeals.Add (fullDataID, available);
        }
    }

    public bool IsCurrencyDealAvailable (string gameID)
    {
        string fullDataID = "GameDataPlayer.m_CurrencyDeals." + gameID;
        if (m_CurrencyDeals.ContainsKey (fullDataID)) {
            return m_CurrencyDeals [fullDataID];
        } else {
            // A game ID seen for the first time is recorded as available, so a later Save writes
            // it even though it was never set.
            m_CurrencyDeals.Add (fullDataID, true);
            return true;
        }
    }

    public int GetNumPerkSlots ()
    {
        int iNumExtraPerks = GameData.GetInstance ().GetCurrentChallenge ().GetNumExtraPerkSlots ();
        // One slot always, plus whatever the current challenge grants; a challenge granting 2
        // gives 3 slots.
        return (1 + iNumExtraPerks);
    }

    public int GetMaxScoreMultiplier ()
    {
        return GameDataLevelling.GetPlayerLevel (m_iCurrentLevel).m_iMaxCombo;
    }

    public string GetCurrentRank ()
    {
        // Levels are zero-based but rank strings are numbered from one, so level 0 reads
        // STR_RANK_1.
        string strId = string.Format ("STR_RANK_{0}", m_iCurrentLevel + 1);
        return Text.Get (strId).ToUpper ();
    }

    public string GetXPBarText ()
    {
        // The top level of the table shows MAX instead of a fraction.
        if (m_iCurrentLevel >= (GameDataLevelling.GetNumPlayerLevels () - 1)) {
            return "MAX";
        }

        return string.Format ("{0} / {1} XP", GetCurrentXP (), GetXPForCurrentLevel ());
    }

    public float GetXPBarFillAmount ()
    {
        float fTotalXP = (float)GetXPForCurrentLevel ();
        float fCurrXP = (float)GetCurrentXP ();

        // Both the max level and a zero or negative delta give a full bar; the second case also
        // avoids dividing by zero. Otherwise 80 XP of a 150 delta gives about 0.53.
        if ((GameDataLevelling.GetNumPlayerLevels () - 1) == m_iCurrentLevel)
            return 1.0f;
        
        if (fTotalXP <= 0.0f)
            return 1.0f;
        
        return fCurrXP / fTotalXP;
    }

    public int GetPrevCumulativeXP ()
    {
        return m_iPrevXP;
    }

    public int GetCumulativeXP ()
    {
        return m_iCurrentXP;
    }

    public int GetLevelFromXP (int iCumulativeXP)
    {
        int iNumLevels = GameDataLevelling.GetNumPlayerLevels ();

        // Scans from the top level down and returns the first level whose base XP is reached. With
        // bases 0, 100 and 250, 180 XP gives level 1 and 300 gives level 2; XP below every base
        // falls through to 0.
        for (int i = iNumLevels - 1; i >= 0; --i) {
            int iBaseXP = GameDataLevelling.GetPlayerLevel (i).m_iBaseXP;
            if (iCumulativeXP >= iBaseXP) {
                return i;
            }
        }
        return 0;
    }

    public string GetRankString (int iLevel)
    {
        // Looks up the rank text for iLevel exactly as passed, while GetCurrentRank adds one to
        // the zero-based level before the same lookup.
        string strId = string.Format ("STR_RANK_{0}", iLevel);
        return Text.Get (strId).ToUpper ();
    }

    public bool AwardXP (int iScore, int iKills, int iStarsBefore, int iStars)
    {
        //Save off current level in case we level up
        m_iPrevXP = m_iCurrentXP;

        // Rewards come from the challenge level for the player's level before this award, so a
        // level-up takes effect only from the next award.
        ChallengeLevel chalLvl = GameDataLevelling.GetChallengeLevel (m_iCurrentLevel);

        //Kill Xp
        int iXpFromKills = iKills * chalLvl.m_iXPPerKill;
        //Star Xp
        int iXpFromStars = 0;
        float fStarXpPercent = 0;
        // Only stars newly earned in this run pay out: going from 1 to 3 stars adds 0.35 + 0.40 =
        // 0.75, so 1000 three-star XP gives 750. Earning the same stars again gives 0.
        for (int i = iStarsBefore; i < iStars; ++i) {
            if (0 == i) {
                fStarXpPercent += c_fPercentageOfXPForFirstStar;
            }
            if (1 == i) {
                fStarXpPercent += c_fPercentageOfXPForSecondStar;
            }
            if (2 == i) {
                fStarXpPercent += c_fPercentageOfXPForThirdStar;
            }
        }

        int iStarXP = chalLvl.m_iXPFor3Stars;
        // The cast truncates toward zero after scaling. With 10 kills at 5 XP each, plus the 750
        // above, the cumulative total grows by 800.
        iXpFromStars = ((int)((float)iStarXP * fStarXpPercent));
             
        m_iCurrentXP += (iXpFromKills + iXpFromStars);

        //Score should be added first
        m_iCurrentScore += iScore;
        // Both leaderboards receive running totals, not this run's score.
        PTLeaderboards.SubmitScore("TotalPointsScored", m_iCurrentScore);
        PTLeaderboards.SubmitScore("TotalMissionScore", GameData.GetInstance().GetTotalMissionScore());
       
        //Update current level based on new total XP
        m_iCurrentLevel = GetLevelFromXP (m_iCurrentXP);
        // True when any XP was gained, whether or not the level changed.
        return (m_iCurrentXP > m_iPrevXP);
    }

    public string GetXPBarStringFromXP (int iCumulativeXP)
    {
        // Same text as GetXPBarText but for any cumulative XP passed in; the max level shows MAX!
        // here rather than MAX.
        int iLevel = GetLevelFromXP (iCumulativeXP);
        
        PlayerLevel lvl = GameDataLevelling.GetPlayerLevel (iLevel);
        int iCurrentXP = iCumulativeXP - lvl.m_iBaseXP;
        
        if (iLevel >= (GameDataLevelling.GetNumPlayerLevels () - 1)) {
            return "MAX!";
        }
        
        string xpBarString = iCurrentXP.ToString () + " / " + lvl.m_iXPDelta.ToString () + " XP";
        
        return xpBarString;
    }

    public float GetXPBarFillAmountFromXP (int iCumulativeXP)
    {
        int iLevel = GetLevelFromXP (iCumulativeXP);
        
        PlayerLevel lvl = GameDataLevelling.GetPlayerLevel (iLevel);
        int iCurrentXP = iCumulativeXP - lvl.m_iBaseXP;
        
        if ((GameDataLevelling.GetNumPlayerLevels () - 1) == iLevel)
            return 1.0f;
        
        // Example: 130 cumulative XP at base 100 with delta 150 gives 30 / 150 = 0.2.
        return (float)iCurrentXP / (float)lvl.m_iXPDelta;
    }

    public int GetStartingHitpoints ()
    {
        PlayerLevel lvl = GameDataLevelling.GetPlayerLevel (m_iCurrentLevel);

        // Starts from the level table's max HP, adds 1 for a special agent and VIP level minus one
        // for VIP. Max HP 3 with special agent and VIP 2 gives 5; VIP level 1 adds nothing.
        int iHitpoints = lvl.m_iMaxHP;
        if (GameData.GetInstance ().IsSpecialAgent ()) {
            iHitpoints++;
        }
        if (GameData.GetInstance ().VipLevel () > 0) {
            iHitpoints += GameData.GetInstance ().VipLevel () - 1;
        }
        
        //Now if the playerStatCap is set on a game by game basis then check the challenges hitpoints limit
        int iChalPlayerHitpointLight = GameData.GetInstance ().GetCurrentChallenge ().GetPlayerHitpointLimit ();
        // A positive challenge limit caps the result, so 5 becomes 4 under a limit of 4; zero or a
        // negative limit means no cap.
        if (0 < iChalPlayerHitpointLight) {
            iHitpoints = Mathf.Min (iHitpoints, iChalPlayerHitpointLight);
        }
        return iHitpoints;
    }

    public int GetBonusLevelUpGold ()
    {
        return GameDataLevelling.GetPlayerLevel (m_iCurrentLevel).m_iGoldReward;
    }

    public int RecordKills (int iNewKills)
    {
        // Running total kept in memory only; Save writes it.
        m_iTotalKills += iNewKills;
        return m_iTotalKills;
    }

    public int RecordZombiesKilled (int iNewKills)
    {
        m_iZombieKills += iNewKills;

        //Publish this stat
        PTLeaderboards.SubmitScore ("TotalZombieKills", m_iZombieKills);
        // The leaderboard gets the new running total, while the back end gets only this increment.
        PTBackEnd.RecordZombiesKilled (iNewKills);

        return m_iZombieKills;
    }

    public int GetHighestLevelUnlocked ()
    {
        return m_iHighestLevelUnlocked;
    }

    public void SetHighestLevelUnlocked (int highestLevelUnlocked)
    {
        // Only raises the value; an equal or lower level is ignored and posts nothing.
        if (highestLevelUnlocked > m_iHighestLevelUnlocked) {
            m_iHighestLevelUnlocked = highestLevelUnlocked;
            if (PTBackEnd.IsLoggedIn ()) {
                PTBackEnd.PostProgressUpdate ();
            }
        }
    }

    public float ScaleExplosionDamage (float fBaseDmg)
    {
        // A positive override replaces the current level. Both damage scalers multiply by that
        // challenge level's enemy HP scale, so 10 base damage at scale 1.5 becomes 15.
        int iLevel = (m_iPlayerLevelOverride > 0) ? m_iPlayerLevelOverride : m_iCurrentLevel;
        float fScale = GameDataLevelling.GetChallengeLevel (iLevel).m_fEnemyHPScale;
        return (fBaseDmg * fScale);
    }

    public float ScaleMeleeDamage (float fBaseDmg)
    {
        // Same level choice and scale as ScaleExplosionDamage.
        int iLevel = (m_iPlayerLevelOverride > 0) ? m_iPlayerLevelOverride : m_iCurrentLevel;
        float fScale = GameDataLevelling.GetChallengeLevel (iLevel).m_fEnemyHPScale;
        return (fBaseDmg * fScale);
    }

    public bool IsNewGame ()
    {
        return m_bNewGame;
    }

    public void SetNewGame (bool bNew)
    {
        m_bNewGame = bNew;
    }

    public int GetReviveGoldCost ()
    {
        // Counts 0, 1, 2 and 3 cost 1, 2, 4 and 8 gold; any count past 3 stays at 8.
        int iCostIndex = Mathf.Min (m_iReviveCount, m_aReviveCost.Length - 1);
        int iCost = m_aReviveCost [iCostIndex];
        return iCost;
    }

    public void IncrementReviveCount ()
    {
        m_iReviveCount++;
    }

    public void ResetReviveCount ()
    {
        m_iReviveCount = 0;
    }

    public void SetPlayerLevelOverride (int iLevel)
    {
        m_iPlayerLevelOverride = iLevel;
    }

    public void Save ()
    {
        //直充优惠标记
        PlayerPrefs.SetInt("Sky_setting.buy_gold_double", Sky_setting.buy_gold_double);
        PlayerPrefs.SetInt("Sky_setting.buy_coin_double", Sky_setting.buy_coin_double);
        
        // XP is written as progress within the current level through GetCurrentXP. Load adds the
        // level base back, so the level must be saved alongside it.
        GameData.SaveBool ("GameDataPlayer.m_bNewGame", m_bNewGame);
        GameData.SaveInt ("GameDataPlayer.m_iCurrentLevel", m_iCurrentLevel);
        GameData.SaveInt ("GameDataPlayer.m_iCurrentScore", GetCurrentScore ());
        GameData.SaveInt ("GameDataPlayer.m_iCurrentXP", GetCurrentXP ());
        GameData.SaveInt ("GameDataPlayer.m_iCash", m_iCash);
        GameData.SaveInt ("GameDataPlayer.m_iGold", m_iGold);
        GameData.SaveInt ("GameDataPlayer.m_iModPoints", m_iModPoints);
        GameData.SaveInt ("GameDataPlayer.m_iTotalKills", m_iTotalKills);
        GameData.SaveInt ("GameDataPlayer.m_iZombieKills", m_iZombieKills);
        GameData.SaveInt ("GameDataPlayer.m_iHighestLevelUnlocked", m_iHighestLevelUnlocked);
        GameData.SaveInt ("GameDataPlayer.m_eLeaderboardView", (int)m_eLeaderboardView);
        GameData.SaveInt ("GameDataPlayer.m_iSelectedAvatar", m_iSelectedAvatar);
        GameData.SaveBool ("GameDataPlayer.m_bSyncedGSScores", m_bSyncedGSScores);
        GameData.SaveInt ("GameDataPlayer.m_iDealCooldown", m_iDealCooldown);
        for (int i = 0; i < m_DealRejectionsPaid.Length; i++) {
            string keyDealR = "GameDataPlayer.m_DealRejectionsPaid[" + i.ToString () + "]";
            GameData.SaveInt (keyDealR, m_DealRejectionsPaid [i]);
        }
        for (int i = 0; i < m_DealRejectionsNonPaid.Length; i++) {
            string keyDealR = "GameDataPlayer.m_DealRejectionsNonPaid[" + i.ToString () + "]";
            GameData.SaveInt (keyDealR, m_DealRejectionsNonPaid [i]);
        }

        // Currency deal availabilities.
        foreach (System.Collections.Generic.KeyValuePair<string, bool> curDealEntry in m_CurrencyDeals) {
            string key = curDealEntry.Key;
            GameData.SaveBool (key, curDealEntry.Value);
        }

        // No key is written for an empty slot.
        for (int i = 0; i < 4; ++i) {
            string key = "GameDataPlayer.m_ActiveWeapons[" + i.ToString () + "]";
            if (m_ActiveWeapons [i] != null) {
                GameData.SaveString (key, m_ActiveWeapons [i].GetID ());
            }
        }
    }

    public void Load (bool bCapXP = false, int iXPCap = 0)
    {
        
        Sky_setting.buy_gold_double = PlayerPrefs.GetInt ("Sky_setting.buy_gold_double", 2);
        Sky_setting.buy_coin_double = PlayerPrefs.GetInt ("Sky_setting.buy_coin_double", 2);
        
        m_bNewGame = GameData.LoadBool ("GameDataPlayer.m_bNewGame", true);
        m_iCurrentLevel = GameData.LoadInt ("GameDataPlayer.m_iCurrentLevel", 0);
        m_iCurrentScore = GameData.LoadInt ("GameDataPlayer.m_iCurrentScore", 0);
        m_iCurrentXP = GameData.LoadInt ("GameDataPlayer.m_iCurrentXP", 0);
        //NOTE: the XP value saved is the difference (delta) to the level the user is at - we dont cumlatively store all the XP - but it is handy to have around - so we add the previous level difference here
        m_iCurrentXP += GameDataLevelling.GetPlayerLevel (m_iCurrentLevel).m_iBaseXP; //NOTE: get level first for this operation..
        m_iDealCooldown = GameData.LoadInt ("GameDataPlayer.m_iDealCooldown", WeaponDealManager.m_defaultCooldown);
        for (int i = 0; i < m_DealRejectionsPaid.Length; i++) {
            string keyDealR = "GameDataPlayer.m_DealRejectionsPaid[" + i.ToString () + "]";
            m_DealRejectionsPaid [i] = GameData.LoadInt (keyDealR, 0);
        }
        for (int i = 0; i < m_DealRejectionsNonPaid.Length; i++) {
            string keyDealR = "GameDataPlayer.m_DealRejectionsNonPaid[" + i.ToString () + "]";
            m_DealRejectionsNonPaid [i] = GameData.LoadInt (keyDealR, 0);
        }

        // Currency deal availabilities.
        m_CurrencyDeals.Clear ();
        // Rebuilds the map from the deal list, so an ID not in the list is dropped; a listed deal
        // with no saved value defaults to available.
        foreach (CurrencyDeal deal in CurrencyDealManager.s_currencyDeals) {
            string key = "GameDataPlayer.m_CurrencyDeals." + deal.m_gameID;
            bool value = GameData.LoadBool (key, true);
            m_CurrencyDeals.Add (key, value);
        }

        // The cap applies to cumulative XP, after the level base has been added above.
        if (bCapXP) {
            //Need to ensure that the xp is capped if user is purchasing item
            if (m_iCurrentXP > iXPCap)
                m_iCurrentXP = iXPCap;
        }
        // The defaults are the current fields, so a fresh profile keeps the constructor's starting
        // 300 cash, 3 gold and 0 mod points.
        m_iCash = GameData.LoadInt ("GameDataPlayer.m_iCash", m_iCash);
        m_iGold = GameData.LoadInt ("GameDataPlayer.m_iGold", m_iGold);
        m_iModPoints = GameData.LoadInt ("GameDataPlayer.m_iModPoints", m_iModPoints);
        m_iTotalKills = GameData.LoadInt ("GameDataPlayer.m_iTotalKills", 0);
        m_iZombieKills = GameData.LoadInt ("GameDataPlayer.m_iZombieKills", 0);
        m_iHighestLevelUnlocked = GameData.LoadInt ("GameDataPlayer.m_iHighestLevelUnlocked", 0);
        m_eLeaderboardView = (PTLeaderboardView.EView)GameData.LoadInt ("GameDataPlayer.m_eLeaderboardView",
            (int)PTLeaderboardView.EView.MyScore);
        // -1 marks an avatar that was never saved, which triggers a random pick.
        m_iSelectedAvatar = GameData.LoadInt ("GameDataPlayer.m_iSelectedAvatar", -1);
        if (m_iSelectedAvatar < 0)
            SelectRandomAvatar ();//If previously unset
        m_bSyncedGSScores = GameData.LoadBool ("GameDataPlayer.m_bSyncedGSScores", false);


        for (int i = 0; i < 4; ++i) {
            string key = "GameDataPlayer.m_ActiveWeapons[" + i.ToString () + "]";
            string val = GameData.LoadString (key, string.Empty);
            if (val != string.Empty) {
                // A saved ID replaces the slot; with no saved ID, the constructor's starting
                // weapon stays.
                m_ActiveWeapons [i] = GameData.GetInstance ().GetStoreData ().GetWeapon (val);
            }
        }

        // Lockout state depends on challenge progress, so it is refreshed after everything else
        // has loaded.
        RefreshLockouts ();
    }

    public void TestLevelReachedAchievements ()
    {
        // Matches exact levels only, so an achievement unlocks only if this runs while the player
        // is at that level.
        switch (GameData.GetInstance ().GetPlayerData ().GetCurrentLevel ()) {
        case (int)EPlayerLevel.Level5: //'Barnstormer'
            (PTAchievements.GetInstance ().GetAchievement ("Achievement_Barnstormer") as Achievement_Binary).Unlock ();
            break;
        case (int)EPlayerLevel.Level15: //'FingerSlinger'
            (PTAchievements.GetInstance ().GetAchievement ("Achievement_FingerSlinger") as Achievement_Binary).Unlock ();
            break;
        case (int)EPlayerLevel.Level30: //'AgentGunfinger'
            (PTAchievements.GetInstance ().GetAchievement ("Achievement_AgentGunfinger") as Achievement_Binary).Unlock ();
            break;
        case (int)EPlayerLevel.Level35: //'MaxedLevel'
            (PTAchievements.GetInstance ().GetAchievement ("Achievement_SuperAgent") as Achievement_Binary).Unlock ();
            break;
        }
    }

    public void TestLevelCompletedAchievements ()
    {
        GameDataChallenge chal = GameData.GetInstance ().FindChallengeByID ("SewersV", false);
        // A challenge that cannot be found is tolerated; the achievement unlocks only once the
        // challenge is completed.
        if (null != chal && chal.IsCompleted ()) {
            (PTAchievements.GetInstance ().GetAchievement ("Achievement_GigaDuck") as Achievement_Binary).Unlock ();
        }
    }

    public bool HasSyncedGSScores ()
    {
        return m_bSyncedGSScores;
    }

    public void SetSyncedGSScores ()
    {
        m_bSyncedGSScores = true;
        Save ();
    }

    public PTLeaderboardView.EView GetSelectedLeaderboardView ()
    {
        return m_eLeaderboardView;
    }

    public void SetSelectedLeaderboardView (PTLeaderboardView.EView eView)
    {
        m_eLeaderboardView = eView;
    }

    public string GetLastChallengeCompleted ()
    {
        // Ensure the current challenge as a failsafe.
        string curChalID = GameData.GetInstance ().GetCurrentChallenge ().GetID ();
        // Falls back to the current challenge's ID when nothing has been stored, and to Not Set
        // when even that ID is null.
        if (curChalID == null) {
            curChalID = "Not Set";
        }

        string value = PlayerPrefs.GetString ("LastChallengeCompleted", string.Empty);
        if (string.IsNullOrEmpty (value)) {
            value = curChalID;
        }

        return value;
    }

    public void SetLastChallengeCompleted (string value)
    {
        // Written straight to PlayerPrefs instead of through Save, so it is stored separately from
        // the profile fields.
        PlayerPrefs.SetString ("LastChallengeCompleted", value);
    }
}
