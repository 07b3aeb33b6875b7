/*
 * Holds protected bomb object references and exposes a BombDown entry point taking one bomb.
 */
using UnityEngine;

public class PTSpinningZomBomb : RalviTorObject
{
	protected GameObject[] m_ActiveBombs;
	protected GameObject m_DefusedBomb;
	public void BombDown( GameObject bomb )
	{
	}
}
