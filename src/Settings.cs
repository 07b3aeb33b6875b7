/*
 * Holds the settings document as a list of records and answers typed look-ups by setting name,
 * platform and region. Load reads a file under Application.persistentDataPath and hands its text
 * to Parse, which replaces the records and keeps the accepted text so Save can write that text
 * back as it was. Each Get method asks Find for the best-matching record's string, then parses it.
 * The caller's default is returned when no record matches or the string does not parse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

// Server settings document (minstate.json, cached as ServerSettings.txt): a JSON array of records
//   { "setting": "GameSparks.Active", "platform": "gp", "region": "russia", "value": true }
// "platform" and "region" are optional; a look-up takes the record that matches the asked platform and
// region most closely (platform and region, then platform, then region, then neither).
public class Settings
{
	/// <summary>
	/// All four fields stay as text, and the Get methods convert the value on each read. A null or
	/// empty platform or region means the record applies to any platform or region.
	/// </summary>
	private class SettingsRecord
	{
		public string m_strSetting;
		public string m_strPlatform;
		public string m_strRegion;
		public string m_strValue;
	}

	private string m_strText = string.Empty;
	private List<SettingsRecord> m_Records = new List<SettingsRecord>();

	public Settings()
	{
	}

	/// <summary>
	/// The result of Parse is dropped, so text that does not parse leaves an empty Settings.
	/// </summary>
	public Settings(string text)
	{
		Parse(text);
	}

	private static string GetPath(string filename)
	{
		return Path.Combine(Application.persistentDataPath, filename);
	}

	/// <summary>
	/// Returns false when the file is missing, when reading it throws an IOException, or when Parse
	/// rejects the text. In the first two cases Parse is never reached, so the current records
	/// stay. Exceptions other than IOException are not caught here.
	/// </summary>
	public bool Load(string filename)
	{
		string path = GetPath(filename);
		if (!File.Exists(path))
		{
			Debug.Log("Settings: no file " + path);
			return false;
		}

		try
		{
			return Parse(File.ReadAllText(path));
		}
		catch (IOException e)
		{
			Debug.Log("Settings: unable to read " + path + ": " + e.Message);
			return false;
		}
	}

	public void Save(string filename)
	{
		string path = GetPath(filename);
		try
		{
			// Creates any folder named in filename. Nothing happens if the folder already exists.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Writes the last text Parse accepted. If the last parse failed, or none has run, this
			// is an empty string.
			File.WriteAllText(path, m_strText);
		}
		catch (IOException e)
		{
			Debug.Log("Settings: unable to write " + path + ": " + e.Message);
		}
	}

	private bool Parse(string text)
	{
		// Cleared before any check, so every failing path below leaves empty settings rather than
		// the previous ones.
		m_Records.Clear();
		m_strText = string.Empty;

		if (string.IsNullOrEmpty(text))
		{
			return false;
		}

		// Records are built in a local list and swapped in only at the end, so a JsonException
		// halfway through leaves m_Records empty rather than half filled.
		List<SettingsRecord> records = new List<SettingsRecord>();
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(text))
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Array)
				{
					Debug.Log("Settings: the document is not a list of settings");
					return false;
				}

				foreach (JsonElement entry in doc.RootElement.EnumerateArray())
				{
					// Non-object entries are skipped silently: in [1, {...}] only the object is
					// read.
					if (entry.ValueKind != JsonValueKind.Object)
					{
						continue;
					}

					SettingsRecord record = new SettingsRecord();
					record.m_strSetting = GetText(entry, "setting");
					record.m_strPlatform = GetText(entry, "platform");
					record.m_strRegion = GetText(entry, "region");
					record.m_strValue = GetText(entry, "value");

					// A record needs a non-empty setting name and a value that GetText could turn
					// into text. A value of null, an object or an array drops the record, while a
					// missing platform or region does not.
					if (string.IsNullOrEmpty(record.m_strSetting) || record.m_strValue == null)
					{
						continue;
					}

					records.Add(record);
				}
			}
		}
		catch (JsonException e)
		{
			Debug.Log("Settings: malformed settings: " + e.Message);
			return false;
		}

		m_Records = records;
		m_strText = text;
		return true;
	}

	private static string GetText(JsonElement entry, string name)
	{
		JsonElement element;
		if (!entry.TryGetProperty(name, out element))
		{
			return null;
		}

		// Numbers keep their raw JSON text, so 1.50 stays "1.50" and 1e3 stays "1e3"; GetInt then
		// rejects "1e3" and returns its default. JSON null, objects and arrays give null, the same
		// as a missing property.
		switch (element.ValueKind)
		{
		case JsonValueKind.String:
			return element.GetString();
		case JsonValueKind.Number:
			return element.GetRawText();
		case JsonValueKind.True:
			return "true";
		case JsonValueKind.False:
			return "false";
		}
		return null;
	}

	// The value of the closest record for this platform and region, or null
	private string Find(string key, string platform, string region)
	{
		string strValue = null;
		int iBestScore = -1;

		// Only a strictly higher score replaces the current choice, so among duplicates with equal
		// scores the first record wins.
		foreach (SettingsRecord record in m_Records)
		{
			if (record.m_strSetting != key)
			{
				continue;
			}

			int iScore = 0;
			if (!string.IsNullOrEmpty(record.m_strPlatform))
			{
				// Compared without regard to case. When the asked platform is null, a record
				// naming a platform never matches, so only unqualified records take part.
				if (string.Compare(record.m_strPlatform, platform, StringComparison.OrdinalIgnoreCase) != 0)
				{
					continue;
				}
				iScore += 2;
			}
			if (!string.IsNullOrEmpty(record.m_strRegion))
			{
				if (string.Compare(record.m_strRegion, region, StringComparison.OrdinalIgnoreCase) != 0)
				{
					continue;
				}
				iScore += 1;
			}

			// Example: records {gp, value A}, {russia, value B} and {no qualifiers, value C}.
			// Asking for gp/russia scores them 2, 1 and 0 and returns A; asking for ios/russia
			// returns B.
			if (iScore > iBestScore)
			{
				iBestScore = iScore;
				strValue = record.m_strValue;
			}
		}

		return strValue;
	}

	public bool GetBool(string key, bool defaultValue, string platform, string region)
	{
		string strValue = Find(key, platform, region);
		if (strValue == null)
		{
			return defaultValue;
		}

		bool bValue;
		// bool.TryParse accepts "true" or "false" in any case. After that, integers are read, so
		// "0" gives false and "2" gives true. "1.0" fails both, is logged and gives the default.
		if (bool.TryParse(strValue.Trim(), out bValue))
		{
			return bValue;
		}

		int iValue;
		if (int.TryParse(strValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue))
		{
			return iValue != 0;
		}

		Debug.Log("Settings: " + key + " is not a bool: " + strValue);
		return defaultValue;
	}

	public int GetInt(string key, int defaultValue, string platform, string region)
	{
		string strValue = Find(key, platform, region);
		if (strValue == null)
		{
			return defaultValue;
		}

		int iValue;
		if (int.TryParse(strValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue))
		{
			return iValue;
		}

		Debug.Log("Settings: " + key + " is not an int: " + strValue);
		return defaultValue;
	}

	public float GetFloat(string key, float defaultValue, string platform, string region)
	{
		string strValue = Find(key, platform, region);
		if (strValue == null)
		{
			return defaultValue;
		}

		float fValue;
		// The invariant culture makes "1.5" parse whatever the device locale, and whole numbers
		// such as "3" parse as well.
		if (float.TryParse(strValue.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
		{
			return fValue;
		}

		Debug.Log("Settings: " + key + " is not a float: " + strValue);
		return defaultValue;
	}

	public string GetString(string key, string defaultValue, string platform, string region)
	{
		string strValue = Find(key, platform, region);
		if (strValue == null)
		{
			return defaultValue;
		}
		// Unlike the other getters, the string is returned untrimmed.
		return strValue;
	}

	public DateTime GetDateTime(string key, DateTime defaultValue, string platform, string region)
	{
		string strValue = Find(key, platform, region);
		if (strValue == null)
		{
			return defaultValue;
		}

		DateTime dtValue;
		// RoundtripKind keeps the kind given by the text: a trailing Z gives Utc, and no zone
		// gives Unspecified.
		if (DateTime.TryParse(strValue.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dtValue))
		{
			return dtValue;
		}

		Debug.Log("Settings: " + key + " is not a date: " + strValue);
		return defaultValue;
	}

	public TimeSpan GetTimeSpan(string key, TimeSpan defaultValue, string platform, string region)
	{
		string strValue = Find(key, platform, region);
		if (strValue == null)
		{
			return defaultValue;
		}

		TimeSpan tsValue;
		// Example: "01:30:00" is 90 minutes, while a bare "2" is read as 2 days.
		if (TimeSpan.TryParse(strValue.Trim(), CultureInfo.InvariantCulture, out tsValue))
		{
			return tsValue;
		}

		Debug.Log("Settings: " + key + " is not a time span: " + strValue);
		return defaultValue;
	}

	public PTVersionNumber GetVersionNumber(string key, PTVersionNumber defaultValue, string platform, string region)
	{
		string strValue = Find(key, platform, region);
		if (strValue == null)
		{
			return defaultValue;
		}
		// The default is used only when no record matches. A record that is present but malformed
		// goes straight to ConvertFromString unchecked.
		return PTVersionNumber.ConvertFromString(strValue);
	}
}
