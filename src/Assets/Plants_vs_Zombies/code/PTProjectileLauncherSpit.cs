/*
 * Fires a single spit projectile a fixed delay after Fire is called. Fire runs the base launcher
 * setup, links the prefab's projectile to this launcher, starts the pre-spit particles and a load
 * sound, and arms the timer. Update counts the timer down and spawns the projectile once it drops
 * below zero, and Reset cancels a pending shot.
 */
using UnityEngine;

public class PTProjectileLauncherSpit : PTProjectileLauncher
{
    public ParticleSystem m_PreSpitParticles;
    public GameObject     m_ProjectilePrefab;
    public float          m_fFireDelay = 2.25f;

    protected float m_fFireTimer;
    protected PTShootableProjectile m_Projectile;

    public override void Reset()
    {
        m_fFireTimer = 0.0f;
        if (m_PreSpitParticles != null)
            m_PreSpitParticles.Clear();
    }

    public override void Fire( PTShootableGameObject parent, float ExtraFireDelay, int RocketBurstLength ) 
    {
        base.Fire( parent, ExtraFireDelay, RocketBurstLength );

        m_Projectile          = m_ProjectilePrefab.GetComponent<PTShootableProjectile>();
        // The link is set on the prefab's own PTShootableProjectile, which is the object that
        // Update later copies.
        m_Projectile.m_Launcher = this;

        if (m_PreSpitParticles != null)
            m_PreSpitParticles.Play();

        if (m_Character != null)
            m_Character.PlaySound(PTZombieSoundManager.ESound.Zombie_ProjectileLoad);

        // The timer is fixed at m_fFireDelay, and ExtraFireDelay reaches only the base Fire.
        m_fFireTimer = m_fFireDelay;
    }

    public void Update()
    {
        if( m_fFireTimer > 0.0f )
        {
            m_fFireTimer -= Time.deltaTime;

            if( m_fFireTimer < 0.0f )
            {
                // m_Character must be set by the time the timer runs out. After a spawn the timer
                // stays negative, so each Fire produces one projectile.
                if( m_Character.IsAlive() )
                {
                    Instantiate( m_ProjectilePrefab, transform.position, transform.rotation );

                    m_Character.PlaySound( PTZombieSoundManager.ESound.Zombie_ProjectileOut );
                }
            }
        }
    }
}
