/*
 * Keeps this object's particle system animating while the time scale is zero by simulating it with
 * real frame time.
 */
using UnityEngine;

public class UpdateParticlesWhenPaused : MonoBehaviour
{
	private ParticleSystem	m_ParticleSystem;
	
	void Start()
    {
		m_ParticleSystem = particleSystem;
		m_ParticleSystem.Play();
		// Restarts the system and pre-simulates a hundredth of a second, children included.
		m_ParticleSystem.Simulate(0.01f, true, true);
	}
	 
	void Update ()
    {
		if( Time.timeScale == 0f && m_ParticleSystem != null)
		{
			m_ParticleSystem.Simulate( RealTime.deltaTime, true, false );
		}
	}
}
