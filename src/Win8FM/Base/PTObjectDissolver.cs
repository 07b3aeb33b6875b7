/*
 * Dissolves an object and its direct children. Begin swaps every material on their renderers to a
 * dissolve shader through ShaderSwaps. After Delay seconds Update raises _DissolveAmount from 0
 * toward 1 at Speed per second. When the amount reaches 1 and DestroyOnCompletion is set, the
 * object goes back to the pool, and OnReturnToPool's Reset puts the original shaders back.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTObjectDissolver : PTPoolable
{
    public PTCharacterDissolverShaders ShaderSwaps;
    public float Speed = 0.4f;
    public float Delay = 2.0f;
    public bool DestroyOnCompletion = true;

    protected bool m_bActive = false;
    protected float m_fValue = 0.0f;
    protected float m_fDelay = 0.0f;

    protected List<Material> m_Materials = new List<Material>();

    /// <summary>
    /// Runs the allocation hook for objects placed directly in a scene rather than taken from the
    /// pool.
    /// </summary>
    void Start()
    {
        OnAllocFromPool();

        m_fValue = 0.0f;
        m_fDelay = Delay;
    }

    public override void OnReturnToPool()
    {
        Reset();
    }

    public void Reset()
    {
        // Shaders are swapped back only if Begin had swapped them.
        if(m_bActive)
        {
            SetUpMaterials(false);
        }

        m_bActive = false;
        m_fValue = 0.0f;
        m_Materials.Clear();
    }

    void Update()
    {
        if(m_bActive)
        {
            if(m_fDelay > 0.0f)
            {
                m_fDelay -= Time.deltaTime;
                return;
            }

            // With the defaults (Delay 2, Speed 0.4) the dissolve finishes 2 s + 2.5 s = 4.5 s
            // after Begin.
            m_fValue += (Time.deltaTime * Speed);

            UpdateMaterials();

            if(DestroyOnCompletion && IsFinished())
            {
                PTPoolManager.ReturnToPool(gameObject);
            }
        }
    }

    public void Begin()
    {
        m_bActive = true;
        m_fValue = 0.0f;
        m_fDelay = Delay;

        SetUpMaterials(true);
    }

    public bool IsActive()
    {
        return m_bActive;
    }
    
    public bool IsFinished()
    {
        return m_fValue >= 1.0f;
    }
    
    protected void SetUpMaterials(bool bEnableDissolveShader)
    {
        // The index starts at -1 so the object's own renderer is handled before its direct
        // children.
        for(int iChild = -1; iChild < transform.childCount; iChild++)
        {
            GameObject childGO = iChild < 0 ? gameObject : transform.GetChild(iChild).gameObject;
            Renderer renderer = childGO.renderer;
            if(renderer != null)
            {
                Material[] mats = renderer.materials;
                for(int i = 0; i < mats.Length; i++)
                {
                    if(bEnableDissolveShader)
                    {
                        mats[i].shader = ShaderSwaps.Swap(mats[i].shader, true);
                        mats[i].SetTexture("_DissolveTex", ShaderSwaps.DissolveTex);
                        mats[i].SetColor("_DissolveGlowCol", ShaderSwaps.DissolveCol);
                        mats[i].SetFloat("_DissolveAmount", 0.0f);
                    }
                    else                   
                    {
                        mats[i].shader = ShaderSwaps.Swap(mats[i].shader, false);
                    }
                }
                // The modified array has to be assigned back for the shader changes to apply.
                renderer.materials = mats;
            }
        }       
    }
    
    protected void UpdateMaterials()
    {
        for(int iChild = -1; iChild < transform.childCount; iChild++)
        {
            GameObject childGO = iChild < 0 ? gameObject : transform.GetChild(iChild).gameObject;
            Renderer renderer = childGO.GetComponent<Renderer>();
            if(renderer != null)
            {
                for(int i = 0; i < renderer.materials.Length; i++)
                {
                    renderer.materials[i].SetFloat("_DissolveAmount", m_fValue);
                }
            }
        }        
    }
}
