using UnityEngine;

public class GameDataPlayerLockout {
	public GameDataPlayerLockout (string strChal) {
		m_strChallenge = strChal;
		// Starts locked. Nothing unlocks until Refresh runs, and a challenge that was not found
		// stays locked.
		m_bUnlocked = false;
		
		// Store challenge here so it shouldn't be null at req time
		m_chal = GameData.GetInstance().FindChallengeByID(m_strChallenge, false);
		DebugUtil.Assert(null != m_chal, "Can't find challenge '" + m_strChallenge + "'");
	}

	public void Refresh () {
		// Refresh never re-locks a challenge that is missing; the last state is kept.
		if(null != m_chal) {
			// The lockout is also lifted while its challenge is the current one,
			//  so flows that skip the first mission still count it as unlocked.
			m_bUnlocked =	m_chal.GetBestStars() > 0
							|| m_chal == GameData.GetInstance().GetCurrentChallenge();
		}
	}

	public bool IsLocked () {
		if(GameData.GetInstance().GetUnlockCheat()) {
			return false;
		}
		
		return !m_bUnlocked;
	}

	GameDataChallenge m_chal;
	string m_strChallenge;
	bool m_bUnlocked;
}
