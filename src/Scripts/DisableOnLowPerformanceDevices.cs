using UnityEngine;

public class DisableOnLowPerformanceDevices : MonoBehaviour 
{
	public PerformanceManager.EPerformanceLevel MinGPUPerformance = PerformanceManager.EPerformanceLevel.High;
	
	void Awake()
    {
		// Strict less-than: a device exactly at MinGPUPerformance keeps the object active.
		if( PerformanceManager.GetGPUPerfLevel() < MinGPUPerformance )
		{
			// Set it inactive so that all its (disabled) scripts don't have an update carried out
			gameObject.SetActive(false);
		}
		
		// Disable this script - we don't need to perform any more checks from here on...
		enabled = false;
    }
}
