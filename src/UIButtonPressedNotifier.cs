/*
 * On click, reports this button's configured screen and button names to the UI screen manager.
 */
using UnityEngine;

public class UIButtonPressedNotifier : MonoBehaviour
{
    public string m_UIScreenName = "Unnamed Screen";
    public string m_ButtonName = "Unnamed Button";
    void OnClick()
    {
        DebugUtil.Assert(UIScreenManager.GetInstance() != null, "No UIScreenManager found!");
        UIScreenManager.GetInstance().ButtonPressed(m_UIScreenName, m_ButtonName);
    }
}
