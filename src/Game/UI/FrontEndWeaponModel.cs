using UnityEngine;

public class FrontEndWeaponModel
{
    private GameObject m_ModelInstance = null;
    private GunModel m_GunModel = null;

    /// <summary>
    /// Spawns and sets up the model but leaves it unparented until SetActive; the prefab must carry
    /// a GunModel on its root.
    /// </summary>
    public FrontEndWeaponModel(WeaponManagerWeapon wmw)
    {
        // Spawn the weapon model into the scene, disable its animations, and destroy its collider
        m_ModelInstance = GameObject.Instantiate(wmw.m_ModelPrefab) as GameObject; ;
        m_ModelInstance.name = "FrontEndWeapon '" + wmw.m_strPrefabName + "'";
        if (m_ModelInstance.animation)
            m_ModelInstance.animation.enabled = false;

        // Put the correct layer on
        int iLayer = LayerMask.NameToLayer("FrontEndWeaponScene");
        SetLayerRecursively(m_ModelInstance.transform, iLayer);

        // Acquire the GunModel
        m_GunModel = m_ModelInstance.GetComponent<GunModel>();
        DebugUtil.Assert(m_GunModel != null, "Gun model root doesn't have GunModel script!");

        m_GunModel.ApplyFrontEndMaterials();
    }

    public void SetActive(GameObject parent)
    {
        // With no parent the model keeps its current parent and is only shown.
        if (parent)
        {
            // Parent to a frontend widget
            SceneUtil.ParentPreservingLocalTransform(m_ModelInstance, parent.transform);
        }

        m_ModelInstance.SetActive(true);
    }

    public void SetInactive()
    {
        // Hidden first, then returned under the weapon manager's root node.
        m_ModelInstance.SetActive(false);
        SceneUtil.ParentPreservingLocalTransform(m_ModelInstance, WeaponManager.GetInstance().GetRootNode().transform);
    }

    private void SetLayerRecursively(Transform trans, int iLayer)
    {
        // Annoying, all nodes under and including the weapon root must be on the layer, or culling doesn't work
        trans.gameObject.layer = iLayer;
        // Recursion depth equals the hierarchy depth.
        for (int i = 0; i < trans.childCount; ++i)
            SetLayerRecursively(trans.GetChild(i), iLayer);
    }

    public GunModel GetGunModel()
    {
        return m_GunModel;
    }

    public GameObject GetRootNode()
    {
        return m_ModelInstance;
    }
}
