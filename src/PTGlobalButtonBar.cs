/*
 * Runs a single global button bar that slides in and out with its tweeners and can block input
 * during screen transitions. The instance registers itself in Awake and is reached through
 * GetInstance. A screen hands its bar content to SetContent. DisableControls then enables a
 * blocking collider and tweens that content out, and EnableControls reverses both.
 */
using UnityEngine;

public class PTGlobalButtonBar : MonoBehaviour
{
    protected static PTGlobalButtonBar s_Instance = null;
	
	public GameObject m_RootObject;

    public GameObject m_ButtonDisablingCollider; 	// Collider that gets enabled to disable the buttons when transitioning screens.

    public UITweener[] m_Tweeners;

    protected GameObject m_BarContent;

    void Awake()
    {
        // Only one bar may exist; a second Awake fails the assert and would then replace the
        // instance.
        DebugUtil.Assert(s_Instance == null, "GlobalButtonBar already loaded!");

        s_Instance = this;
    }

    void Update()
    {
    }

    public static PTGlobalButtonBar GetInstance()
    {
        return s_Instance;
    }
	
	public Transform GetRootTransform() {
		return m_RootObject.transform;
	}

    public void Show(bool bImmediate = false)
	{
        m_RootObject.SetActive(true);

        foreach(UITweener tween in m_Tweeners)
        {
			tween.gameObject.SetActive(true);
            tween.Play(true);
            // Skip jumps the tween to its end so the bar appears without animating.
            if(bImmediate)
                tween.Skip();
        }
    }

    public void Hide(bool bImmediate = false)
	{
        foreach(UITweener tween in m_Tweeners)
        {
            // Immediate hiding plays forward then resets each tween to its start and deactivates
            // its object. It also drops the content reference, so later Disable/EnableControls
            // tween nothing until SetContent is called again.
            if (bImmediate)
			{
                tween.Play(true);
                tween.Reset();
                tween.gameObject.SetActive(false);
                m_BarContent = null;
            }
            else
                tween.Play(false);
        }
    }

    public void SetContent(GameObject content)
    {
        m_BarContent = content;
    }
	
	public void DisableControls() 
	{
		m_ButtonDisablingCollider.SetActive(true);
        TweenContent(false);
	}

    public void EnableControls()
	{
		m_ButtonDisablingCollider.SetActive(false);
        TweenContent(true);
    }
	
	private void TweenContent(bool bVisible)
	{
        if(m_BarContent != null)
        {
            // Only tweeners on the content object itself are played, not those on its children.
            UITweener[] tweens = m_BarContent.GetComponents<UITweener>();

            foreach(UITweener tween in tweens)
                tween.Play(bVisible);
        }
	}
}
