/*
 * Tracks the offset between the local clock and server UTC. CheckTime marks a check as needed and
 * invalid, and Update clears the need once logged in. OnGetTime parses the server's utc value and
 * stores the offset. The Get methods apply the offset only while a check is valid and otherwise
 * fall back to the device clock.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class PTBackEndTime
{
	// Constructor
	public PTBackEndTime()
	{
	}
	
	
	// Methods
	public void CheckTime()
	{
		m_bTimeCheckValid  = false;
		m_bTimeCheckNeeded = true;
	}
	
	public void InvalidateTimeCheck()
	{
		m_bTimeCheckValid  = false;
	}

	public bool IsSyncedTimeValid()
	{
		return m_bTimeCheckValid;
	}
	
	public void Update()
	{
		// If we're logged in and we need a time check, do so.
		if(m_bTimeCheckNeeded && PTBackEnd.IsLoggedIn())
		{
			m_bTimeCheckNeeded = false;
		}
	}
	
	void OnGetTime(IDictionary<string, object> response)
	{
		if(!response.ContainsKey("error")
		 && response.ContainsKey("scriptData"))
		{
			IDictionary<string, object> scriptData = (IDictionary<string, object>)response["scriptData"];
			
			// Get UTC date/time from server and set local clock offset.
			if(scriptData.ContainsKey("utc"))
			{
                string strDateTimeString = (string)(scriptData["utc"]);
                DateTime dateTime;
                if(DateTime.TryParseExact(strDateTimeString, "yyyy-MM-dd\\THH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
				{
					// The offset is server UTC minus local time. Example: server 12:00:00 and
					// local clock 14:00:05 give −7,205,000 ms, so DateTime.Now plus the offset
					// yields server UTC.
					m_dLocalClockOffsetMS	= (dateTime - DateTime.Now).TotalMilliseconds;
					m_bTimeCheckValid		= true;
					
					Debug.Log("PTBackEnd: TimeCheck OK, ServerTime = " + dateTime.ToString());
				}
			}
		}
	}
	
	public DateTime GetCurrentSyncedLocalTime()
	{
		if(m_bTimeCheckValid)
		{
			DateTime newDate = DateTime.Now;
			newDate = newDate.AddMilliseconds(m_dLocalClockOffsetMS);
			// The time-zone offset for that synced UTC instant is added on top to turn it into
			// local time.
			TimeSpan timeDiff = PTTimeZone.GetUtcOffset(newDate);
			
			newDate += timeDiff;
			
			return newDate;
		}
		else
		{
			return DateTime.Now;
		}
	}
	
	public DateTime GetCurrentSyncedUTCTime()
	{
		if(m_bTimeCheckValid)
		{
			DateTime newDate = DateTime.Now;
			newDate = newDate.AddMilliseconds(m_dLocalClockOffsetMS);
			return newDate;
		}
		else
		{
			// Without a valid check this returns the device's own UTC, while the local variant
			// falls back to DateTime.Now.
			return DateTime.UtcNow;
		}
	}
	
	
	// Members - Protected
	protected bool		m_bTimeCheckNeeded				= true;	// First check needed
	protected bool		m_bTimeCheckValid;
	
	protected double	m_dLocalClockOffsetMS;
}
