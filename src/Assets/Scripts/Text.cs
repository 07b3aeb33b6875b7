/*
 * Stores localized text statically: the first Get loads a language CSV into a dictionary keyed by
 * string ID, and UpdateStrings clears and reloads it. The remaining helpers build UI strings using
 * bracketed hex colour tags and currency icon tokens.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Text
{
	// Text Data
	private static Dictionary<string, string> s_TextDict = new Dictionary<string, string>();

	// Has this Text singleton been initialized?    
	private static bool s_bInitialised = false;

	public static Color ColorOrange = new Color(250.0f / 255.0f, 163.0f / 255.0f, 20.0f / 255.0f, 1.0f);
	public static Color ColorGreen = new Color(68.0f / 255.0f, 255.0f / 255.0f, 68.0f / 255.0f, 1.0f);

	public static void Initialise()
	{
		Debug.Log("Initialising TextText");

		UpdateStrings();

		s_bInitialised = true;
	}

	public static void UpdateStrings()
	{
		s_TextDict.Clear();
		CSVDictionaryLoadSave.LoadCSVToDictionary(PTLocalisation.GetFilenameForLanguage(), ref s_TextDict, PTLocalisation.IsDebug());
	}

	// Retrieves a piece of text given the text ID
	public static string Get(string strID)
	{
		string strReturn = string.Empty;

		if (!s_bInitialised)
		{
			Initialise();
		}

		s_TextDict.TryGetValue(strID, out strReturn);
	
		// Unknown or empty IDs give "[MISSING!]" instead of null or empty, so callers that pass
		// the result to string.Format still get text.
		if(strReturn == null || strReturn == string.Empty)
		{
			strReturn = "[MISSING!]";
		}
		
		return strReturn;
	}
	
	public static string GetIfSTR(string strMaybeAnID)
	{
		// Strings without the STR_ prefix are returned unchanged, so a name field can hold either
		// literal text or an ID.
		if(strMaybeAnID.StartsWith("STR_"))
		{
			return Get(strMaybeAnID);
		}
		
		return strMaybeAnID;
	}

	public static string Orange()
	{
		// This tag is the same colour as ColorOrange, with 250, 163 and 20 written in hex.
		return "[FAA314]";
	}

	public static string Green()
	{
		return "[44FF44]";
	}

	public static string Red()
	{
		return "[FF4444]";
	}

	public static string White()
	{
		return "[FFFFFF]";
	}

	public static string GetPageDots(int iSel, int iCount)
	{
		// For example, iSel 1 and iCount 4 give one dim dot, the white selected dot, then two dim
		// dots. Each dim dot takes two characters of a 32-character string, so more than 16 on
		// either side makes Substring throw.
		int iLeft = (iSel);
		int iRight = (iCount-iSel-1);
		
		string text = string.Format("[605080]{0}{1}{2}"
		                            , ". . . . . . . . . . . . . . . . ".Substring(0, iLeft * 2)
		                            , "[ffffff]. [605080]"
		                            , ". . . . . . . . . . . . . . . . ".Substring(0, iRight * 2));

		return text;
	}

	public static string CurrencySymbol(ECurrencyType eCurr)
	{
		switch(eCurr)
		{
		case ECurrencyType.Gold: return ":GOLD:";
		case ECurrencyType.Cash: return ":COIN:";
		case ECurrencyType.ModPoints: return ":MOD:";
		}
		
		return string.Empty;
	}

	public static string CurrencyDark(int iVal, ECurrencyType eCurr)
	{
		if(eCurr == ECurrencyType.Gold)
			return string.Format(":GOLD:{0:#,0}", iVal);
		if(eCurr == ECurrencyType.Cash)
			return string.Format(":COIN:{0:#,0}", iVal);
		if(eCurr == ECurrencyType.ModPoints) 
			return string.Format(":MOD:{0:#,0}", iVal);
		return "Unknown Currency!";
	}

	/// <summary>
	/// Groups thousands, showing 12500 as "12,500" in a comma culture, and resets the colour to
	/// white after the number; an unhandled currency returns "Unknown Currency!".
	/// </summary>
	public static string Currency(int iVal, ECurrencyType eCurr, bool bIncludeSymbol = true)
	{
		if(bIncludeSymbol)
		{
			if(eCurr == ECurrencyType.Gold) 
				return string.Format(":GOLD:[FFD347]{0:#,0}[FFFFFF]", iVal);
			if(eCurr == ECurrencyType.Cash) 
				return string.Format(":COIN:[87D2FF]{0:#,0}[FFFFFF]", iVal);
			if(eCurr == ECurrencyType.ModPoints) 
				return string.Format(":MOD:[9EFFD3]{0:#,0}[FFFFFF]", iVal);
		}
		else
		{
			if(eCurr == ECurrencyType.Gold) 
				return string.Format("[FFD347]{0:#,0}[FFFFFF]", iVal);
			if(eCurr == ECurrencyType.Cash) 
				return string.Format("[87D2FF]{0:#,0}[FFFFFF]", iVal);
			if(eCurr == ECurrencyType.ModPoints) 
				return string.Format("[9EFFD3]{0:#,0}[FFFFFF]", iVal);
		}

		return "Unknown Currency!";
	}
}
