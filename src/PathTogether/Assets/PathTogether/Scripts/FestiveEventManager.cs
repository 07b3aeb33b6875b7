/*
 * Decides whether a configured seasonal event is active and, if so, which prefab replaces a given
 * switchable prefab ID. Each event holds day/month/year vectors from the inspector, which
 * UpdateDates turns into dates that server settings may override. CheckForFestiveEvent refreshes
 * every event's dates and stores the first event covering the current UTC device time in a static
 * field. CheckForPrefabReplacement and IsFestiveEventInProgress read that field, so no event
 * counts as current until CheckForFestiveEvent has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[System.Serializable]
public class FestiveItem
{
    [SerializeField]
    string strSwitchablePrefabID = null;

    [SerializeField]
    GameObject festiveReplacementPrefab = null;

    public GameObject NewItem
    {
        get
        {
            return festiveReplacementPrefab;
        }
    }

    public string SwitchablePrefabID
    {
        get
        {
            return strSwitchablePrefabID;
        }
    }
}

[System.Serializable]
public class FestiveEvent
{
    [SerializeField]
    string strID = null;

    /// <summary>
    /// x is the day, y the month and z the year; ConvertToDateTime reads a year of 0 as the current
    /// UTC year and 1 as the next year.
    /// </summary>
    [SerializeField]
    Vector3 startDateDMY;

    [SerializeField]
    Vector3 endDateDMY;

    [SerializeField]
    bool enabled = false;


    /// <summary>
    /// Not serialized, so these hold no useful value until UpdateDates has run.
    /// </summary>
    DateTime startDate;
    DateTime endDate;

    [SerializeField]
    List<FestiveItem> festiveItemList = new List<FestiveItem>();

    public DateTime StartDate
    {
        get
        {
            return startDate;
        }
    }
    public DateTime EndDate
    {
        get
        {
            return endDate;
        }
    }
    
    DateTime ConvertToDateTime(Vector3 date)
    {
        // Components are truncated to int, and a day or month out of range makes the DateTime
        // constructor throw.
        int day = (int)date.x;
        int month = (int)date.y;
        int year = (int)date.z;

        switch (year)
        {
            case 0:
                year = DateTime.UtcNow.Year;
                break;

            case 1:
                year = DateTime.UtcNow.Year + 1;
                break;

            default:
                break;
        }

        return new DateTime(year, month, day);
    }

    public void UpdateDates()
    {
        startDate = ConvertToDateTime(startDateDMY);
        endDate = ConvertToDateTime(endDateDMY);

        // Server keys take the form "Festive.<ID>.Enabled", "Festive.<ID>.StartDate" and
        // "Festive.<ID>.EndDate".
        string keyName = "Festive." + strID + ".";

        // If there is an instance of our server settings class, then see if there are overwriting
        // values from our text file
        PTServerSettings settings = PTServerSettings.GetInstance();
        if (settings != null)
        {
            // The current values are passed as defaults, so any key the settings lack keeps the
            // inspector value.
            enabled = settings.GetBool(keyName + "Enabled", enabled);
            startDate = settings.GetDateTime(keyName + "StartDate", startDate);
            endDate = settings.GetDateTime(keyName + "EndDate", endDate);

            // Writing the dates back stores full years, so once an override has applied, later
            // calls no longer treat the year as relative.
            startDateDMY = new Vector3(startDate.Day, startDate.Month, startDate.Year);
            endDateDMY = new Vector3(endDate.Day, endDate.Month, endDate.Year);
        }
    }

    public bool IsDateFestive(DateTime currentDateTime)
    {
        if (enabled == false)
        {
            return false;
        }

        int startCompare = DateTime.Compare(currentDateTime, startDate);
        // Comparing against the day after the end date makes the end day inclusive, and the start
        // is inclusive too.
        int endCompare = DateTime.Compare(currentDateTime, endDate.AddDays(1));

        if ((startCompare >= 0) && (endCompare < 0))
        {
            return true;
        }

        return false;   
    }

    public GameObject CheckForPrefabReplacement(string strSwitchableItemID)
    {
        // The first entry with a matching ID wins, and null means the prefab is not replaced.
        int numDefaultItems = festiveItemList.Count;

        for (int i = 0; i < numDefaultItems; ++i)
        {
            if (strSwitchableItemID == festiveItemList[i].SwitchablePrefabID)
            {
                return festiveItemList[i].NewItem;
            }
        }

        return null;
    }
}


public class FestiveEventManager : MonoBehaviour {

    [SerializeField]
    List<FestiveEvent> eventsList = new List<FestiveEvent>();
    /// <summary>
    /// Static, so it is shared by every manager and read by the static IsFestiveEventInProgress.
    /// </summary>
    static FestiveEvent s_CurrentEvent = null;

    static FestiveEventManager s_Instance;

    public static FestiveEventManager GetInstance()
    {
        return s_Instance;
    }
    
    // Awake works too, but leaving as is to reduce potential issues that I am not aware of
	void Start () 
    {
        s_Instance = this;
	}

    /// <summary>
    /// Must run before any prefab lookup, and it overwrites the current event, possibly with null.
    /// </summary>
    public void CheckForFestiveEvent()
    {
        // Obtain current dates. This is to handle situations where the current date can change after
        // the file has been loaded
        foreach (FestiveEvent festiveEvent in eventsList)
        {
            festiveEvent.UpdateDates();
        }

        // Check for a festive event
        s_CurrentEvent = GetFestiveEvent(PTServerTime.GetDeviceDateTimeUTC());
    }

    FestiveEvent GetFestiveEvent(DateTime currentDateTime)
    {
        foreach (FestiveEvent festiveEvent in eventsList)
        {
            // Where ranges overlap, the earliest enabled event in the list wins.
            if (festiveEvent.IsDateFestive(currentDateTime) == true)
            {
                return festiveEvent;
            }
        }

        return null;
    }

    public  GameObject CheckForPrefabReplacement(string strSwitchablePrefabID)
    {
        if (s_CurrentEvent == null)
        {
            return null;
        }
        return s_CurrentEvent.CheckForPrefabReplacement(strSwitchablePrefabID);
    }

    public static bool IsFestiveEventInProgress()
    {
        if (s_CurrentEvent != null)
        {
            return true;
        }
        return false;
    }
}
