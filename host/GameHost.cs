using System;
using System.Globalization;
using System.Text;
using UnityEngine;

// Starts the game as the Unity player would and passes a player's typed input to it.
public static class GameHost
{
    // the stand-in server's address, or null when it is not started
    public static string ServerAddress;

    public static void Start()
    {
        EngineLoop.Reset();
        Application.ResetDataPath();
        PlayerPrefs.Reload();
        string server = ServerAddress ?? "http://127.0.0.1:9";
        PlayerPrefs.SetString(ServerAddressRoot.SAVERADDRESS, server);
        PlayerPrefs.SetString(ServerAddressRoot.TIMEADDRESS, server + "/get_stamp_time");
        EngineLoop.SceneBuilder = SceneTable.Build;
        EngineLoop.AssetProvider = SceneTable.Asset;
        EngineLoop.LoadNow(SceneTable.FirstScene, false);
    }

    public static void Wait(float seconds)
    {
        EngineLoop.Run(seconds);
    }

    // "name#n/rest" is the n-th of the active objects of that name (copies made of one object included), then rest inside it
    public static GameObject FindActive(string nameOrPath)
    {
        int hash = nameOrPath.IndexOf('#');
        if (hash > 0)
        {
            int slash = nameOrPath.IndexOf('/', hash);
            string rest = slash < 0 ? null : nameOrPath.Substring(slash + 1);
            int nth = int.Parse(nameOrPath.Substring(hash + 1, (slash < 0 ? nameOrPath.Length : slash) - hash - 1));
            GameObject copy = FindActive(nameOrPath.Substring(0, hash), nth, null);
            return rest == null || copy == null ? copy : FindActive(rest, 1, copy.transform);
        }
        return GameObject.Find(nameOrPath) ?? FindActive(nameOrPath, 1, null);
    }

    static GameObject FindActive(string nameOrPath, int nth, Transform inside)
    {
        foreach (GameObject candidate in EngineLoop.SceneObjects())
        {
            if (candidate.activeInHierarchy && Within(candidate.transform, inside)
                && (candidate.name == nameOrPath || candidate.name == nameOrPath + "(Clone)" || PathOf(candidate).EndsWith("/" + nameOrPath)) && --nth == 0)
            {
                return candidate;
            }
        }
        return null;
    }

    static bool Within(Transform t, Transform inside)
    {
        for (; t != null; t = t.parent)
        {
            if (t == inside)
            {
                return true;
            }
        }
        return inside == null;
    }

    static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            path = t.name + "/" + path;
        }
        return "/" + path;
    }

    public static bool Click(string nameOrPath)
    {
        GameObject go = FindActive(nameOrPath);
        if (go == null || go.GetComponent<Collider>() == null || !go.GetComponent<Collider>().enabled)
        {
            return false;
        }
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        EngineLoop.Step();
        return true;
    }

    public static void Touch(Vector2 from, Vector2 to, int frames)
    {
        for (int i = 0; i <= frames; i++)
        {
            Vector2 p = Vector2.Lerp(from, to, frames == 0 ? 1.0f : (float)i / frames);
            TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            Input.mousePosition = new Vector3(p.x, p.y, 0.0f);
            Input.SetKey(KeyCode.Mouse0, true);
            Input.SetTouches(new Touch { fingerId = 0, position = p, phase = phase, tapCount = 1 });
            EngineLoop.Step();
        }
        Input.SetKey(KeyCode.Mouse0, false);
        Input.SetTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Ended, tapCount = 1 });
        EngineLoop.Step();
        Input.SetTouches();
    }

    public static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineLoop.Step();
        Input.SetKey(key, false);
        EngineLoop.Step();
    }

    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("scene: ").Append(Application.loadedLevelName);
        UIScreenManager manager = UIScreenManager.GetInstance();
        UIScreen current = manager.IsActive() ? manager.GetCurrentScreen() : null;
        if (current != null)
        {
            sb.Append("\nscreen: ").Append(current.GetName()).Append(" (").Append(current.GetState()).Append(")");
            AppendLabels(sb, current);
        }
        PTGlobalInfoBar infoBar = PTGlobalInfoBar.GetInstance();
        if (infoBar != null && infoBar.IsVisible() && infoBar.m_RootObject.activeInHierarchy)
        {
            sb.Append("\ninfo bar:");
            foreach (UILabel label in infoBar.GetComponentsInChildren<UILabel>())
            {
                if (label.enabled && !string.IsNullOrEmpty(label.text))
                {
                    sb.Append("\n  ").Append(label.transform.parent.name).Append("/").Append(label.name).Append(": ").Append(label.text);
                }
            }
        }
        GameObject banner = FindActive("Global_Dialog_Achievement");
        if (banner != null)
        {
            Dialog_Achievement dialog = banner.GetComponent<Dialog_Achievement>();
            sb.Append("\nbanner: ").Append(dialog.m_title.text).Append(" / ").Append(dialog.m_message.text);
        }
        UIScreen modal = manager.GetCurrentModalDialog();
        if (modal != null)
        {
            sb.Append("\nmodal: ").Append(modal.GetName()).Append(" (").Append(modal.GetState()).Append(")");
            AppendLabels(sb, modal);
        }
        return sb.ToString();
    }

    static void AppendLabels(StringBuilder sb, UIScreen screen)
    {
        foreach (UILabel label in screen.GetComponentsInChildren<UILabel>())
        {
            if (label.enabled && !string.IsNullOrEmpty(label.text))
            {
                sb.Append("\n  ").Append(label.name).Append(": ").Append(label.text);
            }
        }
    }

    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>Carries out one typed command; returns false when the game should stop.</summary>
    public static bool Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                Wait(words.Length > 1 ? F(words[1]) : 1.0f);
                break;
            case "click":
                if (!Click(rest))
                {
                    Console.WriteLine("> nothing to click named " + rest);
                }
                break;
            case "touch":
                Touch(new Vector2(F(words[1]), F(words[2])), new Vector2(F(words[1]), F(words[2])), 0);
                break;
            case "drag":
                Touch(new Vector2(F(words[1]), F(words[2])), new Vector2(F(words[3]), F(words[4])), 10);
                break;
            case "key":
                Key((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                break;
            case "screen":
                Console.WriteLine(Screen());
                break;
            case "open":
                UIScreenManager.GetInstance().ActivateScreen(rest);
                EngineLoop.Step();
                break;
            case "network":
                Application.internetReachability = rest == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("> commands: wait <seconds>, click <name or path>, touch <x> <y>, drag <x1> <y1> <x2> <y2>, key <name>, screen, open <screen>, network on|off, quit");
                break;
        }
        return !EngineLoop.QuitRequested;
    }
}
