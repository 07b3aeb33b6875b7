using UnityEngine;

/// <summary>
/// Type of market to open for rate.
/// </summary>
public enum UniRateMarketType
{
	/// <summary>
	/// Explicit values keep each market's number stable if entries are reordered.
	/// </summary>
	GooglePlay = 0,
	AmazonAppstore = 1
}
