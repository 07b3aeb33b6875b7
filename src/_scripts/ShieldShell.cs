/*
 * Draws the player's shield shell. It fades in on Enable, pulses its tint, shifts from blue to
 * amber to red as the shield perk runs down, and fades out on Disable before deactivating itself.
 * Update reads the perk's normalized time left each frame. SwitchState starts a colour blend
 * coroutine only when the warning band changes, and the tint is then written to the shell and
 * impact particle materials. The current colour is static, so ShieldImpact can read it through
 * GetColor.
 */
using UnityEngine;
using System.Collections;

public class ShieldShell : MonoBehaviour
{
	// Shield Colours
	[SerializeField] private Color			m_amberColor;
	[SerializeField] private Color			m_redColor;
	[SerializeField] private Color			m_blueColor;

	[SerializeField] private Material				m_impactParticleMaterial;
	[SerializeField] private Material               m_shellMaterial;
	[SerializeField] private GameObject				m_topPiece;
	[SerializeField] private GameObject				m_bottomPiece;
	[SerializeField] private GameObject				m_leftPiece;
	[SerializeField] private GameObject				m_rightPiece;

	// Colour vars
	private static Color							m_currentCol;
	private Color									m_previousCol;
	private Color									m_newCol;
	
	// Thresholds for remaining shield time
	private float									m_amberWarning = 0.5f;
	/// <summary>
	/// Normalized time left at or below 0.25 shows red, at or below 0.5 shows amber, and anything
	/// higher shows blue; each speed is how fast the pulse timer advances, in radians of the sine
	/// per second.
	/// </summary>
	private float									m_amberSpeed = 4f;
	private float									m_redWarning = 0.25f;
	private float									m_redSpeed = 8f;
	private float									m_blueSpeed = 2f;
	
	// Pulsating vars
	private float									m_currentPulseSpeed = 1f;
	private float									m_effectTimer;
	private float									m_minAlpha = 0.2f;
	private float									m_maxAlpha = 1f;
	
	// Blend between colours
	private float									m_fadeTimer = 0.25f;
	
	// Fading in/Out
	private bool									m_fading;
	/// <summary>
	/// This multiplier scales the pulsing alpha; UpdateFade moves it from m_startAlpha toward
	/// m_targetAlpha.
	/// </summary>
	private float									m_fadeAlpha;
	private EFadingState							m_fadingState = EFadingState.None;
	private float									m_targetAlpha = 1f;
	private float									m_startAlpha = 0f;
	private float									m_fadingTime = 0f;
	

	
	private enum EWarningState
	{
		Red,
		Amber,
		Blue
	}
	
	private enum EFadingState
	{
		FadeIn,
		FadeOut,
		None
	}
	
	private EWarningState		m_warningState = EWarningState.Blue;


	public ShieldShell()
	{

	}

	public static Color GetColor()
	{
		return m_currentCol;
	}
	
	// Use this for initialization
	void Start()
	{
	}

	void Init()
	{
		m_effectTimer = 0f;

		// Get correct variables
		m_currentPulseSpeed = m_blueSpeed;
        // Linear converts the inspector colour from gamma space, and the blue colour's alpha
        // becomes the pulse ceiling.
        m_currentCol = m_blueColor.linear;
		m_maxAlpha = m_currentCol.a;
		m_warningState = EWarningState.Blue;

		m_startAlpha = 0f;
		m_targetAlpha = 1f;
		m_fadingTime = 0f;
		// Every Enable restarts a fade-in from alpha 0.
		m_fadingState = EFadingState.FadeIn;
		m_fading = true;

		// Position edge pieces
		float fOuterRadius	= 4f;

		float fPathWidth	= fOuterRadius + 0.3f;

		// Top and bottom pieces sit at half the outer radius, ±2, while side pieces spread across
		// the radius plus 0.3 scaled by ScreenResizeManager.Aspect; an aspect of 1.5 gives 6.45,
		// placing them at ±3.225.
		float fVerticalWidth = fPathWidth * ScreenResizeManager.Aspect;

		m_topPiece.transform.localPosition = new Vector3(0.0f, fOuterRadius / 2f, 0.0f );
		m_bottomPiece.transform.localPosition = new Vector3(0.0f, -fOuterRadius / 2f, 0.0f);
		m_leftPiece.transform.localPosition = new Vector3(-fVerticalWidth / 2f, 0.0f, 0.0f);
		m_rightPiece.transform.localPosition = new Vector3(fVerticalWidth / 2f, 0.0f, 0.0f);
	}
	
	public void Enable()
	{
		gameObject.SetActive(true);

		Init();
	}

	public void Disable()
	{
		// The fade-out always starts from full alpha and deactivates the object only when
		// UpdateFade finishes, so Update keeps running during it.
		m_startAlpha = 1f;
		m_targetAlpha = 0f;
		m_fadingTime = 0f;
		m_fadingState = EFadingState.FadeOut;
		m_fading = true;
	}
	
