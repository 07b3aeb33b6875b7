/*
 * Static helpers that read typed values from a parsed response dictionary. Each returns the given
 * default when the key is absent. The numeric getters also return the default when the value does
 * not implement IConvertible, and otherwise convert with System.Convert, so a numeric string
 * converts but a non-numeric one throws.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PTBackEndUtil
{
	// Methods
	public static string GetString(IDictionary<string, object> dict, string strKey, string strDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object data = dict[strKey];
			return data.ToString();
		}
		
		return strDefault;
	}
	
	public static int GetInt(IDictionary<string, object> dict, string strKey, int iDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object data = dict[strKey];
			
			IConvertible iCon = data as IConvertible;
			if(iCon != null)
			{
				// Convert.ToInt32 rounds a fractional value to the nearest even integer, so 2.5
				// becomes 2 and 3.5 becomes 4. A value beyond int range throws OverflowException.
				return Convert.ToInt32(iCon);
			}
			return iDefault;
		}
		
		return iDefault;
	}
	
	public static long GetLong(IDictionary<string, object> dict, string strKey, long iDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object data = dict[strKey];
			
			IConvertible iCon = data as IConvertible;
			if(iCon != null)
			{
				return Convert.ToInt64(iCon);
			}
			return iDefault;
		}
		
		return iDefault;
	}
	
	public static float GetFloat(IDictionary<string, object> dict, string strKey, float fDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object data = dict[strKey];
			
			IConvertible iCon = data as IConvertible;
			if(iCon != null)
			{
				return Convert.ToSingle(iCon);
			}
			return fDefault;
		}
		
		return fDefault;
	}

	public static double GetDouble(IDictionary<string, object> dict, string strKey, double fDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object data = dict[strKey];
			
			IConvertible iCon = data as IConvertible;
			if(iCon != null)
			{
				return Convert.ToDouble(iCon);
			}
			return fDefault;
		}
		
		return fDefault;
	}
	
	public static bool GetBool(IDictionary<string, object> dict, string strKey, bool bDefault)
	{
		if(dict.ContainsKey(strKey))
		{
			object data = dict[strKey];
			string strValue = data.ToString();
			
			// A present key never yields the default: anything but these five exact spellings is
			// false, e.g. "yes" or "tRue". A boxed bool true prints as "True" and so counts.
			if(strValue == "true" || strValue == "True" || strValue == "TRUE"
			 || strValue == "1" || strValue == "1.0")
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		return bDefault;
	}
	
	public static List<string> GetStringList(IDictionary<string, object> dict, string strKey)
	{
		List<string> returnValue = new List<string>();
		
		if(dict.ContainsKey(strKey))
		{
			IList<object> data = dict[strKey] as IList<object>;
			foreach(object o in data)
			{
				// Each element is stringified in order. A missing key yields an empty list.
				returnValue.Add(o.ToString());
			}
		}
		
		return returnValue;
	}
}
