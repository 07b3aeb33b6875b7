/*
 * Base for projectile launchers: Fire caches the firing parent's waypointed-character and
 * activated-object components, either of which may be null, and subclasses override Fire and
 * Reset.
 */
using UnityEngine;

public class PTProjectileLauncher : MonoBehaviour
{
	public PTShootableWaypointedCharacter	m_Character;
	public PTShootableActivatedObject		m_Activated;
	
	public static int s_MaxShotCount = 3;
	
	public virtual void Fire(PTShootableGameObject parent, float ExtraFireDelay, int RocketBurstLength)
	{
		m_Character = parent.gameObject.GetComponent<PTShootableWaypointedCharacter>();
		m_Activated = parent.gameObject.GetComponent<PTShootableActivatedObject>();
	}
	
	public virtual void Reset()
	{
	}
}
