using UnityEngine;

// This class is used when the UI Root is a letterbox
// It scales the corresponding background UI-root to match the target UI-root
[ExecuteInEditMode]
public class FrontEndWeaponDetailsFloorAnchor : MonoBehaviour
{
    public UIRoot m_UIRoot;
    public UIRoot m_UIBGRoot;

    public float m_XAnchor;
    public float m_YAnchor;

    /// <summary>
    /// -1 never equals a real height, so the first Update recalculates.
    /// </summary>
    private int m_iUIHeight = -1;

    void Start()
    {
        Recalc();
    }

    void Update()

    {
        if (m_UIRoot.activeHeight != m_iUIHeight)
        {
            Recalc();
        }
    }

    private void Recalc()
    {
        // Only x is scaled, e.g. 720 / 640 gives 1.125.
        float fScale = (float)m_UIRoot.activeHeight / (float)m_UIBGRoot.activeHeight;
        m_iUIHeight = m_UIRoot.activeHeight;
        Vector3 scale = transform.localScale;
        scale.x = fScale;
        transform.localScale = scale;
    }
}
