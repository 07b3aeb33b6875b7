/*
 * Keeps typed settings as text in memory and saves them to one file as lines of the form
 * key=T:value, where T is a one-letter type code. Setters store the value's text and count each
 * key changed since the last save. Save writes the whole map only when that count is positive,
 * then resets it. Load reads the file through PTFile and merges the parsed lines into the map
 * without marking them changed; getters return the caller's default when a key is missing or its
 * text does not parse as the requested type.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


/// <summary>
/// One stored entry: its text, its type code, and whether it has already been counted in the
/// store's dirty count since the last save.
/// </summary>
class PTValue
{
	public PTDataType	m_eType;
    public string       m_strValue;
    public bool         m_bModified;

    public PTValue(string strValue, PTDataType eType, bool bModified)
    {
        m_strValue = strValue;
        m_eType = eType;
        m_bModified = bModified;
    }
}



public class PTKeyValueStore
{
    Dictionary<string, PTValue> m_Data = new Dictionary<string, PTValue>();
    /// <summary>
    /// Number of keys changed since the last save; Save writes nothing while it is zero.
    /// </summary>
    int m_iDirtyCount;
    string m_strFileName;

    public PTKeyValueStore( string strFileName )
    {
        m_strFileName = strFileName;
    }


    // logging
    static string s_LogPrefix = "PTKeyValueStore";
    public static void Log(string strString = "")
    {
        Debug.Log( strString );
    }


    // string representation of enum values
    static string[] s_aTypeIDs = new string[]
    {
        "S",
        "I",
        "F",
        "B",
        "D",
		"T",
    };

    // general data access
    public bool ContainsKey( string strKey )
    {
        return m_Data.ContainsKey( strKey );
    }

    // remove all data
    public void ClearAll()
    {
        // Counts every removed key as a change, so the next Save writes the now empty map.
        // Clearing 5 entries sets the count to 5, while clearing an empty store leaves it at 0 and
        // Save skips writing.
        m_iDirtyCount = m_Data.Count;
        m_Data.Clear();
    }

    // load
    public bool Load()
    {
        // Returns false without touching the map when the file cannot be loaded; otherwise, keys
        // already in memory stay unless the file overwrites them.
        MemoryStream stream = PTFile.LoadFileToMemoryStream( m_strFileName );
        if ( stream == null )
        {
            return false;
        }
        else
        {
            return Parse( stream );
        }
    }

    // save
    public void Save()
    {
        // Every entry is written, not only the changed ones, because each file line comes from the
        // whole map.
        if ( m_iDirtyCount > 0 )
        {
            PTFile.Save( m_strFileName, ConvertToMemoryStream() );
        }
        else
        {
			Log("PTKeyValueStore: Not saving '" + m_strFileName + "', no modified values" );
        }
    }


    // create a memory stream from this instance
    MemoryStream ConvertToMemoryStream()
    {
        MemoryStream stream = new MemoryStream();
        // The builder's maximum capacity of 4096 characters limits a single formatted line; a
        // longer line makes AppendFormat throw.
        StringBuilder sb = new StringBuilder(256, 4096);

        using(TextWriter writer = new StreamWriter( stream ) )
        {
            foreach( KeyValuePair<string, PTValue> pair in m_Data )
            {
                sb.Length = 0;
                sb.AppendFormat( "{0}={1}:{2}", pair.Key, s_aTypeIDs[(int)pair.Value.m_eType], pair.Value.m_strValue );
                string	strLine = sb.ToString();

                writer.WriteLine( strLine );
                // Each flag is cleared here and the count is reset below, so the next change to
                // any key counts again.
                pair.Value.m_bModified = false;
            }
            writer.Flush();
            stream.Flush();
            Log("PTKeyValueStore: Saving '" + m_strFileName + "', size=" + stream.Length + ", modified values: " + m_iDirtyCount );
        }

        m_iDirtyCount = 0;
        return stream;
    }


    // parse given memory stream
    bool Parse( MemoryStream Stream )
    {
        using(TextReader reader = new StreamReader( Stream ) )
        {
            string	strLine = reader.ReadLine();
            while( strLine != null )
            {
                if ( strLine[0] != '[' )	// ignore lines starting with [
                {
                    int	iPos = strLine.IndexOf('=');
                    if ( (iPos >= 0) && (strLine.Length >= (iPos+3)) )	// at least "x=y:z" expected
                    {
                        /// get key
                        string	strKey = strLine.Substring(0, iPos );

                        /// get value
                        string	strValue = strLine.Substring(iPos+3);

                        /// extract type
                        char cType = strLine[iPos+1];
                        PTDataType eType = TypeFromChar(cType);

                        // An unknown type letter aborts the whole load; lines already parsed stay
                        // in the map, and the method returns false.
                        if ( eType != PTDataType.Count )
                        {
                            /// store in map
                            m_Data[strKey] = new PTValue( strValue, eType, false );
                        }
                        else
                        {
                            Log("PTKeyValueStore: Can't parse line '" + strLine + "'! - Unknown datatype - Load failed!" );
                            reader.Close();
                            return false;
                        }
                    }
                    else
                    {
                        Log("PTKeyValueStore: Can't parse line '" + strLine + "'! - Load failed" );
                        reader.Close();
                        return false;
                    }
                }

                /// get next line
                strLine = reader.ReadLine();
            }

            reader.Close();
            Stream.Dispose();
        }

        return true;
    }


    // conversion of enum type to char
    PTDataType TypeFromChar(char cType)
    {
        // Position i of s_aTypeIDs must be the code for PTDataType value i, and PTDataType.Count
        // must not exceed the array length. Only the first character is compared, and Count
        // doubles as the result for an unknown code.
        for( int i = 0; i < (int)PTDataType.Count; i++ )
        {
            if ( cType == s_aTypeIDs[i][0] )
            {
                return (PTDataType)i;
            }
        }
        return PTDataType.Count;
    }


    // data modification methods
    void SetValue( string strKey, string strVal, PTDataType eType )
    {
        // An existing key keeps its original type and changes only when the new text differs. Each
        // key adds to the dirty count at most once until the next save, and a new key always
        // counts; for example, changing an existing value from 5 to 6 and then to 7 raises the
        // count by one.
        PTValue	pVal = null;

        if ( m_Data.TryGetValue( strKey, out pVal ) )
        {
            if ( pVal.m_strValue.Equals( strVal ) == false )
            {
                pVal.m_strValue = strVal;

                if ( pVal.m_bModified == false )
                {
                    pVal.m_bModified = true;
                    m_iDirtyCount++;
                }
            }
        }
        else
        {
            m_Data[strKey] = new PTValue( strVal, eType, true );
            m_iDirtyCount++;
        }
    }

    public void SetString(string strKey, string strValue)
    {
        SetValue( strKey, strValue, PTDataType.String );
    }

    public void SetInt(string strKey, int iValue)
    {
        SetValue( strKey, iValue.ToString(), PTDataType.Int );
    }

    public void SetFloat(string strKey, float fValue)
    {
        /// store float value in string to avoid rounding errors
        uint uiValue = System.BitConverter.ToUInt32( System.BitConverter.GetBytes( fValue ), 0 );
        // Example: 1.0f is stored as 1065353216, and GetFloat turns those bits back into exactly
        // 1.0f.
        SetValue( strKey, uiValue.ToString(), PTDataType.Float );
    }

    public void SetBool(string strKey, bool bValue)
    {
        SetValue( strKey, (bValue ? "1" : "0"), PTDataType.Bool );
    }

    public void SetDate(string strKey, DateTime dtValue)
    {
        // Invariant culture keeps the stored text independent of the device locale; the time of
        // day is dropped.
        SetValue( strKey, dtValue.ToString("yyyyMMdd", CultureInfo.InvariantCulture), PTDataType.Date );
    }

	public void SetDateTime(string strKey, DateTime dtValue)
	{
		// 24-hour time to the second; fractions of a second are dropped.
		SetValue( strKey, dtValue.ToString("yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture), PTDataType.DateTime );
	}

    // data retrieval methods
    public string GetString(string strKey, string strDefault)
    {
        PTValue	pVal = null;
        if ( m_Data.TryGetValue( strKey, out pVal ) )
        {
            // Returns the stored text whatever its type code.
            return pVal.m_strValue;
        }
        else
        {
            return strDefault;
        }
    }

    public int GetInt(string strKey, int iDefault)
    {
        PTValue	pVal = null;
        if ( m_Data.TryGetValue( strKey, out pVal ) )
        {
            int	iVal = 0;
            // Text that is not a valid int, such as 1.5 or an out-of-range number, falls back to
            // the default.
            if ( int.TryParse( pVal.m_strValue, out iVal ) )
            {
                return iVal;
            }
        }

        return iDefault;
    }

    public float GetFloat(string strKey, float fDefault)
    {
        PTValue	pVal = null;
        if ( m_Data.TryGetValue( strKey, out pVal ) )
        {
            uint uiVal = 0;

            // The text is read as raw float bits, so a plain number such as 42 yields a tiny
            // denormal value instead of 42.
            if ( uint.TryParse( pVal.m_strValue, out uiVal ) )
            {
                float fVal = System.BitConverter.ToSingle( System.BitConverter.GetBytes(uiVal), 0 );
                return fVal;
            }
        }

        return fDefault;
    }

    public bool GetBool(string strKey, bool bDefault)
    {
        PTValue	pVal = null;
        if ( m_Data.TryGetValue( strKey, out pVal ) )
        {
            // Any text other than exactly 1 reads as false.
            return pVal.m_strValue == "1";
        }

        return bDefault;
    }

    public DateTime GetDate(string strKey, DateTime dtDefault)
    {
        PTValue	pVal = null;
        if ( m_Data.TryGetValue( strKey, out pVal ) )
        {
            DateTime	dtVal = new DateTime();
            // A value written by SetDateTime does not match this exact format, so it yields the
            // default.
            if ( DateTime.TryParseExact( pVal.m_strValue, "yyyyMMdd", CultureInfo.InvariantCulture,
                                            DateTimeStyles.None, out dtVal ) )
            {
                return dtVal;
            }
        }

        return dtDefault;
    }

	public DateTime GetDateTime(string strKey, DateTime dtDefault)
	{
		PTValue	pVal = null;
		if ( m_Data.TryGetValue( strKey, out pVal ) )
		{
			DateTime	dtVal = new DateTime();
			if ( DateTime.TryParseExact( pVal.m_strValue, "yyyyMMdd HH:mm:ss", CultureInfo.InvariantCulture,
				DateTimeStyles.None, out dtVal ) )
			{
				return dtVal;
			}
		}
		
		return dtDefault;
	}

    // if data already exists it must of this type, using a different value type would cause near permanent data corruption
    void CheckTypeOnSet(string strKey, PTDataType eType)
    {
        PTValue	pVal = null;
        if ( m_Data.TryGetValue( strKey, out pVal ) )
        {
            // Asserts that an existing entry has the same type and that the key has no '=' or
            // newline, because Parse splits at the first '=' and reads one entry per line.
            DebugUtil.Assert( pVal.m_eType == eType,
                                            "PTKeyValueStore: '" + strKey + "' - Not the expected type!" );
        }
        if ( (strKey.Contains("=") == true) || (strKey.Contains("\n") == true) )
        {
            DebugUtil.Assert( false, "PTKeyValueStore: '" + strKey + "' - Contains invalid characters!" );
        }
    }

    // if data already exists it must of this type, to ensure retrieved data is of expected type
    void CheckTypeOnGet(string strKey, PTDataType eType, PTDataType eExpectedType)
    {
        DebugUtil.Assert( eType == eExpectedType,
            "PTKeyValueStore: '" + strKey + "' - Not the expected type!" );
    }
}
