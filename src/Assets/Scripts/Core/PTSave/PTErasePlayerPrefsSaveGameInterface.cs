using System;

/// <summary>
/// PTSaveGameInterface implementation that erases all its data in
/// PlayerPrefs, but loads from another PTSaveInterface. This is useful
/// when upgrading something in PlayerPrefs to something in a safer
/// format.
/// </summary>
public class PTErasePlayerPrefsSaveGameInterface : PTSaveGameInterface
{
    /// <summary>
    /// Pass-thru to PlayerPrefs.
    /// </summary>
    public bool ContainsKey(string strKey)
    {
        // Looks only at PlayerPrefs, not the load interface. This can be false while the Get
        // methods still return a loaded value.
        return UnityEngine.PlayerPrefs.HasKey(strKey);
    }

    /// <summary>
    /// Pass-thru to PlayerPrefs.
    /// </summary>
    public void Commit()
    {
        // Persists the deletions made by the setters.
        UnityEngine.PlayerPrefs.Save();
    }

    /// <summary>
    /// Pass-thru to PlayerPrefs.
    /// </summary>
    public void ClearAll()
    {
        // Wipes every PlayerPrefs key, including keys this save never wrote, such as the cached
        // device token. The load interface is left untouched.
        UnityEngine.PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Blocked; erases any existing value.
    /// </summary>
    public void SetString(string strKey, string strValue)
    {
        // The value is ignored: writing only removes the key from PlayerPrefs, and a key that is
        // absent there is left alone. A later Get still reads the load interface, not the value
        // passed here.
        if (ContainsKey(strKey))
        {
            UnityEngine.PlayerPrefs.DeleteKey(strKey);
        }
    }

    /// <summary>
    /// Blocked; erases any existing value.
    /// </summary>
    public void SetInt(string strKey, int iValue)
    {
        if (ContainsKey(strKey))
        {
            UnityEngine.PlayerPrefs.DeleteKey(strKey);
        }
    }

    /// <summary>
    /// Blocked; erases any existing value.
    /// </summary>
    public void SetFloat(string strKey, float fValue)
    {
        if (ContainsKey(strKey))
        {
            UnityEngine.PlayerPrefs.DeleteKey(strKey);
        }
    }

    /// <summary>
    /// Blocked; erases any existing value.
    /// </summary>
    public void SetBool(string strKey, bool bValue)
    {
        if (ContainsKey(strKey))
        {
            UnityEngine.PlayerPrefs.DeleteKey(strKey);
        }
    }

    /// <summary>
    /// Blocked; erases any existing value.
    /// </summary>
    public void SetDate(string strKey, DateTime dtValue)
    {
        if (ContainsKey(strKey))
        {
            UnityEngine.PlayerPrefs.DeleteKey(strKey);
        }
    }

    /// <summary>
    /// Blocked; erases any existing value.
    /// </summary>
    public void SetDateTime(string strKey, DateTime dtValue)
    {
        if (ContainsKey(strKey))
        {
            UnityEngine.PlayerPrefs.DeleteKey(strKey);
        }
    }

    /// <summary>
    /// Pass-thru to the load interface.
    /// </summary>
    public string GetString(string strKey, string strDefault)
    {
        // All reads go to the load interface, so calling the setters here never changes what is
        // returned.
        return m_LoadInterface.GetString(strKey, strDefault);
    }

    /// <summary>
    /// Pass-thru to the load interface.
    /// </summary>
    public int GetInt(string strKey, int iDefault)
    {
        return m_LoadInterface.GetInt(strKey, iDefault);
    }

    /// <summary>
    /// Pass-thru to the load interface.
    /// </summary>
    public float GetFloat(string strKey, float fDefault)
    {
        return m_LoadInterface.GetFloat(strKey, fDefault);
    }

    /// <summary>
    /// Pass-thru to the load interface.
    /// </summary>
    public bool GetBool(string strKey, bool bDefault)
    {
        return m_LoadInterface.GetBool(strKey, bDefault);
    }

    /// <summary>
    /// Pass-thru to the load interface.
    /// </summary>
    public DateTime GetDate(string strKey, DateTime dtDefault)
    {
        return m_LoadInterface.GetDate(strKey, dtDefault);
    }

    /// <summary>
    /// Pass-thru to the load interface.
    /// </summary>
    public DateTime GetDateTime(string strKey, DateTime dtDefault)
    {
        return m_LoadInterface.GetDateTime(strKey, dtDefault);
    }

    /// <summary>
    /// Create the interface using the given PTSaveGameInterface object to load the key
    /// values.
    /// </summary>
    public PTErasePlayerPrefsSaveGameInterface(PTSaveGameInterface loadInterface)
    {
        // loadInterface must not be null, because every Get dereferences it without a check.
        m_LoadInterface = loadInterface;
    }

    /// <summary>
    /// The interface used to load our key values.
    /// </summary>
    private PTSaveGameInterface m_LoadInterface;
}
