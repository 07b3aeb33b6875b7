using UnityEngine;

/// <summary>
/// Runs the boot: it lives in the boot scene under "[Booter]" with the splash screen, keeps the splash up
/// for a moment, loads the front end, and stays active until the front end has rendered its first frame.
/// </summary>
public class BootManager : MonoBehaviour
{
	public float m_fMinSplashTime = 2.0f;

	static BootManager s_Instance = null;

	float m_fTimer = 0.0f;
	bool m_bFrontEndRequested = false;
	bool m_bFrontEndRendered = false;

	public static void Log(string strString = "")
	{
		Debug.Log("BootManager: " + strString);
	}

	public static bool IsActive()
	{
		return s_Instance != null;
	}

	public static void FrontEndRenderHasOccurred()
	{
		if (s_Instance != null && s_Instance.m_bFrontEndRequested)
		{
			s_Instance.m_bFrontEndRendered = true;
		}
	}

	void Awake()
	{
		s_Instance = this;
		DontDestroyOnLoad(gameObject);
		Log("boot started");
	}

	// data files that the game reads from the persistent data path, copied there from Resources
	static readonly string[] s_DataFiles = { "SignEverydayData.xml", "LuckDrawData.xml", "LivenessData.xml", "ModPriceData.xml" };

	void Start()
	{
		GameData.GetInstance();
		Log("game data loaded");
		foreach (string strFile in s_DataFiles)
		{
			FileUtility.SaveFileToPersistentDataPath(strFile, strFile);
		}
	}

	void Update()
	{
		m_fTimer += Time.deltaTime;
		if (!m_bFrontEndRequested && m_fTimer >= m_fMinSplashTime)
		{
			m_bFrontEndRequested = true;
			Log("loading " + Globals.SCENE_FRONT_END);
			Application.LoadLevel(Globals.SCENE_FRONT_END);
		}
		else if (m_bFrontEndRendered)
		{
			Log("boot done");
			s_Instance = null;
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}
}
