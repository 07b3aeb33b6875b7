/*
 * Loads the lucky-draw reward table from LuckDrawData.xml into an array of eight slots indexed by
 * each item's Index. Instance finds an existing component or adds one to an "[Initialisers]"
 * GameObject, creating that object if needed. Awake keeps the object across scenes and loads the
 * data. isDataLoadSucceed becomes true only after every Item has been stored.
 */
using System;
using System.IO;
using UnityEngine;

public class LuckDrawData : MonoBehaviour
{
    public bool isDataLoadSucceed = false;
    public LuckDrawDataItem[] items;
    private static LuckDrawData instance = null;
    public static LuckDrawData Instance()
    {
        // The scene is searched on every call, so the static field is reassigned each time.
        instance = FindObjectOfType(typeof(LuckDrawData)) as LuckDrawData;

        if (instance == null)
        {
            var initializers = GameObject.Find("[Initialisers]");

            // Initializer container doesn't exist; let's create one.
            if (initializers == null)
            {
                initializers = new GameObject("[Initialisers]");
            }

            // AddComponent on this new, active object runs Awake at once, so the data is loaded
            // before Instance returns.
            instance = initializers.AddComponent(typeof(LuckDrawData)) as LuckDrawData;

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
            doc.Load(new StringReader(FileUtility.LoadFileAsString("LuckDrawData.xml")));
        }
        catch
        {
            Debug.Log("***************************************************************");
            Debug.Log("   Unable to load LuckDrawData.xml, probably malformed XML!");
            Debug.Log("***************************************************************");

            DebugUtil.Assert(false, "LuckDrawData: Unable to load LuckDrawData.xml");
            return;
        }

        PTXmlNode rootnode = doc.SelectSingleNode("LuckDrawData");
        if (rootnode == null)
        {
            return;
        }

        DebugUtil.Assert(rootnode != null, "LuckDrawData: Couldn't find root node");
        PTXmlNodeList itemnodes = rootnode.SelectNodes("Item");

        // Index n goes to slot n-1, for example Index 3 into items[2]. Slots without an Item stay
        // null, and a later duplicate Index overwrites the earlier one.
        items = new LuckDrawDataItem[8];
        foreach (PTXmlNode itemnode in itemnodes)
        {
            int ind = 0;
            try
            {
                ind = int.Parse(XmlUtil.GetString(itemnode, "Index", "00"));
            }
            catch (UnityException)
            {
                Debug.Log("Unrecognized day index,it must be in range of 1 to 15");
            }

            LuckDrawDataItem LDDI = new LuckDrawDataItem();
            LDDI.ID = XmlUtil.GetString(itemnode, "ItemID", "[null]");
            LDDI.Count = XmlUtil.GetInt(itemnode, "ItemCount", 0);
            LDDI.Probability = XmlUtil.GetInt(itemnode, "Probability", 0);
            string ID = LDDI.ID;
            string name;
            string sprite;
            // The display name and sprite come from the item ID through the out parameters.
            PropBase.GetPropItem(ID, out name, out sprite);
            LDDI.Name = name;
            LDDI.SpriteName = sprite;
            items[ind - 1] = LDDI;
        }

        isDataLoadSucceed = true;

    }
}
/// <summary>
/// Holds one reward entry: ID, display name, sprite, count and integer probability weight from the
/// XML.
/// </summary>
public class LuckDrawDataItem
{
    public string ID;
    public string Name;
    public string SpriteName;
    public int Count;
    public int Probability;

    public LuckDrawDataItem() {
    }
}
