/*
 * When Trigger is ticked in the inspector, this component logs a fixed table of typed settings
 * lookups, but only on a frame where settings are available. Update turns Trigger into a pending
 * Output flag. A request made before PTServerSettings holds any settings therefore waits until
 * GetCurrentSettings returns non-null, then runs TestSettings once and clears the flag.
 */
using UnityEngine;
using System;

public class AWSTest : MonoBehaviour {

	/// <summary>
	/// One query row: type picks which typed getter is called, setting is the key, and a null
	/// platform or region is passed to the getter unchanged.
	/// </summary>
	public class SettingsTest
	{
		public string type;
		public string setting;
		public string platform;
		public string region;
		
		public SettingsTest(string t, string s, string p, string r)
		{
			type = t;
			setting = s;
			platform = p;
			region = r;
		}
		
	}

	public bool Trigger;
	private bool Output;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        
        if(Trigger)
        {
            // Trigger is reset at once, so one click gives one pending run. Output keeps that
            // request alive across frames that have no settings yet.
            Trigger = false;
            Output = true;
        }

		// GetInstance creates the settings component on its first call, so this line also brings
		// it into existence.
		Settings settings = PTServerSettings.GetInstance().GetCurrentSettings();
        if (Output && settings != null)
        {
            TestSettings(settings);
            Output = false;
        }
	}
	
	private void TestSettings(Settings settings)
	{
		SettingsTest[] tests = new SettingsTest[]
		{
			new SettingsTest("bool", "GameSparks.Active", null, null),
			new SettingsTest("bool", "GameSparks.Active", "gp", null),			
			new SettingsTest("bool", "GameSparks.Active", "gp", "russia"),
			new SettingsTest("bool", "GameSparks.Active", "ios", null),
			new SettingsTest("bool", "GameSparks.Active", null, "china"),
			new SettingsTest("bool", "GameSparks.Active", "wp8", null),
			new SettingsTest("string", "stringtest", null, null),
			new SettingsTest("date", "datetest", null, null),
			new SettingsTest("float", "floattest", null, null),
			new SettingsTest("int", "numbertest", null, null),
			new SettingsTest("bool", "GameSparks.Active", "android", null),
			new SettingsTest("version", "LatestVersion", "ios", null),
			new SettingsTest("version", "LatestVersion", "wp8", null),
			new SettingsTest("version", "LatestVersion", "w8", null),
		};

		// Each type string is matched against the fixed names below. A row whose type matches no
		// branch, such as "float", is passed over without logging. Each branch supplies its own
		// default value to the getter.
		foreach(var test in tests)
		{
			if(string.Compare("bool", test.type) == 0)
			{
				bool value = settings.GetBool(test.setting, false, test.platform, test.region);
				Debug.Log(test.setting + " " + test.platform + " " + test.region + " :"  + value);
			}
			else if(string.Compare("string", test.type) == 0)
			{
				string value = settings.GetString(test.setting, "d", test.platform, test.region);
				Debug.Log(test.setting + " " + test.platform + " " + test.region + " :"  + value);
			}
			else if(string.Compare("int", test.type) == 0)
			{
				int value = settings.GetInt(test.setting, -1, test.platform, test.region);
				Debug.Log(test.setting + " " + test.platform + " " + test.region + " :"  + value);
			}
			else if(string.Compare("date", test.type) == 0)
			{
				DateTime value = settings.GetDateTime(test.setting, DateTime.Now,test.platform, test.region);
				Debug.Log(test.setting + " " + test.platform + " " + test.region + " :"  + value);
			}
			else if(string.Compare("version", test.type) == 0)
			{
				PTVersionNumber defaultVersion = new PTVersionNumber();
				PTVersionNumber value = settings.GetVersionNumber(test.setting, defaultVersion ,test.platform, test.region);
				Debug.Log(test.setting + " " + test.platform + " " + test.region + " :"  + value.ToString());
			}		
		}
	}

}
