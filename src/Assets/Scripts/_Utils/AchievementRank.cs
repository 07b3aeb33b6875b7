/// <summary>
/// Achievement ranks: Bronze is 0, Silver 1 and Gold 2.
/// </summary>
public enum AchievementRank
{
	Bronze,
	Silver,
	Gold
}
