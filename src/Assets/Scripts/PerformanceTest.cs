/*
 * UI click handlers for a performance test scene. Each handler cycles one rendering or scene
 * setting and writes its current value into a label. Each toggler applies its starting value in
 * Start so the scene matches the label, then OnClick advances the state, applies it and refreshes
 * the label. Some change global engine settings such as fog, frame rate, LOD and shader LOD;
 * others switch GameObjects, a light's shadows or an image effect. Two broadcast to every Animator
 * or PTRagdollToggler found in the scene. A last component gives each Animator a random playback
 * speed.
 */
using UnityEngine;

/// <summary>
/// Sets the Bite flag on every Animator in the scene; the flag starts cleared.
/// </summary>
public class PerformanceTestButton_BiteToggler : MonoBehaviour
{
    public UILabel              Label;
    public string               Name;
    private bool                m_bActive;

    void Start ()
    {
        UpdateState();
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void OnClick()
    {
        // toggle the state

        m_bActive = !m_bActive;
        UpdateState();
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void UpdateState ()
    {
        // The scene is searched again on each call, so Animators created after a click keep their
        // old Bite value until the next click.
        Animator[] anims = FindObjectsOfType(typeof(Animator)) as Animator[];
        foreach (Animator anim in anims)
        {
            anim.SetBool("Bite", m_bActive);
        }
    }
}

/// <summary>
/// Shows or hides three groups of extra objects together; all of them start shown.
/// </summary>
public class PerformanceTestButton_ExtraZombieToggler : MonoBehaviour
{
    public GameObject           ExtraLoSpecObjs;
    public GameObject           ExtraHiSpecObjs;
    public GameObject           ExtraLegacyObjs;
    public UILabel              Label;
    public string               Name;
    private bool                m_bActive = true;

    void Start ()
    {
        ExtraLoSpecObjs.SetActive(m_bActive);
        ExtraHiSpecObjs.SetActive(m_bActive);
        ExtraLegacyObjs.SetActive(m_bActive);
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void OnClick()
    {
        m_bActive = !m_bActive;
        ExtraLoSpecObjs.SetActive(m_bActive);
        ExtraHiSpecObjs.SetActive(m_bActive);
        ExtraLegacyObjs.SetActive(m_bActive);
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }
}

/// <summary>
/// Toggles a 30 fps cap; the label shows 30 when capped and a dash otherwise.
/// </summary>
public class PerformanceTestButton_FPSLimitToggler : MonoBehaviour
{
    public UILabel              Label;
    public string               Name;
    private bool                m_bEnable;

    void Start()
    {
        m_bEnable = false;
        Label.text = Name + (m_bEnable ? ": 30" : ": -");

        // Start always writes 0 here, so the uncapped dash on the label matches the setting.
        Application.targetFrameRate = 0;
    }

    void OnClick()
    {
        m_bEnable = !m_bEnable;

        Label.text = Name + (m_bEnable ? ": 30" : ": -");

        Application.targetFrameRate = m_bEnable ? 30 : 0;
    }
}

/// <summary>
/// Switches scene fog through RenderSettings; fog starts off.
/// </summary>
public class PerformanceTestButton_FogToggler : MonoBehaviour
{
    public UILabel              Label;
    public string               Name;
    private bool                m_bActive;

    void Start()
    {
        m_bActive = false;
        RenderSettings.fog = m_bActive;
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void OnClick()
    {
        // toggle the state

        m_bActive = !m_bActive;
        RenderSettings.fog = m_bActive;
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }
}

public class PerformanceTestButton_LODSwitcher : MonoBehaviour
{
    public UILabel              Label;
    private int                 m_iLOD;

    void Start ()
    {
        SetLODs();
    }

    void OnClick()
    {
        m_iLOD++;
        // Cycles 0, 1, 2, then back to 0.
        if (m_iLOD > 2)
        {
            m_iLOD = 0;
        }

        SetLODs();
    }

    void SetLODs()
    {
        // Each branch keeps lodBias at 1 and sets maximumLODLevel to m_iLOD, so at level 2 the
        // LOD0 and LOD1 meshes are never used.
        if (m_iLOD == 0)
        {
            QualitySettings.lodBias = 1f;
            QualitySettings.maximumLODLevel = 0;
        }

        if (m_iLOD == 1)
        {
            QualitySettings.lodBias = 1f;
            QualitySettings.maximumLODLevel = 1;
        }

        if (m_iLOD == 2)
        {
            QualitySettings.lodBias = 1f;
            QualitySettings.maximumLODLevel = 2;
        }

        Label.text = "LOD: " + m_iLOD.ToString();
    }
}

/// <summary>
/// m_iState picks exactly one of three object sets: 0 hi spec, 1 lo spec, 2 legacy, starting at 0.
/// </summary>
public class PerformanceTestButton_LoSpecToggler : MonoBehaviour
{
    public GameObject           HiSpecObjs;
    public GameObject           LoSpecObjs;
    public GameObject           LegacyObjs;
    public UILabel              Label;
    public string               Name;
    private int m_iState;

    void Start ()
    {
        LoSpecObjs.SetActive(m_iState == 1);
        HiSpecObjs.SetActive(m_iState == 0);
        LegacyObjs.SetActive(m_iState == 2);
        Label.text  = Name + ": " + m_iState.ToString();
    }

    void OnClick()
    {
        // Wraps after 2, so four clicks from the start lead back to state 1.
        m_iState++;
        if (m_iState > 2)
        {
            m_iState = 0;
        }
        LoSpecObjs.SetActive(m_iState == 1);
        HiSpecObjs.SetActive(m_iState == 0);
        LegacyObjs.SetActive(m_iState == 2);
        Label.text  = Name + ": " + m_iState.ToString();
    }
}

/// <summary>
/// Enables or disables a NightVisionEffect component; it starts disabled.
/// </summary>
public class PerformanceTestButton_NightVToggler : MonoBehaviour
{
    public NightVisionEffect    Effect;
    public UILabel              Label;
    public string               Name;
    private bool                m_bActive;

    void Start()
    {
        m_bActive = false;
        Effect.enabled = m_bActive;
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void OnClick ()
    {
        // toggle the state

        m_bActive = !m_bActive;
        Effect.enabled = m_bActive;
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }
}

public class PerformanceTestButton_ObjToggler : MonoBehaviour
{
    public GameObject           ObjToToggle;
    public UILabel              Label;
    public string               Name;
    private bool                m_bActive = true;

    void Start()
    {
        // Start forces the object active, even if the scene saved it inactive, so the label's
        // initial 1 is true.
        m_bActive = true;
        ObjToToggle.SetActive(m_bActive);
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void OnClick ()
    {
        // toggle the state

        m_bActive = !m_bActive;
        ObjToToggle.SetActive(m_bActive);
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }
}

public class PerformanceTestButton_RagDollToggler : MonoBehaviour
{
    public UILabel Label;
    public string Name;
    private bool m_bActive;

    void Start()
    {
        UpdateState();
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void OnClick()
    {
        // toggle the state

        m_bActive = !m_bActive;
        UpdateState();
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void UpdateState()
    {
        // Like the Bite toggler, this reaches only the PTRagdollToggler objects present at the
        // moment of the call.
        PTRagdollToggler[] anims = FindObjectsOfType(typeof(PTRagdollToggler)) as PTRagdollToggler[];
        foreach (PTRagdollToggler anim in anims)
        {
            anim.SetRagdoll(m_bActive);
        }
    }
}

/// <summary>
/// Cycles four scene render sizes: full, two thirds, half and quarter of the screen.
/// </summary>
public class PerformanceTestButton_ResToggler : MonoBehaviour
{
    public UILabel Label;
    private int m_iSetting;
    public LowResCamera LRC;

    void Start ()
    {
        PerformanceManager.GetInstance().SetLowResSceneRender(Screen.width, Screen.height, false);
        LRC.Init();
        Label.text  = "Full Res";
    }

    void OnClick()
    {
        m_iSetting++;
        if (m_iSetting > 3)
        {
            m_iSetting = 0;
        }

        if (m_iSetting == 0)
        {
            // The third argument is false only at full resolution; LRC.Init follows every
            // SetLowResSceneRender call, both here and in Start.
            PerformanceManager.GetInstance().SetLowResSceneRender(Screen.width, Screen.height, false);
            LRC.Init();
            Label.text = "Full Res";
        }

        if (m_iSetting == 1)
        {
            // Dividing before multiplying rounds down: 1920x1080 gives 640*2 by 360*2, that is
            // 1280x720, and a width of 1000 gives 333*2 = 666.
            int w = (Screen.width / 3) * 2;
            int h = (Screen.height / 3) * 2;
            PerformanceManager.GetInstance().SetLowResSceneRender(w, h, true);
            LRC.Init();
            Label.text = "2/3rd Res";
        }

        if (m_iSetting == 2)
        {
            PerformanceManager.GetInstance().SetLowResSceneRender (Screen.width / 2, Screen.height / 2, true);
            LRC.Init();
            Label.text  = "Half Res";
        }

        if (m_iSetting == 3)
        {
            // For a 1920x1080 screen this is 480x270; integer division drops any remainder.
            PerformanceManager.GetInstance().SetLowResSceneRender (Screen.width / 4, Screen.height / 4, true);
            LRC.Init();
            Label.text  = "Quart Res";
        }
    }
}

/// <summary>
/// Switches the global shader LOD between 1000 (HI) and 100 (LO).
/// </summary>
public class PerformanceTestButton_ShaderToggler : MonoBehaviour
{
    public UILabel              Label;
    public string               Name;
    private bool                m_bHi = true;

    void Start ()
    {
        m_bHi = true;
        Label.text = Name + (m_bHi ? ": HI" : ": LO");
        Shader.globalMaximumLOD = 1000;
    }

    void  OnClick ()
    {
        // toggle the state

        m_bHi = !m_bHi;
        Label.text = Name + (m_bHi ? ": HI" : ": LO");
        // With LO, any shader or subshader whose LOD is above 100 is skipped.
        Shader.globalMaximumLOD = m_bHi ? 1000 : 100;
        }
}

/// <summary>
/// On gives the light hard shadows and off removes them; soft shadows are never selected.
/// </summary>
public class PerformanceTestButton_ShadowToggler : MonoBehaviour
{
    public Light                LightToToggle;
    public UILabel              Label;
    public string               Name;
    private bool                m_bActive = true;

    void Start ()
    {
        m_bActive = true;
        LightToToggle.shadows = m_bActive ? LightShadows.Hard : LightShadows.None;
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void OnClick ()
    {
        // toggle the state

        m_bActive = !m_bActive;
        LightToToggle.shadows = m_bActive ? LightShadows.Hard : LightShadows.None;
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }
}

/// <summary>
/// The skinned and unskinned sets are always opposite, so exactly one of them is shown.
/// </summary>
public class PerformanceTestButton_SkinnedToggler : MonoBehaviour
{
    public GameObject           SkinnedObjs;
    public GameObject           UnskinnedObjs;
    public UILabel              Label;
    public string               Name;
    private bool                m_bActive = true;

    void Start ()
    {
        m_bActive = true;
        SkinnedObjs.SetActive(m_bActive);
        UnskinnedObjs.SetActive(!m_bActive);
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void OnClick ()
    {
        // toggle the state

        m_bActive = !m_bActive;
        SkinnedObjs.SetActive(m_bActive);
        UnskinnedObjs.SetActive(!m_bActive);
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }
}

/// <summary>
/// Same either-or switch as the skinned toggler, this time between the T4M objects and the simple
/// ones.
/// </summary>
public class PerformanceTestButton_T4MToggler : MonoBehaviour
{
    public GameObject           T4MObjs;
    public GameObject           SimpleObjs;
    public UILabel              Label;
    public string               Name;
    private bool                m_bActive = true;

    void Start ()
    {
        m_bActive = true;
        T4MObjs.SetActive(m_bActive);
        SimpleObjs.SetActive(!m_bActive);
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }

    void OnClick ()
    {
        // toggle the state

        m_bActive = !m_bActive;
        T4MObjs.SetActive(m_bActive);
        SimpleObjs.SetActive(!m_bActive);
        Label.text = Name + (m_bActive ? ": 1" : ": 0");
    }
}

public class PerformanceTest_AnimSpeedModifier : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
        Animator anim = GetComponent<Animator>();
        // Each Animator gets its own speed from 0.8 to 1.2, so copies playing the same animation
        // do not stay in lockstep.
        anim.speed = Random.Range(0.8f, 1.2f);
    }
}
