/*
 * A static current-language index points into parallel tables of language codes and string-file
 * names. That index is chosen once, on first use. Lazy initialisation fills two index-keyed
 * dictionaries from the tables, then takes the index from PlayerPrefs "Lang" when the DevMenu
 * level can be loaded, or otherwise from the device's system language. The last index is a debug
 * slot, reachable by cycling with OffsetLanguage, which wraps at both ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PTLocalisation
{
	/* This list will need to be manually updated to then then correspond correctly with the lang strings gleamed from the device */
	public static SystemLanguage[] supportedLanguages = new SystemLanguage[] {SystemLanguage.Chinese};
	
	/// <summary>
	/// These tables run parallel to supportedLanguages: index i there matches index i here. Each
	/// table needs one extra trailing entry for the debug slot, because InitKeys reads
	/// totalNumLanguages entries from both.
	/// </summary>
	public static string[] languageCodes = new string[] {"CH", "Debug"};
	public static string[] stringFileNames = new string[] {"strings_ch", "strings_ch"};
	
	// additional data maps for lookup
	private static Dictionary<int, string> s_LanguageFileNames = new Dictionary<int, string>();	
	private static Dictionary<int, string> s_LanguageDisplayNames = new Dictionary<int, string>();
	
	// default language
	private static int currentLanguage = 0;
	
	/// <summary>
	/// One more than the supported list, to leave room for the debug language. With one supported
	/// language this is 2, so index 1 is debug.
	/// </summary>
	private static int totalNumLanguages = supportedLanguages.Length+1;
	private static bool isInitialised = false;
	/********/
	/* INIT */
	
	private static void InitKeys()
	{
		s_LanguageFileNames.Clear();	
		s_LanguageDisplayNames.Clear();
		
		// Both dictionaries are cleared first, so a repeat run doesn't throw duplicate-key
		// exceptions from Add.
		for(int i = 0; i < totalNumLanguages; i++)
		{
			s_LanguageFileNames.Add ((int)i, stringFileNames[i]);
			s_LanguageDisplayNames.Add ((int)i, languageCodes[i]);
		}
	}
	
	// detects the langauge by device locale out of the supported languages
	private static void SetLanguageBySystemLanguage()
	{		
		SystemLanguage systemLang = Application.systemLanguage; 

		Debug.Log("PTLocalisation.SetLanguageByLocale : System language is: " + systemLang.ToString());
		sky_static.log = "PTLocalisation.SetLanguageByLocale : System language is: " + systemLang.ToString();
		
		for(int i = 0; i < supportedLanguages.Length; i++)
		{
			if(supportedLanguages[i] == systemLang)
			{
				Debug.Log("PTLocalisation.SetLanguageByLocale : Found key for device locale, setting language " + systemLang.ToString() + " (" + i.ToString() + ")");
				// The index found in supportedLanguages doubles as the index into the code and
				// filename tables.
				currentLanguage = i;
				return;
			}
		}
		
		// cant match the language to anything supported so default
		Debug.Log ("PTLocalisation.SetLanguageByLocale : Device locale not found, setting language to default ");
		currentLanguage = 0;
	}

	private static void InitLanguages()
	{
		if(!isInitialised)
		{
			// establish the keys
			InitKeys();
					
			// take the language from the save game
			if(Application.CanStreamedLevelBeLoaded("DevMenu"))
			{
				Debug.Log("PTLocalisation.InitLanguages : Loading Language From Save");
				// The saved value is not range-checked. An index with no dictionary entry makes
				// the display-name and filename lookups return null.
				int lang = PlayerPrefs.GetInt("Lang", 0);
				currentLanguage = lang;
			}
			else // set language from device locale
			{
				SetLanguageBySystemLanguage();
			}
			
			isInitialised = true;

		}
	}

	public static void Initialise()
	{
		InitLanguages();
	}
	
	public static bool IsDebug()
	{
		return (currentLanguage == (totalNumLanguages-1));
	}
	
	/// <summary>
	/// No initialisation or range check happens here. If this runs before the first initialising
	/// getter, InitLanguages later overwrites the value.
	/// </summary>
	public static void SetLanguage(int lang)
	{
		currentLanguage = lang;
	}
	
	public static void OffsetLanguage(int offset)
	{
		if(!isInitialised)
		{
			Initialise();

		}
		
		// Example with totalNumLanguages 2: from 1, +1 gives 2 and wraps to 0; from 0, -1 gives -1
		// and wraps to 1, the debug slot. Larger offsets land on an end rather than being taken
		// modulo.
		int lang = currentLanguage + offset;
		if(lang >= totalNumLanguages)
		{
			lang = 0;
		}
		else if(lang < 0)
		{
			lang = (totalNumLanguages-1);
		}		
		currentLanguage = lang;
	}

	public static string GetLanguageDisplayName()
	{
		if(!isInitialised)
		{
			Initialise();

		}
		
		string displaystr = string.Empty;
		// TryGetValue sets displaystr to null on a miss, so the string.Empty start value is not
		// what comes back then.
		s_LanguageDisplayNames.TryGetValue(currentLanguage, out displaystr);
		return displaystr;
	}
	
	public static int GetCurrentLanguage()
	{
		return currentLanguage;
	}	

	public static string GetFilenameForLanguage()
	{
		if(!isInitialised)
		{
			Initialise();

		}
		
		string filename = string.Empty;
		s_LanguageFileNames.TryGetValue(currentLanguage, out filename);
		return filename;
	}

	
	public static bool IsSupportedLanguage(SystemLanguage lang)
	{
		
		for(int i = 0; i < supportedLanguages.Length; i++)
		{
			if(lang == supportedLanguages[i])
			{
				return true;
			}
		}

		return false;
	}
	
	public static string GetLanguageCode(SystemLanguage lang)
	{
		
		for(int i = 0; i < supportedLanguages.Length; i++)
		{
			if(lang == supportedLanguages[i])
			{
				return languageCodes[i].ToLower(); 
			}
		}
		
		// An unsupported language falls back to the first code, lowercased, giving "ch".
		return languageCodes[0].ToLower();
	}
}
