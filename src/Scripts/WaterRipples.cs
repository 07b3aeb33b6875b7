using UnityEngine;

public class WaterRipples : MonoBehaviour 
{
	public float	m_LifeTime = 2f;
	public float	m_MaxScale = 2.0f;
	
	private Vector3	m_vBaseScale;
	private Vector3	m_vMaxScale;
	private float	m_fLife;
	
	void Start ()
	{
		m_fLife = m_LifeTime;
		m_vBaseScale = transform.localScale;
		m_vMaxScale = m_vBaseScale * m_MaxScale;
	}
	
	/// <summary>
	/// Awake runs before Start. The renderer stays hidden until Update shows it while life remains.
	/// </summary>
	void Awake()
	{
		// Disable the renderer to avoid only one ripple is displayed for a very short time causing an impossible to see, unwanted flash
		renderer.enabled = false;
	}
	
	void Update ()
	{
		m_fLife -= Time.deltaTime;
		
		// Goes from 0 to 1 across the lifetime. Lerp clamps, so the scale holds at the maximum
		// once life runs out.
		float fScale = (m_LifeTime - m_fLife) / m_LifeTime;
		
		transform.localScale = Vector3.Lerp( m_vBaseScale, m_vMaxScale, fScale );
		
		renderer.enabled = ( m_fLife > 0 );
		
		// Make the colour fade out towards the end
		if( m_fLife < 0.3f )
		{
			// Alpha falls over the last 0.3 s; with 0.15 s left it is 0.5.
			float fFade = m_fLife / 0.3f;
			Color col = renderer.material.color;
			col.a = fFade;
			renderer.material.color = col;
		}
	}
}
