/*
 * Sets the attached UIPanel fully transparent on Awake, when one exists.
 */
using UnityEngine;

public class ZeroPanelAlpha : MonoBehaviour {
	void Awake()
	{
		UIPanel pPanel = GetComponent<UIPanel>();
		if(pPanel != null)
		{
			pPanel.alpha= 0.0f;
		}
	}
}
