/*
 * Watches the screen size, also in the editor, and sets the UI root's manual height whenever the
 * size changes. Aspect ratios of 1.49 or wider get 640, and narrower screens get 768. Start calls
 * Update once so the height is applied right away.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FrontEndResizer : MonoBehaviour
{
	private UIRoot m_UIRoot = null;
	/// <summary>
	/// Starting at zero makes the first Update with a real screen size apply a height.
	/// </summary>
	private int m_iWidth = 0;
	private int m_iHeight = 0;
	
	// Use this for initialization
	void Start ()
	{
		m_UIRoot = GetComponent<UIRoot>();
		Update();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_UIRoot)
		{
			// resolution change...?
			if (Screen.width != m_iWidth || Screen.height != m_iHeight)
			{
				m_iWidth = Screen.width;
				m_iHeight = Screen.height;

				// For example, 1136×640 gives 1.775 and so 640, while 1024×768 gives 1.33 and so
				// 768.
				float aspect = (float)m_iWidth / m_iHeight;

                if (aspect >= 1.49f)
                {
                    m_UIRoot.manualHeight = 640;
                }
                else
                {
                    // fix for ipad1
                    m_UIRoot.manualHeight = 768;
                }
			}
		}
	}
}
