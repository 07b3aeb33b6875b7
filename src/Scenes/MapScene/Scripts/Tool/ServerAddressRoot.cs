/*
 * Supplies the content and time server addresses; values saved in PlayerPrefs take the place of
 * the built-in defaults.
 */
using UnityEngine;

public class ServerAddressRoot
{
    private static string url = "http://files.service.example:8051/stfile/stage/android/gunfinger/Other/1.0.3";
    private static string timeurl = "http://203.0.113.10:8057/get_stamp_time";
    public static string url_2 = "http://files.service.example:8051/stfile/live/android/gunfinger/Other/1.0.3";
    public static string url_1 = "http://172.16.15.26:8080/GunFinger/Android/1.0.3";
    public static string SAVERADDRESS = "ServerAddress";
    public static string TIMEADDRESS = "TimeServerAddress";

    public static string URL
    {
        get
        {
                // When nothing is saved, url_2 is written to PlayerPrefs first, so the value
                // returned always comes from PlayerPrefs and later reads skip this branch.
                url = PlayerPrefs.GetString(SAVERADDRESS, string.Empty);
                if (url == null || url == string.Empty)
                {
                    Debug.Log("Server Address is not found in data file,write in it now");
                    PlayerPrefs.SetString(SAVERADDRESS, url_2); 
                    url = url_2;
                }
            return PlayerPrefs.GetString(SAVERADDRESS);
        }
    }
    public static string TimeURL
    {
        get
        {
            // Unlike URL, this getter returns the default without saving it.
            return PlayerPrefs.GetString(TIMEADDRESS, timeurl);
        }
    }
}
