/// <summary>
/// Score categories; Count is 3, one past BonusItems.
/// </summary>
public enum EScoreCategory
{
	Kills,
	Combos,
	BonusItems,
	Count
}
