/*
 * Loads the daily sign-in reward table from SignEverydayData.xml into an array indexed by day, and
 * keeps its object alive across scene loads. Instance() finds an existing component or adds one to
 * an [Initialisers] object, and Awake runs the load. isDataLoadSucceed turns true only when
 * parsing gets through to the end.
 */
using System.Collections;
using System.IO;
using System;
using UnityEngine;

public class SignEverydayDataStore : MonoBehaviour  {
    private static SignEverydayDataStore instance = null;
    public bool isDataLoadSucceed = false;
    private Hashtable map;
    public SignEverydayDataItem[] items;

    public static SignEverydayDataStore Instance() {
        instance = (SignEverydayDataStore)FindObjectOfType(typeof(SignEverydayDataStore));
        if (instance == null) {
            GameObject container = GameObject.Find("[Initialisers]");
            if (container == null) {
                container = new GameObject("[Initialisers]");
            }

            instance = (SignEverydayDataStore)container.AddComponent(typeof(SignEverydayDataStore));
        }

        return instance;
    }

    void Awake() {
        DontDestroyOnLoad(gameObject);
        Init();
    }

    private void Init() {
        PTXmlDocument xml = new PTXmlDocument();
        
        try {
            // A missing file makes LoadFileAsString return null, the StringReader constructor then
            // throws, and the call lands in the same catch as malformed XML.
            xml.Load(new StringReader(FileUtility.LoadFileAsString("SignEverydayData.xml")));
        }
        catch {
            Debug.Log("***************************************************************");
            Debug.Log("   Unable to load SignEverydayData.xml, probably malformed XML!");
            Debug.Log("***************************************************************");
            DebugUtil.Assert(false, "SignEverydayData: Unable to load SignEverydayData.xml");
            return;
        }

        PTXmlNode rootNode = xml.SelectSingleNode("SignEverydayData");
        if(rootNode == null) {
            return;
        }
        DebugUtil.Assert(rootNode != null, "SignEverydayData: Couldn't find root node");
        //Load ConfigData
        PTXmlNode configNode = rootNode.SelectSingleNode("ConfigData");
        int totalItems = XmlUtil.GetInt(configNode, "TotalItems", 0);
        if(totalItems <= 0) {
            return;  //no total items declared.
        }
        PTXmlNodeList itemsNodes = rootNode.SelectNodes("Item");
        // The declared total is capped by the number of Item nodes, and one extra slot lets
        // DayIndex 1..totalItems index the array directly, leaving slot 0 null. Example:
        // TotalItems 7 with 5 nodes gives length 6, and DayIndex 6 or 7 is skipped.
        totalItems = itemsNodes.Count < totalItems ? itemsNodes.Count : totalItems;
        items = new SignEverydayDataItem[totalItems+1];
        
        foreach (PTXmlNode node in itemsNodes) {
            int dayIndex = XmlUtil.GetInt(node, "DayIndex", 0);
            if(dayIndex > totalItems || dayIndex < 1) {
                continue;
            }
            SignEverydayDataItem item = new SignEverydayDataItem();
            item.ItemID = XmlUtil.GetString(node, "ItemID", "[null]");
            PropBase.GetPropItem(item.ItemID, out item.ItemName, out item.RewardSpriteName);

            item.ItemCount = XmlUtil.GetInt(node, "ItemCount", -1);
            // A repeated DayIndex overwrites the earlier item, and days with no node stay null.
            items[dayIndex] = item;
        }
        isDataLoadSucceed = true;
        Debug.Log("Read SignEveryData success!");
    }
}
/// <summary>
/// One day's reward. ItemCount is -1 when the XML omits it, and the name and sprite come from
/// PropBase.
/// </summary>
public class SignEverydayDataItem
{
    public string ItemID;
    public string ItemName;
    public string RewardSpriteName;
    public int ItemCount;
}
