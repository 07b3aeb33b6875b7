/*
 * Starts Umeng Analytics when the object starts, using the Android key from getID and the channel
 * "App Store", with logging turned on.
 */
using UnityEngine;
using Umeng;

public class UmengInit : MonoBehaviour {
    private const string iphoneId = "YOUR_UMENG_IPHONE_APPKEY";
    private const string ipadId = "YOUR_UMENG_IPAD_APPKEY";

    private const string androidId = "YOUR_UMENG_ANDROID_APPKEY";

    void Start()
    {
        Analytics.StartWithAppKeyAndChannelId(getID(), "App Store");
        Analytics.SetLogEnabled(true);
    }

    string getID()
    {
        return androidId;
    }
}
