/*
 * Hands out textures from a list in random order, giving each one once before dealing from a fresh
 * shuffle.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnablePrefabTextureSwaps
{
	public string strID;	// ID of this set of names and numbers
	[HideInInspector]
	public List<Texture> textures = new List<Texture>();
	
	protected Texture[]	m_aShuffledTextures;
	protected int		m_iNextTexture;

	public void Shuffle()
	{
		int iCount = textures.Count;
		
		if( m_aShuffledTextures == null )
		{
			// The array is allocated only on the first call, sized to the list count at that time.
			m_aShuffledTextures = new Texture[textures.Count];
		}
		
		// Regenerate a textures array
		for(int loop = 0; loop<textures.Count; loop++)
		{
			m_aShuffledTextures[loop] = textures[loop];
		}

		// Shuffle it
		for(int shuffleLoop = 0; shuffleLoop<16; shuffleLoop++)
		{
			// Makes only 16 random pair swaps and skips any pick where both indices match, so the
			// order is partly mixed rather than fully shuffled.
			int iRand1 = SpawnablePrefabManager.TexSwapRNG.Range(0,iCount);
			int iRand2 = SpawnablePrefabManager.TexSwapRNG.Range(0,iCount);

			if( iRand1 != iRand2 )
			{
				// Swap them around
				Texture temp = m_aShuffledTextures[iRand1];
				m_aShuffledTextures[iRand1] = m_aShuffledTextures[iRand2];
				m_aShuffledTextures[iRand2] = temp;
			}
		}
		
		m_iNextTexture = 0;
	}
	
	public Texture GetShuffledTexture()
	{
		// Reshuffles on first use or once every texture has been dealt. With 4 textures, calls 1
		// to 4 return the current order and call 5 reshuffles.
		if( m_aShuffledTextures == null || m_iNextTexture >= textures.Count )
		{
			Shuffle();
		}
		
		return( m_aShuffledTextures[m_iNextTexture++] );
	}
}
