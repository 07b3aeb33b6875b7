/*
 * Plain data record pairing a bone name with whether removing it kills, which detachable body part
 * it is, and its gib type.
 */
using UnityEngine;

public class PTShootableBoneDef
{
	public PTShootableBoneDef( string strName, bool bRemovalIsFatal, PTShootableWaypointedCharacter.EDetachableBodyPart ePart, EGib eGib )
	{
		m_strBoneName = strName;
		m_bRemovalIsFatal = bRemovalIsFatal;
		m_eDetachablePart = ePart;
		m_eGib = eGib;
	}

	public string	m_strBoneName;
	public bool		m_bRemovalIsFatal;
	public PTShootableWaypointedCharacter.EDetachableBodyPart m_eDetachablePart;
	public EGib		m_eGib;
}
