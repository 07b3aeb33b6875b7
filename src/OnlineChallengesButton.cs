/*
 * Controls which look of the online challenges button is shown: hidden, greyed with or without
 * padlock, highlighted or normal. Start reads the daily data, login state and lockout, and each
 * Update recomputes them, calling RefreshButtonState only when one changes. The lockout holds if
 * the player lockout flag is set or ModPoints are at or below a fixed threshold.
 */
using UnityEngine;

public class OnlineChallengesButton : MonoBehaviour 
{
    /// <summary>
    /// ModPoints at or below this lock the button: 1745 locks it, 1746 does not.
    /// </summary>
    private static int s_iModPointsLockOut = 1745;

	public GameObject m_EntireButton;
	public GameObject m_ButtonNormal;
	public GameObject m_ButtonGreyed;
	public GameObject m_ButtonHighlighted;
	public GameObject m_Padlock;
    public GameObject m_ButtonNewVersionDialog;
	
	private GameDataDailyChallenge m_DailyData;
	
	private bool m_bPlayNow; // if the button can be clicked, if it's not greyed out;
	private bool m_bLockedOut;
    private bool m_bOnline = true;
	
	private void Start() {
		m_DailyData = GameData.GetInstance().GetDailyData();
		m_bPlayNow = m_DailyData.IsChallengeAvailable();
        m_bOnline = PTBackEnd.IsLoggedIn();
        m_bLockedOut = GameDataPlayer.IsLockedOut(EPlayerLockouts.OnlineChallenges);
        // CheckWeaponMods keeps an existing lockout, otherwise applies the ModPoints threshold,
        // matching the rule Update uses.
        m_bLockedOut = CheckWeaponMods();
		RefreshButtonState();
	}
	
	private void Update() {
        bool bOnline = PTBackEnd.IsLoggedIn();
        bool bLockedOut = GameDataPlayer.IsLockedOut(EPlayerLockouts.OnlineChallenges);
        bLockedOut = bLockedOut || GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.ModPoints) <= s_iModPointsLockOut;
        // Refreshing only on change keeps the SetActive calls out of most frames.
        if (bOnline != m_bOnline || m_bLockedOut != bLockedOut)
        {
            m_bLockedOut = bLockedOut;
            m_bOnline = bOnline;
            RefreshButtonState();
        }

		if(m_DailyData != null) {
			// Playability also needs a valid synced time, which Start does not check, so the first
			// Update may flip the state and refresh.
			bool bPlayNow = m_DailyData.IsChallengeAvailable() && PTBackEnd.IsSyncedTimeValid();
            

			if(bPlayNow!=m_bPlayNow) { // if the state has changed, we need to refresh
				m_bPlayNow = bPlayNow;
				RefreshButtonState();
			}
		}
	}

	public void RefreshButtonState() {
        bool bSupported = PTBackEnd.IsSupported();
        bool bNewVersionAvailable = false;
		// If the back end is unsupported, the whole button is hidden; the branches below still set
		// its parts.
		NGUITools.SetActive(m_EntireButton,bSupported);

	
		if(bNewVersionAvailable)
		{
			NGUITools.SetActive(m_ButtonNewVersionDialog,true);
			NGUITools.SetActive(m_ButtonHighlighted,false);
			NGUITools.SetActive(m_ButtonNormal,false);
			NGUITools.SetActive(m_ButtonGreyed,false);
			NGUITools.SetActive(m_Padlock,false);
		}	
		else if(!m_bOnline || m_bLockedOut)  {
			NGUITools.SetActive(m_ButtonNewVersionDialog,false);
			NGUITools.SetActive(m_ButtonHighlighted,false);
			NGUITools.SetActive(m_ButtonNormal,false);
			NGUITools.SetActive(m_ButtonGreyed,true);
			NGUITools.SetActive(m_Padlock,m_bLockedOut);
		}
		else if(bSupported) {
			// Highlighted when a challenge can be played now, otherwise the normal look.
			if(m_bPlayNow) {
				NGUITools.SetActive(m_ButtonNewVersionDialog,false);
				NGUITools.SetActive(m_ButtonHighlighted,true);
				NGUITools.SetActive(m_ButtonNormal,false);
				NGUITools.SetActive(m_ButtonGreyed,false);
				NGUITools.SetActive(m_Padlock,false);
			}
			else {
				NGUITools.SetActive(m_ButtonNewVersionDialog,false);
				NGUITools.SetActive(m_ButtonHighlighted,false);
				NGUITools.SetActive(m_ButtonNormal,true);
				NGUITools.SetActive(m_ButtonGreyed,false);
				NGUITools.SetActive(m_Padlock,false);
			}
		}
	}

    /// <summary>
    /// Returns true when already locked out, or when ModPoints are at or below s_iModPointsLockOut.
    /// </summary>
    private bool CheckWeaponMods()
    {
        if(!m_bLockedOut)
        return GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.ModPoints) > s_iModPointsLockOut ? false : true;
        return m_bLockedOut;
    }

}
