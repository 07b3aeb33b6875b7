using System.IO;
using UnityEngine;

// The XML data files kept in the persistent data path (LuckDrawData.xml, SignEverydayData.xml,
// ModPriceData.xml, LivenessData.xml...), read through FileUtility
public class XmlVersionCtrl
{
    public static void deleteAllXml()
    {
        if (Directory.Exists(FileUtility.PATH))
        {
            foreach (string path in Directory.GetFiles(FileUtility.PATH, "*.xml"))
            {
                string fileName = Path.GetFileName(path);
                Debug.Log("XmlVersionCtrl: deleting " + fileName);
                FileUtility.DeleteFile(fileName);
            }
        }

        Sky_setting.XmlFileNameWhichChanged = string.Empty;
    }
}
