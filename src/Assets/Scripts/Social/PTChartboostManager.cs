/*
 * Lazily created singleton that tracks whether an interstitial is showing. ShowInterstitial sets
 * FrontEnd's returning-from-third-party flag and the visible flag, and only
 * didFinishInterstitialEvent clears the visible flag. The other event handlers just log their
 * arguments through Debug.Log. Initialise does its work only on the first call.
 */
using UnityEngine;

public class PTChartboostManager
{
	private static string s_LogPrefix = "PTChartboostManager";
	
	public static void Log(string strString = "")
	{
		Debug.Log(strString);
	}
	
	private static PTChartboostManager s_Instance;
	
	public static PTChartboostManager GetInstance()
	{
		if (s_Instance == null)
		{
			s_Instance = new PTChartboostManager();
		}
		
		return s_Instance;
	}
	
	private bool m_Initialised;
	
	public void Initialise()
	{
		if (m_Initialised) return;
		
		m_Initialised = true;
	}
	
	private bool m_bInterstitialVisible;
	
	public void ShowInterstitial(string strInterstitial)
	{
		// Set before the visible flag so the front end can tell that the app is coming back from
		// the third-party screen.
		FrontEnd.s_ReturningFromThirdParty = true;
		
		m_bInterstitialVisible = true;
	}
	
	public bool IsInterstitialVisible()
	{
		return m_bInterstitialVisible;
	}
	
	private void EnableChartboostEventListeners()
	{
	}

	private void DisableChartboostEventListeners()
	{
	}
	
	private void didCacheInterstitialEvent(string location)
	{
		Log(location);
	}
	
	private void didFailToCacheInterstitialEvent(string location)
	{
		Log(location);
	}
	
	private void didFinishInterstitialEvent(string location, string reason)
	{
		m_bInterstitialVisible = false;
		
		Log(location);
		Log(reason);
	}
	
	private void didCacheMoreAppsEvent(string location)
	{
		Log(location);
	}
	
	private void didFailToCacheMoreAppsEvent(string location)
	{
		Log(location);
	}
	
	private void didFinishMoreAppsEvent(string location, string reason)
	{
		Log(location);
		Log(reason);
	}
}
