using System;

/// <summary>
/// Defines all the functions that should be available on any platform for saving data.
/// </summary>
public interface PTSaveGameInterface
{
	/// <summary>
	/// Whether or not the file already contains data stored under the given key.
	/// </summary>
	Boolean ContainsKey(String strKey);
	
	/// <summary>
	/// Commit the file to disk.
	/// </summary>
	void Commit();
	
	/// <summary>
	/// Clear all.
	/// </summary>
	void ClearAll();
	
	/// <summary>
	/// Sets the value.
	/// </summary>
	/// <param name='strKey'>
	/// Key to store the value under.
	/// </param>
	/// <param name='strValue'>
	/// The value to store.
	/// </param>
	void SetString(String strKey, String strValue);
	void SetInt(String strKey, Int32 iValue);
	void SetFloat(String strKey, Single fValue);
	void SetBool(String strKey, Boolean fValue);
	/// <summary>
	/// Date and DateTime have separate setters; read each back with the matching getter.
	/// </summary>
	void SetDate(String strKey, DateTime dtValue);
	void SetDateTime(String strKey, DateTime dtValue);

	/// <summary>
	/// Gets the value that is stored under the given key.
	/// </summary>
	/// <returns>
	/// The value.
	/// </returns>
	String		GetString(String strKey, String strDefault);
	/// <summary>
	/// A stored value equal to the default looks like a missing key; use ContainsKey to tell them
	/// apart.
	/// </summary>
	Int32		GetInt(String strKey, Int32 iDefault);
	Single		GetFloat(String strKey, Single fDefault);
	Boolean		GetBool(String strKey, Boolean bDefault);
	DateTime	GetDate(String strKey, DateTime dtDefault);
	DateTime	GetDateTime(String strKey, DateTime dtDefault);
};
