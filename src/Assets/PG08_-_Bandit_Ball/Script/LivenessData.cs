/*
 * Loads the activity meter's prizes from LivenessData.xml into one persistent component, which
 * Instance finds or creates under "[Initialisers]". Awake reads the file at once, so items is
 * filled as soon as the component exists. isDataLoadSucceed turns true only after every Item node
 * has been read.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Prizes of the daily activity meter, from LivenessData.xml:
// <LivenessData><Item Index="1" ItemID="Coin" ItemCount="500"/>...</LivenessData>
public class LivenessData : MonoBehaviour
{
    public bool isDataLoadSucceed = false;
    public List<LivenessDataItem> items = new List<LivenessDataItem>();
    private static LivenessData instance = null;
    public static LivenessData Instance()
    {
        // Searches the scene on every call; the static field is only written, never read first.
        instance = FindObjectOfType(typeof(LivenessData)) as LivenessData;

        if (instance == null)
        {
            var initializers = GameObject.Find("[Initialisers]");

            if (initializers == null)
            {
                initializers = new GameObject("[Initialisers]");
            }

            // AddComponent on an active object runs Awake straight away, so the returned instance
            // has already loaded its items.
            instance = initializers.AddComponent(typeof(LivenessData)) as LivenessData;
        }

        return instance;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Init();
    }

    void Init()
    {
        PTXmlDocument doc = new PTXmlDocument();

        try
        {
            doc.Load(new StringReader(FileUtility.LoadFileAsString("LivenessData.xml")));
        }
        catch
        {
            Debug.Log("***************************************************************");
            Debug.Log("   Unable to load LivenessData.xml, probably malformed XML!");
            Debug.Log("***************************************************************");

            DebugUtil.Assert(false, "LivenessData: Unable to load LivenessData.xml");
            return;
        }

        // Without a LivenessData root, items is left as it was and isDataLoadSucceed stays false.
        PTXmlNode rootnode = doc.SelectSingleNode("LivenessData");
        if (rootnode == null)
        {
            return;
        }

        items.Clear();
        foreach (PTXmlNode itemnode in rootnode.SelectNodes("Item"))
        {
            LivenessDataItem LDI = new LivenessDataItem();
            LDI.index = XmlUtil.GetInt(itemnode, "Index", 0);
            // Missing attributes fall back to Index 0, ItemID "[null]" and ItemCount 0. Only the
            // sprite from GetPropItem is kept; the name is dropped.
            LDI.ID = XmlUtil.GetString(itemnode, "ItemID", "[null]");
            LDI.Count = XmlUtil.GetInt(itemnode, "ItemCount", 0);
            string name;
            string sprite;
            PropBase.GetPropItem(LDI.ID, out name, out sprite);
            LDI.SpriteName = sprite;
            items.Add(LDI);
        }

        isDataLoadSucceed = true;
    }
}
