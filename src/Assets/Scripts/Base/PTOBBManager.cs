/*
 * On start it clears its download and restart flags, then starts a coroutine that loads BootScene
 * and yields once; the two button handlers only set those flags.
 */
using UnityEngine;

public class PTOBBManager : MonoBehaviour
{
    public GameObject m_LoadingOBBScreen;
    public GameObject m_PromptOBBScreen;
    public GameObject m_PromptRestartScreen;

    private bool m_startOBBDownload;
    private bool m_restartApp;
    private bool m_hasAttemptedDownload;

    void OnApplicationPause(bool bPaused)
    {
        if (!bPaused)
        {
        }
    }
    
    // Use this for initialization
    void Start()
    {
        m_startOBBDownload = false;
        m_restartApp = false;
        m_hasAttemptedDownload = false;

        // The coroutine is started by its name as a string, so renaming InitAndroidLoadSequence
        // breaks this call at run time without a compile error.
        StartCoroutine("InitAndroidLoadSequence");
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnDownloadObbButtonClicked()
    {
        m_startOBBDownload = true;
    }

    public void OnPromptRestartOBBButtonClicked()
    {
        m_restartApp = true;
    }

	private System.Collections.IEnumerator InitAndroidLoadSequence() {
        Application.LoadLevel("BootScene");

        yield return (true);
    }
}
