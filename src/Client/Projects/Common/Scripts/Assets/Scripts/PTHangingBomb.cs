/*
 * Runs a hanging bomb's fuse. Start finds the bomb and rope children by name and randomizes the
 * fuse. While the bomb is active, Update makes both children shootable, counts the fuse down, and
 * beeps and flashes ever faster; when the fuse reaches zero, it kills the bomb. StopBomb defuses
 * it instead, destroying the bomb and revealing a defused model.
 */
using UnityEngine;

public class PTHangingBomb : RalviTorObject
{
	public float m_FuseTime = 6.0f;
	public float m_Randomness;
	public bool m_BombActive;
	public Color m_WarningColor = Color.red;
	public AudioClip  m_WarningBeep;

	protected AudioSource m_AudioSource;
	protected Animation m_Anim;
	protected float m_fWarningFlashTrigger;
	protected float m_fWarningFlashTimer;
	protected GameObject m_GooTube;
	protected GameObject m_ZomBomb;
	protected PTShootableBreakable	m_ZomBombShootableBreakable;
	protected PTShootableRope m_RopeShootable;
	protected PTTargetIndicator m_RopeTargetIndicator;
	protected bool m_bEntityCheck;
	protected EntityManager m_EntityMgr;

	public override void Start ()
	{
		for (int i = 0; i < transform.childCount; i++) 
		{
			Transform child = transform.GetChild(i);
			GameObject childGameObject = child.gameObject;
			if( childGameObject.name == "HangingZomBomb")
	        {
				m_ZomBomb = childGameObject;
				m_ZomBombShootableBreakable = m_ZomBomb.GetComponent<PTShootableBreakable>();
			}
			if( childGameObject.name == "GooTube")
	        {
				m_GooTube = childGameObject;
				m_RopeShootable = m_GooTube.GetComponent<PTShootableRope>();
				m_RopeTargetIndicator = m_GooTube.GetComponent<PTTargetIndicator>();
			}
		}
		if(gameObject.GetComponent<AudioSource>())
		{	
			m_AudioSource = gameObject.GetComponent<AudioSource>();			
		}
		if(gameObject.GetComponent<Animation>())	
		{	
			m_Anim = gameObject.GetComponent<Animation>();			
		}
		// Example: a fuse of 6 with randomness 0.5 becomes 5.5 to 6.5. Warnings start at 80% of
		// that, and never with more than 10 seconds left.
		m_FuseTime += Random.Range(-1.0f, 1.0f) * m_Randomness;
		m_fWarningFlashTimer = 0.0f;
		m_fWarningFlashTrigger = m_FuseTime*0.8f;
		m_EntityMgr = Gameplay.GetInstance().GetEntityManager();
	}

	public override void Update ()
	{
		if(m_ZomBomb != null)
		{
			UpdateWarningFlash(Time.deltaTime);
		
			if(m_BombActive)
			{
				m_ZomBombShootableBreakable.m_CurrentlyShootable = 1.0f;
				m_RopeShootable.m_CurrentlyShootable = 1.0f;
				// The projectile count and the rope indicator are raised once; this flag is never
				// cleared here.
				if(!m_bEntityCheck)
				{
					m_EntityMgr.IncActiveProjectiles();
					m_bEntityCheck = true;
					m_RopeTargetIndicator.enabled = true;
				}
				m_FuseTime -= Time.deltaTime;
				if(m_fWarningFlashTimer<=0.0f & m_FuseTime <= Mathf.Min(10.0f, m_fWarningFlashTrigger))
				{
					// The next beep waits until the flash timer, draining at five per second,
					// reaches zero. With 4.8 seconds left the timer is 2.4, so beeps come 0.48
					// seconds apart; under two seconds left they come 0.2 seconds apart.
					m_fWarningFlashTimer = Mathf.Max(1.0f, 0.5f*m_FuseTime);
					m_AudioSource.PlayOneShot(m_WarningBeep);
				}
			}
			else
			{
				m_ZomBombShootableBreakable.m_CurrentlyShootable = 0.0f;
				m_RopeShootable.m_CurrentlyShootable = 0.0f;
			}
			if(m_FuseTime <= 0.0f)
			{
				m_ZomBombShootableBreakable.InstaKill(gameObject);
				m_BombActive = false;
				m_EntityMgr.DecActiveProjectiles();
			}
		}
	}

	void  UpdateWarningFlash(float fTimeStep) 
	{
		if(m_fWarningFlashTimer>0.0f & m_FuseTime <= Mathf.Min(10.0f, m_fWarningFlashTrigger))
		{
			m_fWarningFlashTimer = Mathf.Max(0.0f, m_fWarningFlashTimer - fTimeStep*5.0f);
			Color fWarningFlash;
			Renderer renderer = m_ZomBomb.GetComponent<Renderer>();	
			// Brightness is the squared timer over the remaining fuse. Each flash starts bright
			// and fades, and the flashes grow brighter near the end.
			fWarningFlash = m_WarningColor * m_fWarningFlashTimer * m_fWarningFlashTimer / m_FuseTime;
			// The pitch reaches 1 once two seconds or less remain.
			m_AudioSource.pitch = Mathf.Min(1.0f, 2.0f / m_FuseTime);
			renderer.material.SetColor("_HitFlash", fWarningFlash);
		}
	}

	public void StopBomb()
	{
		m_BombActive = false;
		m_EntityMgr.DecActiveProjectiles();
		if(m_Anim.isPlaying)
		{	
			m_Anim.Stop();
		}
		m_ZomBombShootableBreakable.ForceDestroy();
		// The defused model is shown only once, and then every child of this object is unparented.
		Transform fDefusedBomb = transform.FindChild("HangingZomBombDefused");
		if(fDefusedBomb != null && !fDefusedBomb.gameObject.activeSelf)
		{	
			fDefusedBomb.gameObject.SetActive(true);
			fDefusedBomb.parent.DetachChildren();
		}
	}
}
