/*
 * Every LateUpdate, a current and a latest version are built, either from the eight integer fields
 * or by parsing the two string fields. The normalised strings are written back, and Result is set
 * from comparing the two versions.
 */
using UnityEngine;

public class PTVersionNumberDebugTesting : MonoBehaviour 
{
	public bool ConvertFromStrings = false;
	
	public int CV_Major;
	public int CV_Minor;
	public int CV_Bugfix;
	public int CV_Other;

	public int LV_Major;
	public int LV_Minor;
	public int LV_Bugfix;
	public int LV_Other;

	public string Result = "VERSION UPTO DATE";
	public string CurrentVersionStr = "0.0.0.0";
	public string LatestVersionStr = "0.0.0.0";

	void LateUpdate () 
	{
		VersionNumber_DebugTesting();
	}
	
	private void VersionNumber_DebugTesting()
	{
		PTVersionNumber cv;
		PTVersionNumber lv;
		
		if(!ConvertFromStrings)
		{
			cv = new PTVersionNumber(CV_Major, CV_Minor, CV_Bugfix, CV_Other, false);
			lv = new PTVersionNumber(LV_Major, LV_Minor, LV_Bugfix, LV_Other, false);
			
			CurrentVersionStr = cv.ToString();
			LatestVersionStr = lv.ToString();
		}
		else
		{
			cv = PTVersionNumber.ConvertFromString(CurrentVersionStr);
			lv = PTVersionNumber.ConvertFromString(LatestVersionStr);

			CurrentVersionStr = cv.ToString();
			LatestVersionStr = lv.ToString();
			
		}
		

		// Exactly one of these three branches runs, because the operators split every pair of
		// versions.
		if(lv > cv)
		{
			// we have a new version, set it to new
			Result = "NEW VERSION AVAILABLE";
		}
		else if(lv == cv)
		{
			// versions are the same
			Result = "VERSION UPTO DATE";
		}
		else if(lv < cv)
		{
			// weird might be in testing, current number version is newer than release
			Result = "WE HAVE A PROBLEM! - CURRENT NEWER THAN LATEST";
		}
	}
	
}
