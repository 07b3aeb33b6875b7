/*
 * A pooled shield-hit effect that fades in, plays a short shader pulse tinted with ShieldShell's
 * current colour, then fades out and returns itself to PTPoolManager. OnAllocFromPool starts the
 * pulse timer and the fade-in. Update drives the shader and starts the fade-out near the end.
 * FadeEffect hands the object back to the pool once the fade-out completes.
 */
using UnityEngine;
using System.Collections;

public class ShieldImpact : PTPoolable
{
	private float					m_fImpactTimer;
	private float					m_fFadeTime = 0.05f;
	private float					m_fPulseTime = 0.5f;
	private float					m_fAlpha;

	private Material				m_MaterialInstance;

	public ShieldImpact()
	{

	}

	public override void OnAllocFromPool()
	{
		m_fImpactTimer = m_fPulseTime;

		// Renderer.material gives this object its own material instance, so the shader values set
		// in Update change only this effect.
		m_MaterialInstance = gameObject.renderer.material;

		StartCoroutine("FadeEffect", true);
	}

	public override void OnReturnToPool()
	{
		for(int i = 0; i < transform.childCount; ++i)
		{
			GameObject go = transform.GetChild(i).gameObject;
			go.SetActive(false);
		}

		renderer.enabled = true;
	}

	IEnumerator FadeEffect( bool bFadeOn )
	{
		float currentAlpha = bFadeOn? 0.0f : 1.0f;
		float targetAlpha = bFadeOn? 1.0f : 0.0f;

		float fadeDelta = 0.0f;
		float fadeTimer = 0.0f;

		while (m_fAlpha != targetAlpha) 
		{
			// With a 0.05 s fade the ratio passes 1 within a few frames; Lerp and the clamp then
			// pin alpha exactly on the target, which ends the loop.
			fadeDelta = fadeTimer / m_fFadeTime;
			
			m_fAlpha = Mathf.Clamp(Mathf.Lerp(currentAlpha, targetAlpha, fadeDelta), 0.0f, 1.0f );
			
			fadeTimer += Time.deltaTime;
			
			yield return null;
		}

		// If Fade Out finished, return to pool
		if (!bFadeOn && gameObject != null )
		{
			PTPoolManager.ReturnToPool( gameObject );
		}

		yield return true;
	}

	void Update()
	{
		if (m_fImpactTimer > 0.0f && m_MaterialInstance != null )
		{
			m_fImpactTimer = Mathf.Max(0.0f, m_fImpactTimer - Time.deltaTime );
		
			// Update shader
			m_MaterialInstance.SetVector("_ShaderParams", new Vector4(1.0f - m_fImpactTimer / m_fPulseTime, m_fAlpha, 0.0f, 0.0f) );
			
			// Update Material to match shell
			Color color = ShieldShell.GetColor();
			// Alpha is forced to 1 because the shell's colour carries the shell's pulsing alpha.
			color.a = 1.0f;
			m_MaterialInstance.SetColor("_TintCol", color );
			
			// The fade-out begins once no more than the fade time remains of the pulse.
			if ( m_fImpactTimer <= m_fFadeTime)
			{
				StartCoroutine( "FadeEffect", false );
			}
		}
	}
}
