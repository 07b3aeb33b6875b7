/// <summary>
///  Seeded, repeatable random number generator (xorshift), so the same seed gives
///  the same sequence on every device
/// </summary>
public class PTRandom
{
	private const uint c_uZeroSeedReplacement = 0x9E3779B9;
	private const int c_iMakeMoreRandomDiscards = 16;

	private uint m_uState;

	public PTRandom(uint uSeed, bool bMakeMoreRandom = false)
	{
		m_uState = (uSeed != 0) ? uSeed : c_uZeroSeedReplacement;

		if (bMakeMoreRandom)
		{
			MakeMoreRandom();
		}
	}

	// Scrambles the seed so that close seeds (e.g. consecutive dates) give unrelated sequences.
	// Deterministic: the same seed still gives the same sequence.
	public void MakeMoreRandom()
	{
		uint x = m_uState;
		x ^= x >> 16;
		x *= 0x7FEB352D;
		x ^= x >> 15;
		x *= 0x846CA68B;
		x ^= x >> 16;
		m_uState = (x != 0) ? x : c_uZeroSeedReplacement;

		for (int i = 0; i < c_iMakeMoreRandomDiscards; ++i)
		{
			Next();
		}
	}

	private uint Next()
	{
		uint x = m_uState;
		x ^= x << 13;
		x ^= x >> 17;
		x ^= x << 5;
		m_uState = x;
		return x;
	}

	// An integer from iMin (inclusive) to iMax (exclusive); iMin if the range is empty
	public int Range(int iMin, int iMax)
	{
		if (iMax <= iMin)
		{
			return iMin;
		}

		ulong uRange = (ulong)((long)iMax - (long)iMin);
		return (int)((long)iMin + (long)(Next() % uRange));
	}

	// A float from fMin to fMax (both inclusive)
	public float Range(float fMin, float fMax)
	{
		float t = (Next() >> 8) / 16777215.0f;
		return fMin + (fMax - fMin) * t;
	}
}