	void UpdateFade()
	{
		if (m_fading)
		{
			// m_fadeTimer, 0.25 s, is the fade length; after it elapses the fade stops and the
			// state returns to None.
			float alphaDelta = m_fadingTime / m_fadeTimer;
			if (alphaDelta < 1f)
			{
				m_fadeAlpha = Mathf.Lerp(m_startAlpha, m_targetAlpha, alphaDelta);
				m_fadingTime += Time.deltaTime;
			}
			else
			{
				m_fading = false;
				
				// If we are fadingout, reset variable and disable the gameobject
				if (m_fadingState == EFadingState.FadeOut)
				{
					// Resetting the shared colour to blue means ShieldImpact reads blue while the
					// shell is off.
					m_currentCol = m_blueColor.linear;
					if (m_shellMaterial != null)
					{
						m_shellMaterial.SetColor("_TintCol", m_currentCol);
					}
					gameObject.SetActive(false);
				}

				m_fadingState = EFadingState.None;
			}
		}
	}
    
    // Update is called once per frame
	void Update()
	{
		Gameplay gp = Gameplay.GetInstance();
		if( gp != null )
		{
			Player plr = gp.GetPlayer();
			if( plr != null )
			{
				// The fade is advanced before the tint is built, so this frame's colour uses the
				// new fade alpha.
				UpdateFade();

				GameDataPerk shieldPerk = plr.GetPerk( EPerk.Shield );
				if ( shieldPerk != null )
				{
					float fNormalizedTimeLeft = shieldPerk.GetNormalizedTimeLeft();

					// Check thresholds
					if (fNormalizedTimeLeft <= m_redWarning)
					{
						// The checks run from the lowest threshold up, so a value of 0.2 matches
						// red rather than amber.
						SwitchState(EWarningState.Red, m_redColor.linear);
						m_currentPulseSpeed = m_redSpeed;
					}
					else if (fNormalizedTimeLeft <= m_amberWarning)
					{
						SwitchState(EWarningState.Amber, m_amberColor.linear);
						m_currentPulseSpeed = m_amberSpeed;
					}
					else
					{
						SwitchState(EWarningState.Blue, m_blueColor.linear);
						m_currentPulseSpeed = m_blueSpeed;
					}

					// Pulse
					float newAlpha = (Mathf.Sin(m_effectTimer) * 0.5f + 0.5f);
					// The sine is mapped to 0..1 and picks an alpha between 0.2 and the state's
					// maximum, which the fade then scales; at blue's speed of 2 one pulse takes
					// about 3.14 s, and at red's 8 about 0.79 s.
					m_currentCol.a = Mathf.Lerp(m_minAlpha, m_maxAlpha, newAlpha) * m_fadeAlpha;

					// Update Shell material
					m_shellMaterial.SetColor("_TintCol", m_currentCol);
					
					// Update ImpactParticle material
					Color c = m_currentCol;
					c.a = 1f * m_fadeAlpha;	// Impact material alpha should pulse between 0 and 1 always
					m_impactParticleMaterial.SetColor("_Color", c);
					
					// Update timer for effect
					m_effectTimer += Time.deltaTime * m_currentPulseSpeed;
				}
			}
		}
	}

	private void SwitchState(EWarningState newState, Color stateColor)
	{
		// Acting only on a band change keeps the blend from restarting every frame, and any
		// unfinished blend is stopped first so two never write the colour at once.
		if (m_warningState != newState)
		{
			StopCoroutine("BlendToColor");
			StartCoroutine("BlendToColor", stateColor);
			m_warningState = newState;
		}
	}

	IEnumerator BlendToColor( Color newColor )
	{
		m_newCol = newColor;
		// The blend starts from whatever colour is current, which may be part way through an
		// earlier blend.
		m_previousCol = m_currentCol;

		float fadeDelta = 0.0f;
		float fadeTimer = 0.0f;

		while (fadeDelta < 1.0f) 
		{
			// The ratio reaches 1 after m_fadeTimer seconds; Lerp clamps it, so the last pass
			// lands the colour exactly on the target.
			fadeDelta = fadeTimer / m_fadeTimer;
			
			m_currentCol.r = Mathf.Lerp(m_previousCol.r, m_newCol.r, fadeDelta );
			m_currentCol.g = Mathf.Lerp(m_previousCol.g, m_newCol.g, fadeDelta );
			m_currentCol.b = Mathf.Lerp(m_previousCol.b, m_newCol.b, fadeDelta );
			// Alpha is written as 1 during the blend; Update recomputes the pulsed alpha from
			// m_maxAlpha each frame.
			m_currentCol.a = 1f;

			fadeTimer += Time.deltaTime;

			yield return null;
		}

		// Set alpha, newColor has the right alpha level
		m_maxAlpha = newColor.a;
		
		yield return true;
	}
}
