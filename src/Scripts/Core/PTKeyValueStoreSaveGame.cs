using System;

/// <summary>
/// PTSaveGameInterface implementation that saves all its data in an
/// instance of the PTKeyValueStore object.
/// </summary>
public class PTKeyValueStoreSaveGame : PTSaveGameInterface
{
    /// <summary>
    /// Returns true if the given key has a value set.
    /// </summary>
    public bool ContainsKey(string strKey)
    {
        // Every member passes straight through to PTKeyValueStore. Empty-string handling, date
        // formats and persistence are decided there, not here.
        return m_Store.ContainsKey(strKey);
    }

    /// <summary>
    /// Commits any pending changes to disk.
    /// </summary>
    public void Commit()
    {
        m_Store.Save();
    }

    /// <summary>
    /// Clears all data in the store.
    /// </summary>
    public void ClearAll()
    {
        m_Store.ClearAll();
    }

    /// <summary>
    /// Sets a string value in the store. Do not use the empty string
    /// because it is indistinguishable from an unset value (indeed,
    /// setting a string to the empty string is equivalent to unsetting
    /// it).
    /// </summary>
    public void SetString(string strKey, string strValue)
    {
        m_Store.SetString(strKey, strValue);
    }

    /// <summary>
    /// Sets an integer value in the store.
    /// </summary>
    public void SetInt(string strKey, int iValue)
    {
        m_Store.SetInt(strKey, iValue);
    }

    /// <summary>
    /// Sets a floating-point value in the store.
    /// </summary>
    public void SetFloat(string strKey, float fValue)
    {
        m_Store.SetFloat(strKey, fValue);
    }

    /// <summary>
    /// Sets a boolean value in the store.
    /// </summary>
    public void SetBool(string strKey, bool bValue)
    {
        m_Store.SetBool(strKey, bValue);
    }

    /// <summary>
    /// Sets a date value in the store. Any time value will be discarded.
    /// </summary>
    public void SetDate(string strKey, DateTime dtValue)
    {
        // No date formatting happens here; whether a time part is kept depends on PTKeyValueStore.
        m_Store.SetDate(strKey, dtValue);
    }

    /// <summary>
    /// Sets a date+time value in the store.
    /// </summary>
    public void SetDateTime(string strKey, DateTime dtValue)
    {
        m_Store.SetDateTime(strKey, dtValue);
    }

    /// <summary>
    /// Returns the string value stored in the given key, or the default value
    /// if the key is unset.
    /// </summary>
    public string GetString(string strKey, string strDefault)
    {
        return m_Store.GetString(strKey, strDefault);
    }

    /// <summary>
    /// Returns the integer value stored in the given key, or the default value
    /// if the key is unset.
    /// </summary>
    public int GetInt(string strKey, int iDefault)
    {
        return m_Store.GetInt(strKey, iDefault);
    }

    /// <summary>
    /// Returns the float value stored in the given key, or the default value
    /// if the key is unset.
    /// </summary>
    public float GetFloat(string strKey, float fDefault)
    {
        return m_Store.GetFloat(strKey, fDefault);
    }

    /// <summary>
    /// Returns the boolean value stored in the given key, or the default value
    /// if the key is unset.
    /// </summary>
    public bool GetBool(string strKey, bool bDefault)
    {
        return m_Store.GetBool(strKey, bDefault);
    }

    /// <summary>
    /// Returns the date value stored in the given key, or the default value
    /// if the key is unset, or there is an invalid string stored in the key.
    /// </summary>
    public DateTime GetDate(string strKey, DateTime dtDefault)
    {
        return m_Store.GetDate(strKey, dtDefault);
    }

    /// <summary>
    /// Returns the date+time value stored in the given key, or the default value
    /// if the key is unset, or there is an invalid string stored in the key.
    /// </summary>
    public DateTime GetDateTime(string strKey, DateTime dtDefault)
    {
        return m_Store.GetDateTime(strKey, dtDefault);
    }

    /// <summary>
    /// Create the interface using the given store object to hold the key
    /// values.
    /// </summary>
    public PTKeyValueStoreSaveGame(PTKeyValueStore store)
    {
        // store must not be null, because every member dereferences it without a check.
        m_Store = store;
    }

    /// <summary>
    /// The store used to hold our key values.
    /// </summary>
    private PTKeyValueStore m_Store;
}
