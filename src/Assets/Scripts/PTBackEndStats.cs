/*
 * Keeps a client-side estimate of the global zombie kill count. A server response sets the count
 * and a rate. Update extrapolates between responses, and GetGlobalZombieKillCount returns the
 * truncated estimate, asking for a fresh value once the refresh interval has passed since the last
 * request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PTBackEndStats
{
	// Constructor
	public PTBackEndStats()
	{
	}
	
	// Methods
	public void OnFirstLogin()
	{
		RequestGlobalKillCountUpdate();
	}
	
	public void RecordZombiesKilled(int iCount)
	{
		m_iLocalKillsToSubmit	+= iCount;
		
		RequestGlobalKillCountUpdate();
	}
	
	public void Update()
	{
		// Example: a killRate of 100 and a 0.02 s frame add 100 × 0.02 × 0.5 = 1 kill.
		m_fGlobalZombiesKilled	+= m_fGlobalZombieKillRate * Time.deltaTime * c_fMagicRateScaleNumber;
	}
	
	void RequestGlobalKillCountUpdate()
	{
		if(PTBackEnd.IsLoggedIn())
		{
			// Only when logged in are pending local kills cleared and the request time stamped.
			// That stamp throttles the requests made from GetGlobalZombieKillCount.
			m_iLocalKillsToSubmit = 0;
			
			m_dtLastKillCountRequest = DateTime.Now;
		}
	}
	
	void GlobalKillCountUpdateCallback(IDictionary<string, object> response)
	{
		if(!response.ContainsKey("error")
		 && response.ContainsKey("scriptData"))
		{
			IDictionary<string, object> scriptData = (IDictionary<string, object>)response["scriptData"];
			
			if(scriptData != null)
			{
				// A missing key resets the count or the rate to zero.
				m_fGlobalZombiesKilled = PTBackEndUtil.GetDouble(scriptData, "kills", 0);
				m_fGlobalZombieKillRate = PTBackEndUtil.GetDouble(scriptData, "killRate", 0);
			}
		}
	}
	
	public long GetGlobalZombieKillCount()
	{
		// Get an authoritive update of the global kill count (if it's time to do so)
		if(PTBackEnd.IsLoggedIn())
		{
			DateTime timeNow = DateTime.Now;
			
			if((timeNow - m_dtLastKillCountRequest) > PTBackEnd.GetRefreshInterval(PTBackEnd.ERefreshInterval.ZombieKillCount))
			{
				RequestGlobalKillCountUpdate();
			}
		}

		return (long)m_fGlobalZombiesKilled;
	}

	// Members - Protected
	protected double m_fGlobalZombiesKilled;
	protected double m_fGlobalZombieKillRate;

	int				m_iLocalKillsToSubmit;
	/// <summary>
	/// Starts far in the past, so the first logged-in read triggers a request.
	/// </summary>
	DateTime		m_dtLastKillCountRequest		= new DateTime(2000, 1, 1);

	float c_fMagicRateScaleNumber = 0.5f;

}
