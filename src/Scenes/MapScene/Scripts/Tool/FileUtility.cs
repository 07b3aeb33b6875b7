/*
 * Static helpers that read, write and delete files directly under PATH, addressed by a name
 * relative to it. When overWrite is true the writers delete an existing file first; otherwise they
 * leave it untouched. The readers return null when the file cannot be opened. Text saved with
 * SaveFile(string) gains a trailing line break, and LoadFileAsString drops it, along with every
 * other break, when it joins the lines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
public class FileUtility : MonoBehaviour {
    /// <summary>
    /// Read once when the class is first used; every method builds paths as PATH + "/" + name.
    /// </summary>
    static public string PATH = Application.persistentDataPath;

    //-------------------------
    public static void SaveFileToPersistentDataPath(string resourceFileName, string targetFileName, bool overWrite = true) {
        Debug.Log("Current Data Path:" + PATH);
        // Resources.Load takes names without an extension, so "a.bytes" becomes "a"; a dot at
        // index 0 is kept. A missing resource, an asset that is not a TextAsset, or a failed write
        // throws inside the try and ends the call with nothing written.
        int dotindex = resourceFileName.LastIndexOf('.');
        if(dotindex > 0) {
            resourceFileName = resourceFileName.Substring(0, dotindex);
        }
        try {
            TextAsset asset = (TextAsset)Resources.Load(resourceFileName);
            SaveFile(targetFileName, asset.bytes, overWrite:overWrite);
        } catch {

        }
    }
    //--------------------------
    public static bool IsFileExist (string fileName) {
        FileInfo file = new FileInfo(PATH + "/" + fileName);
        return file.Exists;
    }
    //---------------------------
    public static void DeleteFile(string fileName) {        
        if(IsFileExist(fileName)) {
            File.Delete(PATH + "/" + fileName);
        }
    }
    public static void SaveFile(string fileName, byte[] data, int length=-1 ,bool overWrite = true) {
        if(overWrite && IsFileExist(fileName)) {
            DeleteFile(fileName);
        }

        // A length of -1 or one beyond the array means the whole array; otherwise only the first
        // length bytes are written, e.g. 4 of a 10-byte array.
        if(length > data.Length || length == -1){
            length = data.Length;
        }

        Stream sw;
        FileInfo file = new FileInfo(PATH + "/" + fileName);
        // An existing file reaches the else branch only when overWrite is false, and it is then
        // kept unchanged.
        if (!file.Exists) {
            sw = file.Create();
        } else {
            Debug.Log("File already exists!");
            return;
        }
        sw.Write(data, 0, length);
        sw.Close();
        sw.Dispose();
    }

    public static void SaveFile(string fileName, string data, bool overWrite = true) {
        if (overWrite && IsFileExist(fileName)) {
            DeleteFile(fileName);
        }

        StreamWriter sw;
        FileInfo file = new FileInfo(PATH + "/" + fileName);
        if (!file.Exists) {
            sw = file.CreateText();
        } else {
            Debug.Log("File already exists!");
            return;
        }
        sw.WriteLine(data);
        sw.Close();
        sw.Dispose();
    }
    //---------------------------
    public static string LoadFileAsString(string fileName) {
        string str = string.Empty;
        StreamReader sr = null;
        try {
            sr = File.OpenText(PATH + "/" + fileName);
        } catch (System.Exception) {
            return null;
        }
        string line;
        
        // Lines are joined with no separator, so two lines "a" and "b" load as "ab"; an empty file
        // gives an empty string.
        while ((line = sr.ReadLine()) != null) {
            str += line;
        }
        sr.Close();
        sr.Dispose();
        return str;
    }
    //---------------------------
    public static ArrayList LoadFileAsStringArray(string name) {
        StreamReader sr = null;
        try {
            sr = File.OpenText(PATH + "/" + name);
        } catch (System.Exception) {
            return null;
        }
        string line;
        ArrayList arrlist = new ArrayList();
        while ((line = sr.ReadLine()) != null) {
            arrlist.Add(line);
        }
        sr.Close();
        sr.Dispose();
        return arrlist;
    }

    //------------------------------------功能测试代码--------------------------------------------------------------
    IEnumerator LoadModelFromLocal(string path, string name) {
        MonoBehaviour.print("file:///" + path + "/" + name);
        WWW w = new WWW("file:///" + path + "/" + name);
        yield return w;
        if(w.isDone) {
            GameObject.Instantiate(w.assetBundle.mainAsset);
        }
    }
}
