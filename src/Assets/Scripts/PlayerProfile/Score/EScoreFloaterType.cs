/// <summary>
/// Five floater kinds; Normal is zero, so it is the default.
/// </summary>
public enum EScoreFloaterType
{
	Normal,
	Coin,
	BadHit,
	Miss,
	HPDebug	
}
