/*
 * Reads a PTXmlNode's attributes as string, int, float or bool. Every typed reader goes through
 * GetString, so a null node or a missing attribute quietly gives the caller's default. A value
 * that is present but won't parse logs a warning and also gives the default.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
///  Typed reads of a PTXmlNode's attributes, falling back to a default when the node or attribute is missing
/// </summary>
public class XmlUtil
{
	public static string GetString(PTXmlNode node, string strAttribute, string strDefault)
	{
		if (node == null)
		{
			return strDefault;
		}

		string strValue = node.GetAttribute(strAttribute);
		if (strValue == null)
		{
			return strDefault;
		}

		return strValue;
	}

	public static int GetInt(PTXmlNode node, string strAttribute, int iDefault)
	{
		string strValue = GetString(node, strAttribute, null);
		if (strValue == null)
		{
			return iDefault;
		}

		int iValue;
		// Invariant culture and trimming make " 42 " parse as 42 on any device locale, while "4.2"
		// or "1e3" are rejected under NumberStyles.Integer.
		if (int.TryParse(strValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue))
		{
			return iValue;
		}

		Debug.LogWarning("XmlUtil.GetInt() - <" + node.Name + " " + strAttribute + "=\"" + strValue + "\"> is not an integer");
		return iDefault;
	}

	public static float GetFloat(PTXmlNode node, string strAttribute, float fDefault)
	{
		string strValue = GetString(node, strAttribute, null);
		if (strValue == null)
		{
			return fDefault;
		}

		float fValue;
		// Invariant culture keeps the decimal point a dot whatever the device locale, so "1.5"
		// reads as 1.5 and "1,5" is rejected.
		if (float.TryParse(strValue.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
		{
			return fValue;
		}

		Debug.LogWarning("XmlUtil.GetFloat() - <" + node.Name + " " + strAttribute + "=\"" + strValue + "\"> is not a number");
		return fDefault;
	}

	// Accepts true/false, yes/no and 1/0 in any case
	public static bool GetBool(PTXmlNode node, string strAttribute, bool bDefault)
	{
		string strValue = GetString(node, strAttribute, null);
		if (strValue == null)
		{
			return bDefault;
		}

		switch (strValue.Trim().ToLowerInvariant())
		{
			case "true":
			case "yes":
			case "1":
				return true;
			case "false":
			case "no":
			case "0":
				return false;
		}

		Debug.LogWarning("XmlUtil.GetBool() - <" + node.Name + " " + strAttribute + "=\"" + strValue + "\"> is not a bool");
		return bDefault;
	}
}
