/*
 * Holds two app-key constants. Start is empty and getID returns an empty string.
 */
using UnityEngine;

public class adviewInit : MonoBehaviour {

	private const string iphoneId = "YOUR_ADVIEW_IPHONE_APPKEY";
	private const string ipadId = "YOUR_ADVIEW_IPAD_APPKEY";
	
	void Start () {
	
	}
	string getID(){
		return string.Empty;
	}
}
