/*
 * Drives a shattered fragment. On start it picks a random lifetime and pushes away from its parent
 * with random force and spin. Each frame it then either shrinks to nothing over the last quarter
 * second or, with dissolve enabled, swaps to dissolve shaders and ramps them out before destroying
 * itself. All timing is measured against time since level load.
 */
using UnityEngine;

public class PTDebrisFragment : MonoBehaviour 
{
	#region editor properties
	public float m_TimeToLiveMin = 2.5f;
	public float m_TimeToLiveMax = 3.0f;

	public float m_ShatterForce = 250.0f;
	public float m_SpinForce = 50.0f;

	public bool m_Dissolve = false;
	public PTCharacterDissolverShaders m_DissoveShaderSwaps;

	private float m_fDeathTime;
	private float m_fFadeStartTime;
	private float m_fFadeDuration = 0.25f;
	private Vector3 m_vStartScale;
	#endregion

	#region dissolve

	private bool m_bDissolveStarted = false;
	private float m_fDissolveSpeed = 0.5f;
	private float m_fDissolveValue = 0.0f;

	#endregion

	void Start () 
	{
		// A fragment without a rigidbody is unparented and disabled, so Update never runs and it
		// stays in the scene as it is.
		if (rigidbody == null)
		{
			transform.parent = null;
			enabled = false;
			return;
		}

		// Example: with min 2.5 and max 3.0, ten seconds after load the death time falls between
		// 12.5 and 13.0, and fading starts 0.25 seconds before it.
		m_fDeathTime = Random.Range(m_TimeToLiveMin, m_TimeToLiveMax) + Time.timeSinceLevelLoad;
		m_fFadeStartTime = m_fDeathTime - m_fFadeDuration;
		m_vStartScale = transform.localScale;

		// The push points from the parent's position to the fragment, so the pieces fly outward;
		// its strength is half to all of m_ShatterForce.
		Vector3 vForce = transform.position - transform.parent.position;
		vForce.Normalize();
		float fForce = Random.Range(0.5f, 1.0f) * m_ShatterForce;
		rigidbody.AddForce(vForce * fForce);

		float fSpin1 = Random.Range(-1.0f, 1.0f) * m_SpinForce;
		float fSpin2 = Random.Range(-1.0f, 1.0f) * m_SpinForce;
		float fSpin3 = Random.Range(-1.0f, 1.0f) * m_SpinForce;

		rigidbody.AddRelativeTorque(fSpin1, fSpin2, fSpin3);
	}
	
	// Update is called once per frame
	void Update () 
	{
		float fTimeNow = Time.timeSinceLevelLoad;

		// Dissolve mode ignores the death time. It starts at the fade start and destroys the
		// object once the amount passes 1, two seconds later at speed 0.5.
		if (m_Dissolve)
		{
			if (fTimeNow > m_fFadeStartTime)
			{
				if (!m_bDissolveStarted)
				{
					m_fDissolveValue = 0.0f;
					m_bDissolveStarted = true;
					SetUpMaterials(true);
				}

				m_fDissolveValue += Time.deltaTime * m_fDissolveSpeed;

				if (m_fDissolveValue > 1.0f)
				{
					Destroy(gameObject);
				}
				else
				{
				UpdateMaterials();
				}
			}
		}
		else
		{
			if (fTimeNow > m_fDeathTime)
			{
				Destroy(gameObject);
			}
			else if (fTimeNow > m_fFadeStartTime)
			{
                // Scale falls linearly from full to zero across the fade window. Halfway through,
                // 0.125 seconds in, the fragment is at half size.
                float fAlpha = 1.0f - (fTimeNow - m_fFadeStartTime) / m_fFadeDuration;
				transform.localScale = m_vStartScale * fAlpha;
			}
		}
	}


	#region dissolve shader

	/// <summary>
	/// Visits this object and then each direct child. On enable, every material gets the shared
	/// texture and colour, and its dissolve amount is reset to 0.
	/// </summary>
	protected void SetUpMaterials(bool bEnableDissolveShader)
	{
        for (int i = -1; i < transform.childCount; i++)
        {
            GameObject currentObject = i < 0 ? gameObject : transform.GetChild(i).gameObject;
            Renderer renderer = currentObject.renderer;

			if (renderer != null)
			{
				Material[] materials = renderer.materials;
 				for (int j = 0; j < materials.Length; j++)
				{
					if (bEnableDissolveShader)
					{
						materials[j].shader = m_DissoveShaderSwaps.Swap(materials[j].shader, true);

						materials[j].SetTexture("_DissolveTex", m_DissoveShaderSwaps.DissolveTex);
						materials[j].SetColor("_DissolveGlowCol", m_DissoveShaderSwaps.DissolveCol);
						materials[j].SetFloat("_DissolveAmount", 0.0f);
					}
					else
					{
						materials[j].shader = m_DissoveShaderSwaps.Swap(materials[j].shader, false);
					}
				}
				
				renderer.materials = materials;
			}
		}
	}

	protected void UpdateMaterials()
	{        
        for (int i = -1; i < transform.childCount; i++)
        {
            GameObject currentObject = i < 0 ? gameObject : transform.GetChild(i).gameObject;
            Renderer renderer = currentObject.GetComponent<Renderer>();

			if (renderer != null)
			{
				for (int j = 0; j < renderer.materials.Length; j++)
				{
					renderer.materials[j].SetFloat("_DissolveAmount", m_fDissolveValue);
				}
			}
		}
	}

	#endregion

}
