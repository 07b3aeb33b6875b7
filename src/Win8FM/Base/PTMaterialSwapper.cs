/*
 * Re-skins a pooled object by replacing materials on its direct child renderers. On allocation it
 * can pick a random target material and swap in every material whose name contains the current
 * source material's name. The chosen target then becomes the new source, so the next swap finds
 * the material now in use.
 */
using UnityEngine;

public class PTMaterialSwapper : PTPoolable
{
    public Material m_SrcMaterial;
    public Material[] m_TargetMaterials;
    public bool m_RandomizeOnStart;
    public string m_IDString = string.Empty;

    /// <summary>
    /// -1 means no target chosen, so both Swap and the source update skip.
    /// </summary>
    protected int m_iCurrentSelection = -1;

    public override void OnAllocFromPool()
    {
        if(m_RandomizeOnStart && m_TargetMaterials.Length > 0)
        {
            m_iCurrentSelection = UnityEngine.Random.Range(0, m_TargetMaterials.Length);
            Swap();            
        }
        // Making the applied target the new source lets later swaps match it by name, since
        // renderer material copies carry the original name plus a suffix.
        if(m_iCurrentSelection >= 0 && m_iCurrentSelection < m_TargetMaterials.Length)
        {
            m_SrcMaterial = m_TargetMaterials[m_iCurrentSelection];
        }
    }

    protected void Swap()
    {
        if(m_iCurrentSelection >= 0 && m_iCurrentSelection < m_TargetMaterials.Length)
        {
            // Only direct children are visited; the object's own renderer and deeper descendants
            // are left alone.
            for(int iChild = 0; iChild < transform.childCount; iChild++)
            {
                GameObject childGO = transform.GetChild(iChild).gameObject;
                if(childGO.renderer != null)
                {
                    SwapSingleRenderable(childGO.renderer);
                }
            }
        }
    }

    protected void SwapSingleRenderable(Renderer r)
    {
        bool bSwap = false;
        var mats = r.materials;
        for(int i = 0; i < mats.Length; i++)
        {
            if(mats[i].name.Contains(m_SrcMaterial.name))
            {
                mats[i] = m_TargetMaterials[m_iCurrentSelection];
                bSwap = true;
            }
        }

        if(bSwap)
        {
            // renderer.materials returns a copy of the array, so changes only take effect when the
            // array is assigned back, and that is done only if something matched.
            r.materials = mats;
        }
    }
}
