using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
///  Loads a two column CSV resource (ID, text) into a string dictionary
/// </summary>
public class CSVDictionaryLoadSave
{
	// Reads Resources/<strFileName> (.csv or .txt). Each row's first field is the key and the second its value;
	// in debug mode the value is the key itself, so the IDs show on screen.
	public static void LoadCSVToDictionary(string strFileName, ref Dictionary<string, string> dict, bool bDebug)
	{
		if (dict == null)
		{
			dict = new Dictionary<string, string>();
		}

		TextAsset csvFile = Resources.Load(strFileName, typeof(TextAsset)) as TextAsset;
		if (csvFile == null)
		{
			Debug.LogError("CSVDictionaryLoadSave.LoadCSVToDictionary() - '" + strFileName + "' not found");
			return;
		}

		List<List<string>> rows = ParseCSV(csvFile.text);
		foreach (List<string> row in rows)
		{
			if (row.Count == 0)
			{
				continue;
			}

			string strKey = row[0].Trim();
			if (strKey == string.Empty)
			{
				continue;
			}

			string strValue = (row.Count > 1) ? row[1] : string.Empty;
			dict[strKey] = bDebug ? strKey : strValue;
		}

		Debug.Log("CSVDictionaryLoadSave.LoadCSVToDictionary() - loaded " + dict.Count + " entries from '" + strFileName + "'");
	}

	// Fields are split by commas; a quoted field may hold commas, line breaks and doubled quotes
	private static List<List<string>> ParseCSV(string strText)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool bInQuotes = false;
		bool bRowHasContent = false;

		for (int i = 0; i < strText.Length; ++i)
		{
			char c = strText[i];

			if (bInQuotes)
			{
				if (c == '"')
				{
					if (i + 1 < strText.Length && strText[i + 1] == '"')
					{
						field.Append('"');
						++i;
					}
					else
					{
						bInQuotes = false;
					}
				}
				else
				{
					field.Append(c);
				}
				continue;
			}

			if (c == '"')
			{
				bInQuotes = true;
				bRowHasContent = true;
			}
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Length = 0;
				bRowHasContent = true;
			}
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && i + 1 < strText.Length && strText[i + 1] == '\n')
				{
					++i;
				}

				if (bRowHasContent || field.Length > 0)
				{
					row.Add(field.ToString());
					rows.Add(row);
				}
				row = new List<string>();
				field.Length = 0;
				bRowHasContent = false;
			}
			else
			{
				field.Append(c);
				bRowHasContent = true;
			}
		}

		if (bRowHasContent || field.Length > 0)
		{
			row.Add(field.ToString());
			rows.Add(row);
		}

		return rows;
	}
}
