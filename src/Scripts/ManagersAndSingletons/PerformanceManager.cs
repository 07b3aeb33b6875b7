/*
 * Picks CPU and GPU performance levels for the device and turns them into Unity quality settings,
 * a frame rate, texture limits and a shader LOD. A lazily created singleton runs detection in its
 * constructor: a CPU level from the core count, texture limits from system memory, a GPU pass,
 * then a target frame rate from both levels, and the results are kept as recommended levels. A
 * level saved through GameData by OverrideAndroidQualityLevel replaces both levels when
 * SetMasterPerformanceSettings runs, and that method then applies the quality level, skin weights,
 * LOD and shader LOD. Texture limits are static and reach QualitySettings only through
 * SetTextureQualityForUI or SetTextureQualityFor3DAssets, while SetTargetFramerate applies the
 * frame rate and physics step.
 */
using System;
 using UnityEngine;
 
 
 public class PerformanceManager {
 
 	/////////////////////////////////////////////////////////////////////
 	#region private and protected members
 
 	public enum EPerformanceLevel
 	{	
 		/// <summary>
 		/// Values 0 to 4 double as Unity quality-level indices in SetMasterPerformanceSettings and
 		/// are compared with &lt; and &gt;=, so their order matters; Undefined (-1) sorts below all
 		/// of them.
 		/// </summary>
 		Undefined = -1,
 		Lowest = 0,
 		Low = 1,
 		Medium = 2,
 		High = 3,
 		Highest = 4,
 	};
 	
 	// Singleton reference to manager
 	private static PerformanceManager s_instance;
 	
 	// Performance members
 	protected EPerformanceLevel m_GPUPerfLevel = EPerformanceLevel.Undefined;
 	protected EPerformanceLevel m_CPUPerfLevel = EPerformanceLevel.Undefined;
 	/// <summary>
 	/// Copies of the detected levels, taken in AutoChooseAndroidQualityLevel;
 	/// OverrideAndroidQualityLevel compares a chosen level against them to pick 30 or 60 FPS.
 	/// </summary>
 	protected EPerformanceLevel m_CPURecommendedLevel = EPerformanceLevel.Undefined;
 	protected EPerformanceLevel m_GPURecommendedLevel = EPerformanceLevel.Undefined;
 	/// <summary>
 	/// Either 60 or 30 once detection or an override has run; SetTargetFramerate derives the fixed
 	/// physics step from it.
 	/// </summary>
 	protected int m_iTargetFPS = 60;
 	protected bool m_bLowResSceneRender = false;
 	protected bool m_bForceReloadOnRetry = false;
 	
 	/// <summary>
 	/// Written to Shader.globalMaximumLOD by ApplyShaderLOD; SetMasterPerformanceSettings sets it
 	/// to 100, 150 or 1000 from the GPU level.
 	/// </summary>
 	protected int m_iShaderLOD = 100;
 	protected float m_fFixedTimeStep = 1.0f / 60.0f;
 	/// <summary>
 	/// Low-res scene rendering is reported only when both this and m_bLowResSceneRender are true.
 	/// </summary>
 	protected bool m_bLowResSceneRenderEnable = true;
 	protected int m_iSceneRenderWidth = 128;
 	protected int m_iSceneRenderHeight = 128;
 	
 	/// <summary>
 	/// Values for QualitySettings.masterTextureLimit, where 0 is full resolution and each step
 	/// drops one mip level (1 is half size, 2 is quarter size); static, so shared by every
 	/// instance.
 	/// </summary>
 	protected static int s_iMasterTextureLimitUI = 0;
 	protected static int s_iMasterTextureLimit3DAssets = 0;
 	/// <summary>
 	/// Memory-based limits from CalculateAndroidTextureUsage, kept apart from the master limits
 	/// that an override rewrites.
 	/// </summary>
 	protected static int s_iRecommendedTextureLimitUI = 0;
 	protected static int s_iRecommendedTextureLimit3DAssets = 0;
 	
 	#endregion //private and protected members
 
 	/// <summary>
 	/// Bundles a CPU and GPU level, a target frame rate and the two texture limits; the constructor
 	/// copies each argument into the field of the same name.
 	/// </summary>
 	public class PerformanceSettings 
 	{
 		public EPerformanceLevel m_CPUPerfLevel;
 		public EPerformanceLevel m_GPUPerfLevel;
 		public int m_iTargetFPS;
 		public int s_iMasterTextureLimitUI;
 		public int s_iMasterTextureLimit3DAssets;
 		
 		public PerformanceSettings(EPerformanceLevel m_CPUPerfLevel, EPerformanceLevel m_GPUPerfLevel, int m_iTargetFPS, int s_iMasterTextureLimitUI, int s_iMasterTextureLimit3DAssets)
 		{
 			this.m_CPUPerfLevel = m_CPUPerfLevel;
 			this.m_GPUPerfLevel = m_GPUPerfLevel;
 			this.m_iTargetFPS = m_iTargetFPS;
 			this.s_iMasterTextureLimitUI = s_iMasterTextureLimitUI;
 			this.s_iMasterTextureLimit3DAssets = s_iMasterTextureLimit3DAssets;
 		}	
 	};
 	
 	/////////////////////////////////////////////////////////////////////
 	// just a few internal utility functions
 	private static string s_LogPrefix = "PerformanceManager";
 	public static void Log(string strString = "")
 	{
 		Debug.Log(strString);
 	}
 	/////////////////////////////////////////////////////////////////////
 	#region Constructor & Destructor
 
 	
 	// detects the performance levels when the manager is created
 	public PerformanceManager() 
 	{
		// Detection must come first: it fills the static texture limits that
		// SetTextureQualityForUI then pushes into QualitySettings.
		AutoDetectPerformanceLevels();
		SetTextureQualityForUI();
		Log("selected setting [ CPU:" + m_CPUPerfLevel + ", GPU:" + m_GPUPerfLevel + "]");	
 	}
 	
 	#endregion // constructor & destructor
 
 	
 	/////////////////////////////////////////////////////////////////////
 	#region public static methods	
 	
 	static PerformanceManager s_Instance 
 	{
 		get 
 		{
 			// The first access of any static member creates the instance, and its constructor runs
 			// the full detection, including GameData writes.
 			if (s_instance == null) 
 			{
 				s_instance = new PerformanceManager();
 			}
 	
 			return s_instance;
 		}
 	}
 	
 	// static method to get the instance of the referenced class 
 	public static PerformanceManager GetInstance () 
 	{
 		return s_Instance;
 	} // end GetInstance
 	
 	public static bool DeviceIsLowPerformer()
 	{
 		int cpuCount = SystemInfo.processorCount;
 		int systemMemorySize = SystemInfo.systemMemorySize;
 		// A device counts as low end with one core or fewer, or under 515 MB of system memory
 		// (SystemInfo reports megabytes).
 		if(cpuCount <= 1 || systemMemorySize < 515)
 			return true;
 		
 		return false;
 	}
 	
 	public static int SetTargetFramerate(bool InGameplay = false)
 	{
 		if(InGameplay == true)
 		{
 			// In gameplay the physics step follows the frame rate: a 30 FPS target gives a 1/30 s
 			// step, and any other value gives 1/60 s.
 			Application.targetFrameRate = s_Instance.m_iTargetFPS;
 			
 			// 30 FPS fixed update
 			if(s_Instance.m_iTargetFPS == 30)
 				s_Instance.m_fFixedTimeStep = 1.0f / 30.0f;
 			else	// 60 FPS fixed update
 				s_Instance.m_fFixedTimeStep = 1.0f / 60.0f;
 			
 			Time.fixedDeltaTime = s_Instance.m_fFixedTimeStep;
 		}
 		else
 		{
 			// out of the game simulation
 			QualitySettings.vSyncCount = 0;		// Don't use VSynch ever on OpenGL android
 			Application.targetFrameRate = -1;	// draw as fast as possible
 		}
 		
 		// Both branches return the stored target, even though the menu branch runs unlimited.
 		return s_Instance.m_iTargetFPS;
 	}
 	
 	public static bool DeviceIsCompatible()
 	{
 		return true;
 	}
 	
 	public static void SetTextureQualityForUI()
 	{
 		QualitySettings.masterTextureLimit = s_iMasterTextureLimitUI;
 	}
 	
 	public static void SetTextureQualityFor3DAssets()
 	{
 		QualitySettings.masterTextureLimit = s_iMasterTextureLimit3DAssets;
 	}
 	
 	public static void SetMasterPerformanceSettings()
 	{
 		// A saved override flag means a level was chosen by hand; the stored level (default -1,
 		// Undefined) replaces both CPU and GPU levels before anything is applied.
 		bool bSettingExist = GameData.LoadBool("Performance.m_bOverridePerformance", false);
 		if(bSettingExist) // performance settings exist
 		{
 			EPerformanceLevel eLevel = (EPerformanceLevel)GameData.LoadInt("Performance.m_iPerformanceLevel", -1);
 			s_Instance.OverrideAndroidQualityLevel(eLevel);
 		}
		// The GPU level is used as the quality index, e.g. Medium selects level 2; the true
		// argument also applies expensive changes such as anti-aliasing.
		int iPerformanceLevel = (int)s_Instance.m_GPUPerfLevel;
 		QualitySettings.SetQualityLevel(iPerformanceLevel, true);
		
 		// based off performance level
		if (!bSettingExist)
		{
			// Without an override, detection runs again after the quality level is set, so the CPU
			// and GPU branches below use freshly detected values.
			s_Instance.AutoDetectPerformanceLevels();
		}
		
		#region CPU PERF LEVELS
  		// Skin weights per vertex: Lowest and Low use one bone, Medium and High two, and anything
  		// else (Highest or Undefined) four.
  		if(s_Instance.m_CPUPerfLevel == EPerformanceLevel.Lowest || 
         	s_Instance.m_CPUPerfLevel == EPerformanceLevel.Low)
		{
			QualitySettings.blendWeights = BlendWeights.OneBone;
		}
  		else if(s_Instance.m_CPUPerfLevel == EPerformanceLevel.Medium || 
         	s_Instance.m_CPUPerfLevel == EPerformanceLevel.High)
		{
			QualitySettings.blendWeights = BlendWeights.TwoBones;
		}
  		else
		{
			QualitySettings.blendWeights = BlendWeights.FourBones;
		}
		
     	// Lowest and Low cap meshes at LOD 2 with a 0.01 bias, Medium at LOD 1, High and Highest
     	// allow LOD 0; those three use bias 1.0. Undefined matches none and leaves both settings
     	// unchanged.
     	if(s_Instance.m_CPUPerfLevel == EPerformanceLevel.Lowest)
		{
			QualitySettings.maximumLODLevel = 2;
			QualitySettings.lodBias = 0.01f;
		}
     	if(s_Instance.m_CPUPerfLevel == EPerformanceLevel.Low)
		{
			QualitySettings.maximumLODLevel = 2;
			QualitySettings.lodBias = 0.01f;
		}
     	if(s_Instance.m_CPUPerfLevel == EPerformanceLevel.Medium)
		{
			QualitySettings.maximumLODLevel = 1;
			QualitySettings.lodBias = 1.0f;
		}
     	if(s_Instance.m_CPUPerfLevel == EPerformanceLevel.High)
		{
			QualitySettings.maximumLODLevel = 0;
			QualitySettings.lodBias = 1.0f;
		}
     	if(s_Instance.m_CPUPerfLevel == EPerformanceLevel.Highest)
		{
			QualitySettings.maximumLODLevel = 0;
			QualitySettings.lodBias = 1.0f;
		}
		#endregion //CPU PERF LEVELS
		
		#region GPU PERF LEVELS
  		// Lowest gives 100 and Low 150; every other value, Undefined included, gives 1000.
  		if(s_Instance.m_GPUPerfLevel == EPerformanceLevel.Lowest)
		{
			s_Instance.m_iShaderLOD = 100;
		}
     	else if(s_Instance.m_GPUPerfLevel == EPerformanceLevel.Low)
		{
			s_Instance.m_iShaderLOD = 150;
		}
		else
		{
			s_Instance.m_iShaderLOD = 1000;
		}
		#endregion //GPU PERF LEVELS

		// Save off the current fixed delta time for use by Gameplay
		// set by Unity settings, NOT your own settings
		s_Instance.m_fFixedTimeStep = Time.fixedDeltaTime;
		// Applied last so the shader LOD chosen just above takes effect.
		ApplyShaderLOD();
 	}
 	
 	public static void ApplyShaderLOD()
 	{
 		Shader.globalMaximumLOD = s_Instance.m_iShaderLOD;
 	}
 	
 	public static bool UseHiGuns()	// include gun trail FX, gun particles and high gun model
 	{
		// True for Medium and above; Lowest, Low and Undefined return false.
		return  s_Instance.m_GPUPerfLevel == EPerformanceLevel.Medium ||
				s_Instance.m_GPUPerfLevel == EPerformanceLevel.High ||
				s_Instance.m_GPUPerfLevel == EPerformanceLevel.Highest;
 	}
 	
 	public void SetLowResSceneRender(int iW, int iH, bool bEnable = true)
 	{
 		m_bLowResSceneRender = bEnable;
 		m_iSceneRenderWidth = iW;
 		m_iSceneRenderHeight = iH;
 	
 	}
 	
 	public bool GetPostFXSupport()
 	{
		// only use postfx on pro
		if(Globals.IsUnityPro() == false)
			return false;

		// Also needs Globals.IsUnityPro() to be true; Undefined compares as below Medium.
		bool bRes = m_GPUPerfLevel >= EPerformanceLevel.Medium;		
		return bRes;
 	}
 	
 	public bool GetLowResSceneRender (out int iW, out int iH)
 	{
 		// Reads the singleton's fields rather than this object's, so every instance reports the
 		// shared values; the sizes are filled in even when the result is false.
 		iW = s_Instance.m_iSceneRenderWidth;
 		iH = s_Instance.m_iSceneRenderHeight;
 		return s_Instance.m_bLowResSceneRender && s_Instance.m_bLowResSceneRenderEnable;
 	}
 	
 	public void ToggleLowResSceneRenderEnable ()
 	{
 		s_Instance.m_bLowResSceneRenderEnable = !s_Instance.m_bLowResSceneRenderEnable;
 	}
 	
 	public bool GetLowResSceneRenderEnable ()
 	{
 		return s_Instance.m_bLowResSceneRenderEnable;
 	}
 	
 	public static bool ForceReloadOnRetry()
 	{
 		return s_Instance.m_bForceReloadOnRetry;
 	}

 	public static EPerformanceLevel GetGPUPerfLevel()
 	{
		return s_Instance.m_GPUPerfLevel;
 	}
 	public static EPerformanceLevel GetCPUPerfLevel()
 	{
		return s_Instance.m_CPUPerfLevel;
 	}
 	
 	public static float GetFixedDeltaTime()
 	{
 		return s_Instance.m_fFixedTimeStep;
 	}
 	#endregion //public static methods
 
 	/////////////////////////////////////////////////////////////////////
 	#region public methods
 
 	#endregion // public methods
 
 	
 	/////////////////////////////////////////////////////////////////////
 	#region private and protected methods	
 	
 	
 	private void AutoDetectPerformanceLevels ()
 	{
 		// Detection starts from CPU Highest and GPU High. The CPU pass overwrites the CPU level
 		// for every core count, and the GPU pass compares against the High default.
 		string model = SystemInfo.deviceModel;
		Log("deviceModel [" + model + "]");
		
		// defaults, refined by the Android quality detection below
		m_CPUPerfLevel = EPerformanceLevel.Highest;
		m_GPUPerfLevel = EPerformanceLevel.High;
 		
		
 		// The flag is false while the Android detection runs and true once it returns, which is
 		// what ForceReloadOnRetry reports afterwards.
 		m_bForceReloadOnRetry = false;
 		AutoChooseAndroidQualityLevel();
 		m_bForceReloadOnRetry = true;
 	}
 	
 	private void CalculateAndroidTargetFPS()
 	{
 		// 60 FPS only when GPU and CPU are both High or Highest; e.g. CPU High with GPU Medium
 		// gives 30.
 		if((m_GPUPerfLevel == EPerformanceLevel.High || m_GPUPerfLevel == EPerformanceLevel.Highest)
 			&& (m_CPUPerfLevel == EPerformanceLevel.High || m_CPUPerfLevel == EPerformanceLevel.Highest))
 		{
 			m_iTargetFPS = 60;
 		}
 		else
 		{
 			// performance limited
 			m_iTargetFPS = 30;
 		}
 		
 		Debug.Log("Target FPS: " + m_iTargetFPS);
 	
 	}
 	
 	private void CalculateAndroidTextureUsage()
 	{
 		int systemMemorySize = SystemInfo.systemMemorySize; // megabytes
 		Debug.Log("Memory: " + systemMemorySize);
 		
 		//////////////////////////////////////////////
 		// These are for 3D Asset Billboards
 		if(systemMemorySize > 0 && systemMemorySize < 380)
 		{
 			s_iMasterTextureLimitUI = 0;
 			s_iMasterTextureLimit3DAssets = 2;
 		}
 		else if(systemMemorySize > 0 && systemMemorySize < 900)
 		{
 			s_iMasterTextureLimitUI = 0;
 			s_iMasterTextureLimit3DAssets = 1;
 		}
 		else
 		{
 			s_iMasterTextureLimitUI = 0;
 			s_iMasterTextureLimit3DAssets = 0;
 		}
 		// Saved as recommended values so they survive later changes to the master limits.
 		s_iRecommendedTextureLimitUI = s_iMasterTextureLimitUI;
 		s_iRecommendedTextureLimit3DAssets = s_iMasterTextureLimit3DAssets;
 	}
 	
 	private void CalculateAndroidGPUPerf()
 	{
 		// Determine Level of GPU performance
 		int shaderLevel = SystemInfo.graphicsShaderLevel;		// 0:none, 10:Low, 20:Medium, 30:High
 		int graphicsMemory = SystemInfo.graphicsMemorySize;		// -1 on some older android phones
 		Debug.Log("Shader Level : " + shaderLevel);
 		Debug.Log("VRAM: " + graphicsMemory);
 		
 		int pixelFillRate = SystemInfo.graphicsPixelFillrate;	// Millipixels/sec: -1 on older android phones
 		int processorCount = SystemInfo.processorCount;

 		// If Fillrate is unavailable, extrapolate from the Shader Level, Mem size and Processors to get a rough value
 		if(	pixelFillRate < 0 )
 		{
 			if(shaderLevel < 10 )
 			{ 
 				pixelFillRate = 1000;
 				
 			}
 			else if(shaderLevel < 20)
 			{ 
	 			pixelFillRate = 1300;
 			}
 			else if(shaderLevel < 30)
 			{		
	 			pixelFillRate = 2000;
 			}
 			else
 			{
				pixelFillRate = 3000;
 			}
 			
 			if(processorCount >= 6)
 			{
 				pixelFillRate = pixelFillRate * 3;
 			}
 			else if(processorCount >= 3)
 			{
 				pixelFillRate = pixelFillRate * 2;
 			}
 			
 			if(graphicsMemory >= 512)
 				pixelFillRate = pixelFillRate * 2;
 			else if(graphicsMemory <= 128)
 				pixelFillRate = pixelFillRate / 2;
 		}
 		
 		if(pixelFillRate >= 0)
 		{
 			// Tweak these values to balance for target hardware as it is available
 			float displayWidth = Screen.width;
 			float displayHeight = Screen.height;
 			// E.g. a 1280×720 screen gives (921600 + 120000) × 0.00003 = 31.248, so the level
 			// boundaries become 937.44, 2499.84, 4062.24, 6249.6 and 9999.36.
 			float pixelCount = displayWidth * displayHeight + 120000.0f;		// adding a tiny fudge factor here.
 			float pixelThreshold = pixelCount * 0.00003f;
 			float[] levelThresholds = new float[] { 5.0f, 30, 80.0f, 130.0f, 200.0f, 320.0f };
 			int calcLevel = 0;
 			// Climbs one level for each next boundary the fill rate exceeds, stopping at 5; the
 			// 4000 example passes 937.44 and 2499.84 but not 4062.24, giving calcLevel 2.
 			while(calcLevel < 5 && pixelFillRate > (pixelThreshold*levelThresholds[calcLevel + 1]))
 			{
 				++calcLevel;
 			}
 			
 			// When reached through AutoDetectPerformanceLevels, m_GPUPerfLevel still holds its
 			// High default here.
 			if(calcLevel < (int)m_GPUPerfLevel)
 			{
 				m_GPUPerfLevel = EPerformanceLevel.High;
 				Debug.Log("Offset GPU Level: " + calcLevel);
 			}
 			
 			// Offset the level due to not knowing Shader Level
 			calcLevel = System.Math.Max(3, calcLevel + 2);
 			int level2 = Mathf.Max(3, 0);
 			m_GPUPerfLevel = (EPerformanceLevel)level2;
 		}
 	}
 	

 	private void CalculateAndroidCPUPerf()
 	{
 		// determine shading performance level
 		int cpuCount = SystemInfo.processorCount;
 		Debug.Log("CPUS: " + cpuCount);
 		
 		// Cores map as follows: 0 or 1 gives Low, 2 Medium, 3 or 4 High, and 5 or more Highest.
 		// Lowest is never chosen here.
 		if(cpuCount <= 1)
 		{ // Single core processors will be pretty slow
 			m_CPUPerfLevel = EPerformanceLevel.Low;
 		}
 		
 		else if (cpuCount <= 2)
 		{ // Dual core processors are mid-level devices
 			m_CPUPerfLevel = EPerformanceLevel.Medium;
 		}
 		else if (cpuCount <= 4)
 		{ // quad core processors
 			m_CPUPerfLevel = EPerformanceLevel.High;
 		}
 		else if (cpuCount > 4)
 		{ // multicore performance (rare)
 			m_CPUPerfLevel = EPerformanceLevel.Highest;
 		}
 	}
 	
 	public void AutoChooseAndroidQualityLevel()
 	{
 		Debug.Log("*** Android Device Quality Settings ***");
 		// The order matters: the target frame rate reads both levels, so it is calculated after
 		// the CPU and GPU passes.
 		CalculateAndroidCPUPerf();
 		CalculateAndroidTextureUsage();
 		CalculateAndroidGPUPerf();
 		CalculateAndroidTargetFPS();
 		
 		Debug.Log("Chosen GPU Level: " + m_GPUPerfLevel.ToString());
 		Debug.Log("Chosen CPU Level: " + m_CPUPerfLevel.ToString());
 		Debug.Log("Device Model:" + SystemInfo.deviceModel);
 		
 		// The detected levels are recorded before any override, so they stay the baseline for
 		// OverrideAndroidQualityLevel and the GetRecommended getters.
 		m_GPURecommendedLevel = m_GPUPerfLevel;
 		m_CPURecommendedLevel = m_CPUPerfLevel;
 		
 		
 		// If there are no override settings then clear out the override settings
		bool bSettingExist = GameData.LoadBool("Performance.m_bOverridePerformance", false);
		// With no saved override, the flag false and level -1 are written explicitly; an existing
		// override is left as saved.
		if(!bSettingExist)
		{
 			// No override setting so we unset override
			GameData.SaveBool("Performance.m_bOverridePerformance", false);
			GameData.SaveInt("Performance.m_iPerformanceLevel", -1);
		}
		GameData.ConfirmSave();
 	}
 	
 	public void OverrideAndroidQualityLevel(EPerformanceLevel level)
 	{
 		// Both levels take the chosen level, so the CPU and GPU branches in
 		// SetMasterPerformanceSettings both follow it.
 		m_CPUPerfLevel = level;
 		m_GPUPerfLevel = level;
 		s_iMasterTextureLimitUI = s_iRecommendedTextureLimitUI;
 		s_iMasterTextureLimit3DAssets = s_iRecommendedTextureLimit3DAssets;
 		// 60 FPS only if the chosen level is at or below both recommended levels; e.g. recommended
 		// CPU High, GPU Medium and a chosen High gives 30.
 		if(level <= m_CPURecommendedLevel && level <= m_GPURecommendedLevel)
 		{
 			m_iTargetFPS = 60;
 		}
 		else
 		{
 			m_iTargetFPS = 30;
 		}
 		
 		// override the texture limits based on level
 		switch(level)
 		{
 			// lowest - reduced UI and 3D asset textures
 			case EPerformanceLevel.Lowest:
	 			// UI drops one mip level (half size) and 3D assets two (quarter size).
	 			s_iMasterTextureLimitUI = 1;
 				s_iMasterTextureLimit3DAssets = 2;
 				break;
 			// low - reduced UI and 3D asset textures
 			case EPerformanceLevel.Low:
	 			s_iMasterTextureLimitUI = 1;
 				s_iMasterTextureLimit3DAssets = 1;
 				break;
 			// medium and above - no texture limit
 			default:
	 			// Undefined (-1) also lands here.
	 			s_iMasterTextureLimitUI = 0;
 				s_iMasterTextureLimit3DAssets = 0;
 				break;
 		}
 		
 		
 		Debug.Log("*** Android Device Quality Settings ***");
		Debug.Log("Chosen GPU Level: " + m_GPUPerfLevel.ToString());
 		Debug.Log("Chosen CPU Level: " + m_CPUPerfLevel.ToString());
 		
 		GameData.SaveBool("Performance.m_bOverridePerformance", true);
		// Saving the CPU level stores the chosen level, since both levels were just set to it;
		// SetMasterPerformanceSettings reads it back.
		GameData.SaveInt("Performance.m_iPerformanceLevel", (int) m_CPUPerfLevel);
		GameData.ConfirmSave();
 	}
 	
 	public static EPerformanceLevel GetRecommendedCPULevel()
 	{
	 	// Reaching s_Instance runs detection first, so this returns a detected level rather than
	 	// Undefined.
	 	return s_Instance.m_CPURecommendedLevel;
 	}
		
 	public static EPerformanceLevel GetRecommendedGPULevel()
 	{
	 	return s_Instance.m_GPURecommendedLevel;
 	}
 	
 	#endregion //private and protected methods
 }
