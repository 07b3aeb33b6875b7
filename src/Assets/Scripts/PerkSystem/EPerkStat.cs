/// <summary>
/// Perk stats; Count is 4, and Invalid follows it with value 5, outside the counted range.
/// </summary>
public enum EPerkStat
{
	Duration,
	Quantity,
	Damage,
	Coins,
	Count,
	Invalid
}
