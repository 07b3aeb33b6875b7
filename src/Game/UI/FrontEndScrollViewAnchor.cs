using UnityEngine;

[ExecuteInEditMode]
public class FrontEndScrollViewAnchor : MonoBehaviour
{
    public UIRoot m_UIRoot;

    public float m_Margin = 2.0f;
    public float m_fYMargin = 90.0f;

    private Transform m_parent;
    private int m_ScreenWidth;
    private int m_ScreenHeight;

    public bool m_bResizeY = false;

    protected bool m_bForceRecalc = false;

    protected UIGrid m_Grid = null;

    public void ForceRecalc()
    {
        // Runs Update immediately, so the clip range is recalculated now rather than on the next
        // frame.
        m_bForceRecalc = true;
        Update();
    }

    void Start()
    {
        Recalc();
    }

    void Update()
    {
        // Recalc when the screen size or parent differ from the values cached at the end of
        // Recalc, or when forced.
        if (ScreenResizeManager.width != m_ScreenWidth || ScreenResizeManager.height != m_ScreenHeight || transform.parent != m_parent || m_bForceRecalc)
        {
            Recalc();
            m_bForceRecalc = false;
        }
    }

    public void Recalc()
    {
        if (m_UIRoot != null)
        {
            // Calculate the width of the display, based on the UI-root height
            // and the apsect ratio of the screen    

            float fLetterBoxPercentage = m_UIRoot.activeHeight;

            // E.g. an active height of 640 on a 1920x1080 screen gives 640 * 1920 / 1080 ≈ 1137.8.
            float activeWidth = fLetterBoxPercentage * ((float)ScreenResizeManager.width / ScreenResizeManager.height);

            UIPanel panel = transform.GetComponent<UIPanel>();
            if (panel != null)
            {
                Vector4 clip = panel.clipRange;

                // Put the editor value into the panel range minus variable margin for inner sizes
                int iTargetSize = (int)(activeWidth - m_Margin * 2);

                // Find the grid in the parent, if we haven't got one
                if (m_Grid == null)
                {
                    // Searches direct children only; the first UIGrid found is kept and never
                    // looked up again.
                    for (int i = 0; i < transform.childCount; ++i)
                    {
                        if (m_Grid == null)
                            m_Grid = transform.GetChild(i).GetComponent<UIGrid>();
                    }
                }

                // if there's a grid in the scrollview
                if (m_Grid != null)
                {
                    Bounds gridBounds = NGUIMath.CalculateRelativeWidgetBounds(m_Grid.transform, false);
                    // Extents are half-sizes, so this is the full grid width, truncated.
                    int iGridSize = (int)(gridBounds.extents.x * 2.0f);

                    // if the grid is smaller than the display, fit the panel to the grid
                    if (iGridSize < activeWidth)
                        iTargetSize = iGridSize;
                }

				if (m_bResizeY)
				{
	                float fActualHeight = m_UIRoot.manualHeight;
	                clip.w = fActualHeight - m_fYMargin * 2;
				}
                // Adjust the panel for width and y-size
                clip.z = iTargetSize;
                panel.clipRange = clip;
            }

            m_ScreenWidth = ScreenResizeManager.width;
            m_ScreenHeight = ScreenResizeManager.height;
            m_parent = transform.parent;
        }
    }
}
