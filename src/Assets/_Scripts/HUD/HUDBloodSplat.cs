/*
 * Plays a one-shot HUD blood splat. Trigger only arms it while the object is inactive, setting
 * life to 1 plus m_fDelay, and Update drains that life at a random 0.5–0.8 per second. The sprite
 * appears once life reaches 1, the particles start below 0.9, and the object deactivates itself at
 * 0.
 */
using UnityEngine;

public class HUDBloodSplat : MonoBehaviour
{
	//--------------------------------------
	//- PUBLIC METHODS -
	//--------------------------------------
	
	public float m_fDelay;
	public GameObject m_Particles;

	void Start ()
	{
		m_vScale = transform.localScale;
		gameObject.SetActive(false);
	}
	
	void Update ()
	{
		float shrink = 1.0f;
		float fadeAmount = 1;
		
		m_fLife -= Time.deltaTime * m_fFadeRate;
		
		if (m_fLife <= 1.0f)
		{
			m_Sprite.enabled = true;
			if (!m_bParticlesTriggered && m_fLife < 0.9f)
			{
				m_Particles.SetActive(true);
				m_bParticlesTriggered = true;
			}
		}
		
		if (m_fLife > 0.0f)
		{
			if (m_fLife > 0.8f)
			{
				// Between life 1 and 0.8, f runs from 1 to 0. At life 0.9, f is 0.5, so the scale
				// peaks at 1.15 and alpha is 0.5 while the splat fades in.
				float f = (m_fLife - 0.8f) / 0.2f;
				shrink = 1.0f + 0.15f * Mathf.Sin(f * (float)(System.Math.PI));
				fadeAmount = 1.0f - f;
			}
			
			if (m_fLife < 0.5f)
			{
				fadeAmount = m_fLife / 0.5f;
			}
			
			m_Sprite.alpha = fadeAmount;
			transform.localScale = shrink * m_vScale;
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void Trigger()
	{
		if (!gameObject.activeInHierarchy)
		{
			m_fLife = 1.0f + m_fDelay;
			
			m_fFadeRate = Random.Range(0.5f, 0.8f);
			m_Particles.SetActive(false);
			gameObject.SetActive(true);
			m_Sprite = GetComponent<UISprite>();
			m_Sprite.enabled = false;
			
			m_bParticlesTriggered = false;
		}
	}

	//--------------------------------------
	//- PRIVATE DATA -
	//--------------------------------------
	private float m_fFadeRate = 1.0f;
	private Vector3 m_vScale = new Vector3();
	private float m_fLife = 0.0f;
	private UISprite m_Sprite;
	private bool m_bParticlesTriggered;
}
