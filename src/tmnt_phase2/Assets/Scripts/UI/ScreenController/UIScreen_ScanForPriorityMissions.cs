/*
 * A modal screen that lets the player spend gold to scan for priority missions, then animates a
 * bar while missions appear one at a time. Enter resets to Waiting, and Refresh shows the info
 * panel and price. ScanButtonPressed takes the gold and calls BeginScan, which picks spawn points
 * along the bar and switches to Scanning. Update fills the bar over four seconds, spawns a mission
 * as the bar passes each point, then moves to Done, saves and posts an analytics event. Refresh
 * redraws panels, buttons and result rows for the current state, and the countdown to the next
 * mission is rewritten every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScreen_ScanForPriorityMissions : UIScreen
{
	private enum EState
	{
		Waiting,
		Scanning,
		Done
	}

	/// <summary>
	/// Min and max are both 3, so every scan schedules three spawn points; the max also sizes the
	/// point array and the row pool.
	/// </summary>
	private const int c_iMinScannedMissions = 3;
	private const int c_iMaxScannedMissions = 3;

	public GameObject m_ScanButton;
	public UILabel m_ScanButtonText;
	public GameObject m_OKButton;
	public UILabel m_OKButtonText;
	public GameObject m_InfoPanel;
	public GameObject m_BarPanel;
	public UISprite m_ScanningBar;
	public UILabel m_ScanningLabel;
	public UILabel m_NextMissionTimer;

	public List<PriorityMissionResultsRow> m_ResultsRows = new List<PriorityMissionResultsRow>();
	public PriorityMissionResultsRow m_ResultsRowTemplate;

	private EState m_eScanState = EState.Waiting;
	private float m_fScanTimer;
	private int m_iScanBarW;
	private int m_iNumScannedMissions;
	/// <summary>
	/// Bar fractions at which a mission spawns; an entry reset to 0 marks that point as already
	/// used.
	/// </summary>
	private float[] m_afMissionScanPoints = new float[c_iMaxScannedMissions];

	private int m_iGoldCost;

	public void Awake()
	{
		NGUITools.SetActive(m_ResultsRowTemplate.gameObject, false);

		// Builds a fixed pool of rows that copy the hidden template's parent and transform, so
		// Refresh only has to move and fill them.
		for (int i = 0; i < c_iMaxScannedMissions; ++i)
		{
			PriorityMissionResultsRow row = (Instantiate(m_ResultsRowTemplate.gameObject) as GameObject).GetComponent<PriorityMissionResultsRow>();
			m_ResultsRows.Add(row);
			row.gameObject.transform.parent = m_ResultsRowTemplate.gameObject.transform.parent;
			row.gameObject.transform.localRotation = m_ResultsRowTemplate.gameObject.transform.localRotation;
			row.gameObject.transform.localPosition = m_ResultsRowTemplate.gameObject.transform.localPosition;
			row.gameObject.transform.localScale = m_ResultsRowTemplate.gameObject.transform.localScale;
		}
	}

	public override void Enter()
	{
		// The full bar width is read only once, because Update later overwrites the width with the
		// animated value.
		if (m_iScanBarW <= 0)
		{
			m_iScanBarW = m_ScanningBar.width;
		}
		m_eScanState = EState.Waiting;
		Refresh();
	}

	void Update()
	{
		switch (m_eScanState)
		{
			case EState.Scanning:
				// Advancing by a quarter per second fills the bar in four seconds.
				m_fScanTimer += Time.deltaTime*0.25f;
				m_ScanningBar.width = (int)(m_iScanBarW*m_fScanTimer);

				// The spawn loop below still runs in this frame with the timer at 1, so any point
				// not yet passed still spawns before the state is Done.
				if (m_fScanTimer > 1)
				{
					m_fScanTimer = 1;
					m_eScanState = EState.Done;
					Refresh();
					GameData.GetInstance().Save();

					GameData.GetInstance().GetCoopData().PostAnalyticsEvent("G_GlobalChallengeRescan");
				}

				for (int i = 0; i < m_iNumScannedMissions; ++i)
				{
					// The "> 0" test skips points already used, so each point spawns at most once.
					if (m_fScanTimer > m_afMissionScanPoints[i] && m_afMissionScanPoints[i] > 0)
					{
						//	ActivateNewMission

						int iPriorityMissions = GameData.GetInstance().GetCoopData().GetNumPriorityMissions();

						GameData.GetInstance().GetCoopData().SpawnPriorityMissions(1);

						int iPriorityMissionsNew = GameData.GetInstance().GetCoopData().GetNumPriorityMissions();

						// The sound plays only when the mission count actually grew, since a spawn
						// request may add nothing.
						if (iPriorityMissionsNew > iPriorityMissions)
						{
							SoundManager.Play(SoundManager.ESound.Combo_Award2);
						}
						m_afMissionScanPoints[i] = 0;
						Refresh();
					}
				}
				break;
		}

		UpdateTimers();
	}

	private void UpdateTimers()
	{
		GameDataCoopChallenge coopData = GameData.GetInstance().GetCoopData();
		// The remaining TimeSpan is formatted as a time of day, so a wait of 24 hours or more
		// shows only the hours beyond whole days.
		m_NextMissionTimer.text = new System.DateTime(coopData.GetTimeToNextPriorityMission().Ticks).ToString("HH:mm:ss");
	}

	private void Refresh()
	{
		if (m_eScanState == EState.Waiting)
		{
			NGUITools.SetActive(m_InfoPanel, true);
			NGUITools.SetActive(m_BarPanel, false);

			NGUITools.SetActive(m_ScanButton, true);
			NGUITools.SetActive(m_OKButton, false);

			GameDataCoopChallenge coopData = GameData.GetInstance().GetCoopData();
			m_iGoldCost = coopData.GetRescanGoldCost();
			m_ScanButtonText.text = string.Format("{0} {1}", Text.Get("STR_COOP_SCANNOW"), Text.Currency(m_iGoldCost, ECurrencyType.Gold));

			
			for (int i = 0; i < c_iMaxScannedMissions; ++i)
			{
				NGUITools.SetActive(m_ResultsRows[i].gameObject, false);
			}
		}

		if (m_eScanState == EState.Scanning)
		{
			NGUITools.SetActive(m_InfoPanel, false);
			NGUITools.SetActive(m_BarPanel, true);

			NGUITools.SetActive(m_ScanButton, false);
			NGUITools.SetActive(m_OKButton, true);
			// OK is shown but disabled while scanning, so the dialog can't be closed until the
			// scan finishes.
			m_OKButton.GetComponent<UIScreenButton>().isEnabled = false;
			
			m_ScanningLabel.text = Text.Get("STR_COOP_SCANNING");
			m_OKButtonText.text = Text.Get("STR_COOP_SCANNING");

			List<GameDataChallenge> priorityMissions = GameData.GetInstance().GetPriorityMissions();
			int iPriorityMissions = priorityMissions.Count;

			for (int i = 0; i < c_iMaxScannedMissions; ++i)
			{
				const float cfRow = 28;

				// Rows beyond the mission count are left as they are, hidden since the Waiting
				// state.
				if (i < iPriorityMissions)
				{
					// Centres the rows on the template: with 3 missions the offset is -28, giving
					// rows at -28, 0 and +28; with 2 they sit at -14 and +14.
					float fOffsetY = (iPriorityMissions - 1) * 0.5f * -cfRow;
					float fY = fOffsetY + i * cfRow;

					NGUITools.SetActive(m_ResultsRows[i].gameObject, true);
					Vector3 vPos = m_ResultsRowTemplate.transform.localPosition;
					vPos.y += fY;
					m_ResultsRows[i].transform.localPosition = vPos;

					m_ResultsRows[i].Setup(priorityMissions[i]);
				}
			}
		}

		if (m_eScanState == EState.Done)
		{
			
			NGUITools.SetActive(m_InfoPanel, false);
			NGUITools.SetActive(m_BarPanel, true);

			NGUITools.SetActive(m_ScanButton, false);
			NGUITools.SetActive(m_OKButton, true);
			m_OKButton.GetComponent<UIScreenButton>().isEnabled = true;
			
			m_ScanningLabel.text = Text.Get("STR_COOP_DONE");
			m_OKButtonText.text = Text.Get("STR_OK");
		}

		UpdateTimers();

	}

	private void BeginScan()
	{
		m_eScanState = EState.Scanning;

		m_fScanTimer = 0;
		// Random.Range on ints excludes its upper bound, hence the +1.
		m_iNumScannedMissions = Random.Range(c_iMinScannedMissions, c_iMaxScannedMissions+1);
		for (int i = 0; i < m_iNumScannedMissions; ++i)
		{
			// With three points, t is 0, 0.5 and 1, giving points near 0.25, 0.55 and 0.85, each
			// shifted by up to 0.075.
			float t = i/(float)(m_iNumScannedMissions-1);
			m_afMissionScanPoints[i] = Mathf.Lerp(0.25f, 0.85f, t) + Random.Range(-0.075f, 0.075f);
		}

		GameDataCoopChallenge coopData = GameData.GetInstance().GetCoopData();
		coopData.OnRescan();

        Refresh();
    }

	public void ScanButtonPressed()
	{		
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		// The cost compared here is the one Refresh cached while in the Waiting state.
		if (playerData.GetCurrentCurrency(ECurrencyType.Gold) >= m_iGoldCost)
		{
			switch (m_eScanState)
			{
				case EState.Waiting:
					SoundManager.Play(SoundManager.ESound.UI_SpendGold);
					GameData.GetInstance().GetPlayerData().DecrementCurrentCurrency(ECurrencyType.Gold, m_iGoldCost);
					BeginScan();
					break;
			}
		}
		else
		{
			// With too little gold, a purchase prompt opens and no scan starts.
			SoundManager.Play(SoundManager.ESound.UI_Navigate);
			PTPurchaseHelper.NotEnoughPrompt(ECurrencyType.Gold, GameData.GetInstance().GetEnergy().GetRefillCostGold());
		}
	}

	public void OKButtonPressed()
	{
		m_ScreenManager.ActivateScreen(string.Empty, EUIScreenActivate.CloseModalDialog);
	}

	public override void ButtonPressed(string strButton)
	{
		// Back and shop buttons are ignored while scanning, so a paid scan can't be left midway.
		if (m_eScanState == EState.Scanning)
			return;

		if (strButton == "Back" || strButton == "HWBack")
		{
			m_ScreenManager.ActivateScreen(string.Empty, EUIScreenActivate.CloseModalDialog);
		}
		else if (strButton == "GotoShop")
		{
			m_ScreenManager.ActivateScreen(string.Empty, EUIScreenActivate.CloseModalDialog);
			m_ScreenManager.ActivateScreen("ShopSelect");
		}
	}

}
