/*
 * Fires one or more rockets after a wind-up delay. Fire prepares the rocket prefab, starts the
 * pre-fire particles and a load sound, and sets a countdown. Update runs that countdown each frame
 * and spawns a rocket when it passes zero, but only if the owner is still alive. It then restarts
 * the countdown with the between-shot delay until the burst is used up, and Reset cancels any
 * pending shot by clearing the timer.
 */
using UnityEngine;


public class PTProjectileLauncherRocket : PTProjectileLauncher
{
    public ParticleSystem m_PreFireParticles;
    public GameObject     m_ProjectilePrefab;
    public float          m_BetweenShotDelay = 0.5f;
    public float          m_fFireDelay = 1.5f;

    protected PTShootableRocket m_Rocket;
    protected float m_fFireTimer;
    protected int   m_iShotsLeft;

    public override void Reset()
    {
        // A timer of 0 stops Update from firing, because Update only counts down while the timer
        // is above zero.
        m_fFireTimer = 0.0f;
        if (m_PreFireParticles != null)
            m_PreFireParticles.Clear();
    }

    public override void Fire( PTShootableGameObject parent, float ExtraFireDelay, int RocketBurstLength ) 
    {
        // The level and launcher are written onto the prefab's own PTShootableRocket, which is the
        // same object that Update later passes to Instantiate.
        m_Rocket = m_ProjectilePrefab.GetComponent<PTShootableRocket>();
        m_Rocket.m_Level    = parent.m_Level;
        m_Rocket.m_Launcher = this;
        m_Character = parent.gameObject.GetComponent<PTShootableWaypointedCharacter>();
        m_Activated = parent.gameObject.GetComponent<PTShootableActivatedObject>();
        m_iShotsLeft = RocketBurstLength;

        if (m_PreFireParticles != null)
            m_PreFireParticles.Play();

        if (m_Character != null)
            m_Character.PlaySound(PTZombieSoundManager.ESound.Zombie_ProjectileLoad);

        // With the default delay of 1.5 s and an ExtraFireDelay of 0.5, the first rocket appears
        // about 2 s after Fire and each later one about 0.5 s after the last.
        m_fFireTimer = m_fFireDelay + ExtraFireDelay;
    }

    public void Update()
    {
        if( m_fFireTimer > 0.0f )
        {
            m_fFireTimer -= Time.deltaTime;

            if( m_fFireTimer < 0.0f )
            {
                // A character owner takes priority, and an activated object is checked only when
                // there is no character. A dead owner skips the spawn but still uses up a shot.
                if( m_Character != null )
                {
                    if( m_Character.IsAlive() )
                    {
                        Instantiate( m_ProjectilePrefab, transform.position, transform.rotation );

                        m_Character.PlaySound( PTZombieSoundManager.ESound.Zombie_ProjectileOut );
                    }
                }
                else if( m_Activated != null && m_Activated.IsAlive() )
                {
                    Instantiate( m_ProjectilePrefab, transform.position, transform.rotation );
                }
                
                m_iShotsLeft--;
                // A burst of 3 fires at the first timeout and then twice more; a burst length of 0
                // or 1 fires one rocket and leaves the timer negative, so firing stops.
                if (m_iShotsLeft > 0)
                {
                    //Repeat the fire after the between-shot delay if we need to fire multiple rockets
                    m_fFireTimer = m_BetweenShotDelay;
                }
            }
        }
    }
}
