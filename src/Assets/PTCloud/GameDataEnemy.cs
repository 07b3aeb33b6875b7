/// <summary>
/// Scales enemy HP and coin rewards with per-level multipliers from GameDataLevelling. HP uses
/// iLevel-1, while coins use iLevel, or the player's current level in endless challenges. Both
/// results round up with a floor of 1, so 2.3 gives 3 and 0.2 gives 1.
/// </summary>
public class GameDataEnemy 
{
	public GameDataEnemy()
	{
	}
	
	public float ScaleHPForLevel(float fHP, int iLevel)
	{
		ChallengeLevel cLevel = GameDataLevelling.GetChallengeLevel(iLevel-1);
			
		float fScaledHP = fHP * cLevel.m_fEnemyHPScale;
		fScaledHP = UnityEngine.Mathf.Ceil(fScaledHP);
		if(fScaledHP < 1f)
			fScaledHP = 1f;
		return fScaledHP;
	}
	
	public float ScaleCoinsForLevel(float fCoins, int iLevel)
	{
		bool bEndless = GameData.GetInstance().GetCurrentChallenge().GetGameMode() == EGameMode.EndlessChallenge;
		if(bEndless)
			iLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		
		ChallengeLevel cLevel = GameDataLevelling.GetChallengeLevel(iLevel);
		
		float fScaledCoins = fCoins * cLevel.m_fEnemyCoinScale;
		fScaledCoins = UnityEngine.Mathf.Ceil(fScaledCoins);
		if(fScaledCoins < 1f)
			fScaledCoins = 1f;
			
		return fScaledCoins;
	}
}
