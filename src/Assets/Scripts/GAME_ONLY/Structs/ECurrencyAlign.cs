/// <summary>
/// Three alignment options; Left, being zero, is the default value.
/// </summary>
public enum ECurrencyAlign
{
	Left,
	Right,
	Center
}
