/*
 * Fades a character out by swapping the materials on it and its direct children to dissolve
 * shaders, then raising a shared dissolve amount each frame. Begin swaps the shaders and starts
 * the ramp, and callers poll IsFinished. Reset also runs when the object goes back to the pool; it
 * swaps the shaders back if a dissolve was running and clears the progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTCharacterDissolver : PTPoolable
{
    #region public fields
    public PTCharacterDissolverShaders ShaderSwaps;
	public float Speed = 0.4f;
	#endregion

	#region protected members

    protected bool m_bActive = false;
	protected float m_fValue = 0.0f;

    protected Shader m_OrigShader;

    protected List<Material> m_Materials = new List<Material>();

#endregion

#region unity operations

	void Start ()
    {
		OnAllocFromPool();
		m_bActive = false;
		m_fValue = 0.0f;
    }

	public override void OnReturnToPool()
	{
		Reset();
	}

	public void Reset()
	{
		// Shaders are swapped back only when Begin ran, so resetting an idle dissolver leaves its
		// materials untouched.
		if (m_bActive)
		{
			SetUpMaterials(false);
		}
		m_bActive = false;
		m_fValue = 0.0f;
		m_Materials.Clear();
	}

	// Update is called once per frame
	void Update () 
	{
		if (m_bActive)
		{
			// The amount is not clamped. With Speed 0.4 it reaches 1 after 2.5 seconds, which is
			// when IsFinished turns true.
			m_fValue += Time.deltaTime * Speed;
			UpdateMaterials();
		}
	}
#endregion

#region public operations

	public void Begin()
	{
		m_bActive = true;
		SetUpMaterials(true);
	}

	public bool IsActive()
	{
		return(m_bActive);
	}

	public bool IsFinished()
	{
		return(m_fValue >= 1.0f);
	}

	#endregion

#region protected operations

	protected void SetUpMaterials(bool bEnableDissolveShader)
	{
        // Index -1 stands for this object itself, then each direct child follows; deeper
        // descendants are not visited.
        for (int i = -1; i < transform.childCount; i++)
        {
            GameObject currentObject = i < 0 ? gameObject : transform.GetChild(i).gameObject;
            Renderer renderer = currentObject.GetComponent<Renderer>();

			if (renderer != null)
			{
				// Reading renderer.materials yields instances for this renderer only, so the edits
				// stay on this character and take effect when the array is assigned back.
				Material[] materials = renderer.materials;
 				for (int j = 0; j < materials.Length; j++)
				{
					if (bEnableDissolveShader)
					{
						materials[j].shader = ShaderSwaps.Swap(materials[j].shader, true);

						materials[j].SetTexture("_DissolveTex", ShaderSwaps.DissolveTex);
						materials[j].SetColor("_DissolveGlowCol", ShaderSwaps.DissolveCol);
						materials[j].SetFloat("_DissolveAmount", 0.0f);
					}
					else
					{
						materials[j].shader = ShaderSwaps.Swap(materials[j].shader, false);
					}
				}
				
				// Shadow casting is switched on in both directions, whether enabling or restoring.
				renderer.castShadows = true;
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
					renderer.materials[j].SetFloat("_DissolveAmount", m_fValue);
				}
			}
		}
	}
#endregion
}
