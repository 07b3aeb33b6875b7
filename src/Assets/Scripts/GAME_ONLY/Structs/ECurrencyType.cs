/// <summary>
/// Currency kinds; Invalid is zero, and Count equals 4, one past ModPoints.
/// </summary>
public enum ECurrencyType
{
	Invalid,
	Cash,
	Gold,
	ModPoints,
	Count
}
