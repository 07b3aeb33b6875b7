/*
 * Destroys its GameObject once it is done. With no manual lifetime, that is when its particle
 * system has no live particles; otherwise it is when the set lifetime has passed in scaled or real
 * time.
 */
using UnityEngine;

public class PTParticleAutoDestroy : MonoBehaviour
{
    public float m_ManuallySetLifeTime = 0.0f;
    public bool m_UseRealTime = false;
    private float m_fDestroyTime = 0.0f;
    private int m_iUpdates = 0;

    // Use this for initialization
    void Start ()
    {
        m_fDestroyTime = m_ManuallySetLifeTime;
        m_iUpdates = 0;
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(m_ManuallySetLifeTime <= 0.0f)
        {
            // The update count must pass 8 first, so a system that has not emitted yet is not
            // destroyed on its first frames.
            if(particleSystem != null && particleSystem.particleCount == 0 && m_iUpdates > 8)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            // Real time keeps the countdown running when game time is slowed or paused.
            float fDeltaTime = (m_UseRealTime ? RealTime.deltaTime : Time.deltaTime);
            m_fDestroyTime -= fDeltaTime;            
            if(m_fDestroyTime <= 0.0f)
            {
                Destroy(gameObject);
            }
        }
        
        m_iUpdates++;
    }
}
