/*
 * On allocation from its pool, looks up a replacement texture by the pool prefab's name and
 * m_IDString. If one is found, it becomes the main texture on every material whose name contains
 * m_SrcMaterial's name, on direct children's renderers.
 */
using UnityEngine;

public class PTTextureSwapper: PTPoolable
{
	public Material m_SrcMaterial;
	public string m_IDString = string.Empty;
	
	protected Texture m_SelectedTex;
	
	override public void OnAllocFromPool()
	{
		string name = GetPool().GetPrefab().name;
		m_SelectedTex = SpawnablePrefabManager.GetInstance().GetTextureSwap(name, m_IDString);
		
		if (m_SelectedTex != null)
		{
			Swap();
		}
	}
	
	protected void Swap()
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			GameObject childObj = child.gameObject;
			if (childObj.renderer != null)
			{
				SwapSingleRenderable(childObj.renderer);
			}
		}
	}
	
	protected void SwapSingleRenderable(Renderer r)
	{
		bool bSwapped = false;
		// r.materials yields per-renderer material instances, which are assigned back only when at
		// least one matched.
		Material[] mats = r.materials;
		for (int i = 0; i < mats.Length; ++i)
		{
			if (mats[i].name.Contains(m_SrcMaterial.name))
			{
	  			mats[i].mainTexture = m_SelectedTex;
				bSwapped = true;
			}
		}
		
		if (bSwapped)
		{
			r.materials = mats;
		}
	}
	
	/// <summary>
	/// Unlike Swap, this also covers obj's own renderer.
	/// </summary>
	public void SwapGibTextures(GameObject obj)
	{
		if (obj.renderer != null)
		{
			SwapSingleRenderable(obj.renderer);
		}
		
		for (int i = 0; i < obj.transform.childCount; ++i)
		{
			Transform child = obj.transform.GetChild(i);
			GameObject childObj = child.gameObject;
			
			if (childObj.renderer != null)
			{
				SwapSingleRenderable(childObj.renderer);
			}
		}
	}
}
