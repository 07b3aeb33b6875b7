/*
 * Downloads the announcement asset bundle from the server address held by ServerAddressRoot and
 * saves its bytes under the persistent data path, where ParseAnnouncementAsset reads the same file
 * name. The result goes into the static ParseAnnouncementAsset.DOWNLOAD_SUCCEED flag. It is false
 * when offline or on a request error, and true only after the file is saved.
 */
using System.Collections;
using UnityEngine;

public class DownloadAssetTest : MonoBehaviour
{
    public string URL;

    void Start()
    {
        URL = ServerAddressRoot.URL + "/Announcement.assetbundle";
        if (PTInternet.IsConnected())
        {
            StartCoroutine(DownloadAssetFromServer());
        }
        else
        {
            Debug.Log("Internet connection is down! Can't load announcement data form the internet");
            ParseAnnouncementAsset.DOWNLOAD_SUCCEED = false;
        }
    }

    IEnumerator DownloadAssetFromServer()
    {
        using (var www = new WWW(URL))
        {
            Debug.Log("===================================================================================");
            Debug.Log("Starting WWW ...");
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Download assetbundle failed: " + www.error);
                ParseAnnouncementAsset.DOWNLOAD_SUCCEED = false;
                yield break;
            }

            Debug.Log("Download assetbundle succeed! File size:" + www.bytes.LongLength);

            // SaveFile's default overWrite replaces any earlier copy. The using block then
            // disposes the request when the coroutine ends.
            FileUtility.SaveFile("Announcement.assetbundle", www.bytes);
            ParseAnnouncementAsset.DOWNLOAD_SUCCEED = true;
        }
    }
}
