/*
 * Caches the UILabel on its own GameObject at Start, then each frame logs the backend user ID and
 * builds a debug text of server region and cached device token.
 */
using UnityEngine;


public class PTBackEndAuthDebug : MonoBehaviour
{
	private UILabel m_Label;

	// Use this for initialization
	void Start()
	{
		m_Label = gameObject.GetComponent<UILabel> ();
	}
	
	// Update is called once per frame
	void Update()
	{
		string deviceTokentxt = string.Empty;
		deviceTokentxt = "\nDevice APN Token Cached: " + PTNotifications.GetCachedDeviceToken();
		
		// This runs before the support check, so it logs once per frame even when the backend is
		// disabled.
		Debug.Log ("*** player id" + PTBackEnd.GetUserID());
		string strTmp = "\nDevice Region: "+ PTServerSettings.GetInstance().GetRegion() + deviceTokentxt;
		
		if(!PTBackEnd.IsSupported())
		{
			return;
		}
	}
}
