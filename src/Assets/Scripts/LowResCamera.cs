using UnityEngine;

/// <summary>
///  Renders the scene at a lower resolution (as set in PerformanceManager.SetLowResSceneRender) and scales it up to
///  the screen. Sits on a camera: a child camera renders the scene into a small render texture, and this camera,
///  which then renders nothing itself, copies that texture to the screen.
/// </summary>
public class LowResCamera : MonoBehaviour
{
	private Camera			m_DisplayCamera;
	private Camera			m_SceneCamera;
	private RenderTexture	m_RenderTexture;
	private int				m_iRenderWidth;
	private int				m_iRenderHeight;
	private int				m_iSceneCullingMask;
	private bool			m_bLowRes = false;
	private bool			m_bInitialised = false;

	void Start()
	{
		// Init may already have been called from outside; calling it again applies changed
		// settings.
		if (!m_bInitialised)
		{
			Init();
		}
	}

	// Reads the low-res setting from PerformanceManager and switches low-res rendering on or off to match
	public void Init()
	{
		m_bInitialised = true;

		m_DisplayCamera = GetComponent<Camera>();
		DebugUtil.Assert(m_DisplayCamera != null, "LowResCamera.Init() - needs a Camera on '" + gameObject.name + "'");
		if (m_DisplayCamera == null)
		{
			return;
		}

		int iW;
		int iH;
		bool bLowRes = PerformanceManager.GetInstance().GetLowResSceneRender(out iW, out iH);

		// A zero or negative size turns low-res off.
		if (bLowRes && iW > 0 && iH > 0)
		{
			EnableLowRes(iW, iH);
		}
		else
		{
			DisableLowRes();
		}
	}

	// The camera that draws the scene: the low-res one when it is in use, else this object's own camera
	public Camera GetActiveCamera()
	{
		if (m_bLowRes && m_SceneCamera != null)
		{
			return m_SceneCamera;
		}

		return GetComponent<Camera>();
	}

	private void EnableLowRes(int iW, int iH)
	{
		if (!m_bLowRes)
		{
			// Saved only when switching on: while low-res is on, the display mask is 0, so saving
			// again would lose the real mask.
			m_iSceneCullingMask = m_DisplayCamera.cullingMask;
		}

		// The texture is reused unless the size changes.
		if (m_RenderTexture == null || m_iRenderWidth != iW || m_iRenderHeight != iH)
		{
			ReleaseRenderTexture();
			m_RenderTexture = new RenderTexture(iW, iH, 24, RenderTextureFormat.Default);
			m_iRenderWidth = iW;
			m_iRenderHeight = iH;
		}

		if (m_SceneCamera == null)
		{
			GameObject sceneCameraObj = new GameObject("[LowResCamera Scene]");
			sceneCameraObj.transform.parent = transform;
			sceneCameraObj.transform.localPosition = Vector3.zero;
			sceneCameraObj.transform.localRotation = Quaternion.identity;
			sceneCameraObj.transform.localScale = Vector3.one;
			m_SceneCamera = sceneCameraObj.AddComponent<Camera>();
		}

		m_bLowRes = true;
		SyncSceneCamera();
		m_SceneCamera.enabled = true;
		// The display camera draws no objects; OnRenderImage swaps in the render texture.
		m_DisplayCamera.cullingMask = 0;
	}

	private void DisableLowRes()
	{
		if (m_bLowRes)
		{
			m_DisplayCamera.cullingMask = m_iSceneCullingMask;
		}
		m_bLowRes = false;

		if (m_SceneCamera != null)
		{
			m_SceneCamera.targetTexture = null;
			m_SceneCamera.enabled = false;
		}

		ReleaseRenderTexture();
	}

	// The scene camera follows this camera's field of view, clip planes etc., but draws what this camera would have
	// drawn into the render texture
	private void SyncSceneCamera()
	{
		// CopyFrom also copies the mask, target, rect and depth, so these are set again
		// afterwards. One less depth makes the scene camera render before the display camera.
		m_SceneCamera.CopyFrom(m_DisplayCamera);
		m_SceneCamera.cullingMask = m_iSceneCullingMask;
		m_SceneCamera.targetTexture = m_RenderTexture;
		m_SceneCamera.rect = new Rect(0, 0, 1, 1);
		m_SceneCamera.depth = m_DisplayCamera.depth - 1;
	}

	private void ReleaseRenderTexture()
	{
		if (m_RenderTexture != null)
		{
			Destroy(m_RenderTexture);
			m_RenderTexture = null;
		}
		// Zero size forces a new texture on the next EnableLowRes.
		m_iRenderWidth = 0;
		m_iRenderHeight = 0;
	}

	void LateUpdate()
	{
		if (m_bLowRes && m_SceneCamera != null)
		{
			// Synced every frame, so changes to the display camera carry over.
			SyncSceneCamera();
		}
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (m_bLowRes && m_RenderTexture != null)
		{
			Graphics.Blit(m_RenderTexture, destination);
		}
		else
		{
			Graphics.Blit(source, destination);
		}
	}

	void OnDestroy()
	{
		ReleaseRenderTexture();
	}
}
