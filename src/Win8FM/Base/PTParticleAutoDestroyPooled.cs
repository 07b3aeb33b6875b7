/*
 * Pooled particle effect. Each allocation restarts its particle systems and audio. It returns
 * itself to the pool when the main particle system dies, or, with a manual lifetime, at a fixed
 * level time; on return, every listed system is cleared.
 */
using UnityEngine;

public class PTParticleAutoDestroyPooled : PTPoolable
{
    public float m_ManuallySetLifeTime = 0.0f;
    public ParticleSystem[] m_ParticleSystems;
    private float m_fDestroyTime = 0.0f;

    public override void OnAllocFromPool()
    {
        // The deadline is an absolute time since level load, so Update only compares against it
        // and keeps no countdown.
        m_fDestroyTime = Time.timeSinceLevelLoad + m_ManuallySetLifeTime;
        
        for(int iGo = 0; iGo < m_ParticleSystems.Length; iGo++)
        {
            if(m_ParticleSystems[iGo] != null)
            {
                m_ParticleSystems[iGo].Play();
            }
        }        

        if(this.audio != null)
        {
            this.audio.Play();
        }
    }
    
    public override void OnReturnToPool()
    {
        for(int iGo = 0; iGo < m_ParticleSystems.Length; iGo++)
        {
            if(m_ParticleSystems[iGo] != null)
            {
                // Clearing removes leftover particles so a reused instance does not show the old
                // burst.
                m_ParticleSystems[iGo].Clear();
            }
        }
    }

    void Update()
    {
        if(m_ManuallySetLifeTime <= 0.0f)
        {
            // Only the particle system on this GameObject is checked, not those in
            // m_ParticleSystems.
            if(particleSystem != null && !particleSystem.IsAlive())
            {
                PTPoolManager.ReturnToPool(gameObject);
            }
        }
        else
        {
            if(Time.timeSinceLevelLoad > m_fDestroyTime)
            {
                PTPoolManager.ReturnToPool(gameObject);
            }
        }
    }
}
