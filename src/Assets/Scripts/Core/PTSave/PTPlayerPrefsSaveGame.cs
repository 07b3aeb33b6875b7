using System;
using System.Text;
using System.Globalization;

using UnityEngine;

/// <summary>
/// PTSaveGameInterface implementation that saves all its data in PlayerPrefs.
/// </summary>
public class PTPlayerPrefsSaveGame : PTSaveGameInterface
{
    /// <summary>
    /// Returns true if the given key has a value set.
    /// </summary>
    public bool ContainsKey(string strKey)
    {
        return PlayerPrefs.HasKey(strKey);
    }

    /// <summary>
    /// Commits any pending changes to disk.
    /// </summary>
    public void Commit()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Clears all data in the store.
    /// </summary>
    public void ClearAll()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Sets a string value in the store. Do not use the empty string
    /// because it is indistinguishable from an unset value (indeed,
    /// setting a string to the empty string is equivalent to unsetting
    /// it).
    /// </summary>
    public void SetString(string strKey, string strValue)
    {
        PlayerPrefs.SetString(strKey, strValue);
    }

    /// <summary>
    /// Sets an integer value in the store.
    /// </summary>
    public void SetInt(string strKey, int iValue)
    {
        PlayerPrefs.SetInt(strKey, iValue);
    }

    /// <summary>
    /// Sets a floating-point value in the store.
    /// </summary>
    public void SetFloat(string strKey, float fValue)
    {
        PlayerPrefs.SetFloat(strKey, fValue);
    }

    /// <summary>
    /// Sets a boolean value in the store.
    /// </summary>
    public void SetBool(string strKey, bool bValue)
    {
        // Stored as 1 or 0. GetBool treats any non-zero int as true, so a key written with
        // SetInt(5) reads back as true.
        PlayerPrefs.SetInt(strKey, bValue ? 1 : 0);
    }

    /// <summary>
    /// Sets a date value in the store. Any time value will be discarded.
    /// </summary>
    public void SetDate(string strKey, DateTime dtValue)
    {
        // Invariant culture keeps the digits and calendar fixed regardless of device locale. No
        // time part is stored, so GetDate returns midnight.
        PlayerPrefs.SetString(strKey, dtValue.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo));
    }

    /// <summary>
    /// Sets a date+time value in the store.
    /// </summary>
    public void SetDateTime(string strKey, DateTime dtValue)
    {
        // HH is 24-hour. Milliseconds and DateTimeKind are not stored, so values read back by
        // GetDateTime have Kind Unspecified.
        PlayerPrefs.SetString(strKey, dtValue.ToString("yyyyMMdd HH:mm:ss", DateTimeFormatInfo.InvariantInfo));
    }

    /// <summary>
    /// Returns the string value stored in the given key, or the default value
    /// if the key is unset.
    /// </summary>
    public string GetString(string strKey, string strDefault)
    {
        if (PlayerPrefs.HasKey(strKey))
        {
            // The HasKey check is needed because PlayerPrefs returns an empty string for a missing
            // key, which would hide the caller's default.
            return PlayerPrefs.GetString(strKey);
        }
        return strDefault;
    }

    /// <summary>
    /// Returns the integer value stored in the given key, or the default value
    /// if the key is unset.
    /// </summary>
    public int GetInt(string strKey, int iDefault)
    {
        if (PlayerPrefs.HasKey(strKey))
        {
            // Same reason: without the check, a missing key would read as 0.
            return PlayerPrefs.GetInt(strKey);
        }

        return iDefault;
    }

    /// <summary>
    /// Returns the float value stored in the given key, or the default value
    /// if the key is unset.
    /// </summary>
    public float GetFloat(string strKey, float fDefault)
    {
        if (PlayerPrefs.HasKey(strKey))
        {
            return PlayerPrefs.GetFloat(strKey);
        }

        return fDefault;
    }

    /// <summary>
    /// Returns the boolean value stored in the given key, or the default value
    /// if the key is unset.
    /// </summary>
    public bool GetBool(string strKey, bool bDefault)
    {
        if (PlayerPrefs.HasKey(strKey))
        {
            return PlayerPrefs.GetInt(strKey) != 0;
        }

        return bDefault;
    }
    /// <summary>
    /// Returns the date value stored in the given key, or the default value
    /// if the key is unset, or there is an invalid string stored in the key.
    /// </summary>
    public DateTime GetDate(string strKey, DateTime dtDefault)
    {
        if (PlayerPrefs.HasKey(strKey))
        {
            string strDate = PlayerPrefs.GetString(strKey);
            DateTime dtRet = new DateTime();
            // The format must match SetDate exactly. A value written by SetDateTime fails this
            // parse and gives the default.
            if (DateTime.TryParseExact(strDate, "yyyyMMdd",
                DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dtRet))
            {
                return dtRet;
            }
        }

        return dtDefault;
    }
    /// <summary>
    /// Returns the date+time value stored in the given key, or the default value
    /// if the key is unset, or there is an invalid string stored in the key.
    /// </summary>
    public DateTime GetDateTime(string strKey, DateTime dtDefault)
    {
        if (PlayerPrefs.HasKey(strKey))
        {
            string strDate = PlayerPrefs.GetString(strKey);
            DateTime dtRet = new DateTime();
            // A value written by SetDate has no time part and fails here, so date keys and
            // date+time keys cannot be read through each other.
            if (DateTime.TryParseExact(strDate, "yyyyMMdd HH:mm:ss",
                DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dtRet))
            {
                return dtRet;
            }
        }

        return dtDefault;
    }
}
