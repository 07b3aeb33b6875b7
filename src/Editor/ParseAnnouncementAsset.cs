/*
 * Shows the saved announcement image once per run. The first instance to start loads the bundle
 * from the persistent data path and puts its texture on the UI texture. Any later instance hides
 * itself and switches straight to the ChallengeMap screen. The static hasShowed flag is shared by
 * all instances and is set before loading begins, so a failed load still counts as shown.
 */
using System.Collections;
using UnityEngine;

public class ParseAnnouncementAsset : MonoBehaviour
{
    public static bool DOWNLOAD_SUCCEED = false;
    public UITexture texture;
    public static bool hasShowed;
    public string URL;

    void Start()
    {
        URL = "file:///" + Application.persistentDataPath + "/Announcement.assetbundle";
        texture.mainTexture = null;
        if (!hasShowed)
        {
            hasShowed = true;
            StartCoroutine(ParseAsset());
        }
        else
        {
            transform.localScale = new Vector3(0, 0, 0);
            UIScreenManager.GetInstance().ActivateScreen("ChallengeMap", EUIScreenActivate.Normal);
        }
    }

    IEnumerator ParseAsset()
    {
        var www = new WWW(URL);
        Debug.Log("Starting WWW ...");
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Get assetbundle failed: " + www.error);
            yield break;
        }
        Debug.Log("Get assetbundle succeed! File Size:" + www.bytes.LongLength);
        // Bytes that are not a valid asset bundle give null here, and the texture stays cleared.
        var bundle = www.assetBundle;
        if (bundle == null)
        {
            Debug.Log("Get assetbundle failed: bundle is null");
            yield break;
        }
        texture.mainTexture = bundle.Load("Announcement") as Texture;
    }
}
