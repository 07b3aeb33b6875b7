/*
 * Shows one weapon stat either as a current/upgraded pair of labels or as a single value, toggling
 * which labels are active.
 */
using UnityEngine;

public class FrontEndWeaponStat : MonoBehaviour
{
	public UILabel m_CurValue;
	public UILabel m_UpgValue;
	public UILabel m_SingleValue;

	// Use this for initialization
	void Start ()
	{
	
	}

	/// <summary>
	/// Pair form: shows both the current and the upgraded label and hides the single one.
	/// </summary>
	public void Set( string strCurValue, string strUpgradeValue )
	{
		NGUITools.SetActive(m_CurValue.gameObject,    true); 
		NGUITools.SetActive(m_UpgValue.gameObject,    true); 
		NGUITools.SetActive(m_SingleValue.gameObject, false); 
		
		m_CurValue.text = strCurValue;
		m_UpgValue.text = strUpgradeValue;
	}

	/// <summary>
	/// Single form: the reverse, showing only m_SingleValue with the given text.
	/// </summary>
	public void Set( string strCurValue )
	{
		NGUITools.SetActive(m_CurValue.gameObject,    false);	  
		NGUITools.SetActive(m_UpgValue.gameObject,    false); 
		NGUITools.SetActive(m_SingleValue.gameObject, true); 
		
		m_SingleValue.text = strCurValue;
	}
}
