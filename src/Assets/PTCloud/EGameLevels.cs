// Star gate indexes on the challenge map, in map order (GameData.GetStarGate)
public static class EGameLevels
{
	/// <summary>
	/// Zero-based, so Stargate1 is the first gate.
	/// </summary>
	public const int Stargate1 = 0;
	public const int Stargate2 = 1;
	public const int Stargate3 = 2;
}
