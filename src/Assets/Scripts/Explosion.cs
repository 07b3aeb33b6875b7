/*
 * Counts Delay down in seconds, then sends one explosion to the entity manager. The kill radius is
 * centred on this object and the outer radius is 1.5 times it; for example, 5 gives 7.5. Damage is
 * scaled by player data, and the component then disables itself so it fires only once.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
	public int KillRadiusDamage = 250;
	public float KillRadius = 5.0f;

	public float Delay = 0.15f;

	void Update()
	{
		Delay -= Time.deltaTime;

		if (Delay <= 0.0f)
		{
			// detonate all enemies inside the kill radius //

			PTExplosionInfo eInfo;
			eInfo.vPos = transform.position;
			eInfo.fKillRadius = KillRadius;
			eInfo.fOuterRadius = KillRadius * 1.5f;
			eInfo.fDamage = GameData.GetInstance().GetPlayerData().ScaleExplosionDamage(KillRadiusDamage);
			Gameplay.GetInstance().GetEntityManager().DoExplosion(eInfo);
			
			enabled = false;
		}
	}
}
