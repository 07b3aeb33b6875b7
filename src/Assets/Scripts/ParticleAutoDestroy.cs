using UnityEngine;

// Used for one shot particles.
// It will destroy the game object when there are no particles left.
// If the particle system has loop on, it will never destroy
public class ParticleAutoDestroy : MonoBehaviour
{
	public float m_ManuallySetLifeTime;
	
	private float m_fDestroyTime;

	private void Start()
	{
		m_fDestroyTime = Time.timeSinceLevelLoad + m_ManuallySetLifeTime;
	}
	
	void Update ()
	{
		// Zero or less means wait for the particle system to empty, and never destroy without one.
		// A positive value destroys after that many seconds.
		if (m_ManuallySetLifeTime <= 0.0f) {
			if (particleSystem != null && particleSystem.particleCount == 0)
			{		    	
				Destroy(gameObject);		    
			}
		}
		else if (Time.timeSinceLevelLoad > m_fDestroyTime) {
		    	
			Destroy(gameObject);
		   }
	}
}
