/*
 * Runs the game without a player and drives it by typed commands. Start resets the engine loop,
 * data path and saved prefs, writes the server addresses into PlayerPrefs, installs SceneTable's
 * scene hooks and loads a scene. Command then turns each input line into a wait, a click, a touch,
 * a key press or a report. Input goes through Input and the left mouse button, and each action
 * advances the loop with EngineLoop.Step so its effect shows before the next command. FindActive's
 * "name#n/rest" lookup serves clicks, Show and Set, and Screen gathers the visible UI, map and
 * mission state into one text report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

// Starts the game as the Unity player would and passes a player's typed input to it.
public static class GameHost
{
    // the stand-in server's address, or null when it is not started
    public static string ServerAddress;

    public static void Start(string scene = SceneTable.FirstScene)
    {
        // Prefs are reloaded before the two addresses are written, so the written values are the
        // ones in place when the scene loads. The three hooks are set before LoadNow so that the
        // first load can already use them.
        EngineLoop.Reset();
        Application.ResetDataPath();
        PlayerPrefs.Reload();
        string server = ServerAddress ?? "http://127.0.0.1:9";
        PlayerPrefs.SetString(ServerAddressRoot.SAVERADDRESS, server);
        PlayerPrefs.SetString(ServerAddressRoot.TIMEADDRESS, server + "/get_stamp_time");
        EngineLoop.SceneBuilder = SceneTable.Build;
        EngineLoop.SceneKnown = SceneTable.Has;
        EngineLoop.AssetProvider = SceneTable.Asset;
        EngineLoop.LoadNow(scene, false);
    }

    public static void Wait(float seconds)
    {
        EngineLoop.Run(seconds);
    }

    // "name#n/rest" is the n-th of the active objects of that name (copies made of one object included), then rest inside it
    public static GameObject FindActive(string nameOrPath)
    {
        // Example: "Pin#2/Label" gives hash 3 and slash 5, so the number is the substring from 4
        // of length 5 - 3 - 1 = 1, "2". The result is the second active "Pin", then the first
        // active "Label" inside it.
        int hash = nameOrPath.IndexOf('#');
        int slash = hash < 0 ? -1 : nameOrPath.IndexOf('/', hash);
        int nth;
        // hash > 0 keeps a leading '#' out of this branch. A part after '#' that is not an integer
        // also falls through, so the whole text, '#' included, is then looked up as a plain name.
        if (hash > 0 && int.TryParse(nameOrPath.Substring(hash + 1, (slash < 0 ? nameOrPath.Length : slash) - hash - 1), out nth))
        {
            string rest = slash < 0 ? null : nameOrPath.Substring(slash + 1);
            GameObject copy = Find(nameOrPath.Substring(0, hash), nth, null, true);
            // When there is no rest, or the n-th copy is missing, the copy itself (possibly null)
            // is returned; rest is matched only among active objects under the copy.
            return rest == null || copy == null ? copy : Find(rest, 1, copy.transform, true);
        }
        // GameObject.Find is tried first. When it finds nothing, the scene scan matches by name,
        // by name plus "(Clone)" or by path suffix.
        return GameObject.Find(nameOrPath) ?? Find(nameOrPath, 1, null, true);
    }

    /// <summary>
    /// Counts matches in EngineLoop.SceneObjects order and returns the nth. An nth of 0 or less is
    /// decremented past zero and never matches, so the result is null. A match is the exact name,
    /// the name with "(Clone)" as instantiated copies are named, or a full path ending in "/" plus
    /// the text, so "Panel/Ok" matches "/Root/Panel/Ok".
    /// </summary>
    static GameObject Find(string nameOrPath, int nth, Transform inside, bool activeOnly)
    {
        foreach (GameObject candidate in EngineLoop.SceneObjects())
        {
            if ((candidate.activeInHierarchy || !activeOnly) && Within(candidate.transform, inside)
                && (candidate.name == nameOrPath || candidate.name == nameOrPath + "(Clone)" || PathOf(candidate).EndsWith("/" + nameOrPath)) && --nth == 0)
            {
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// True when inside is t or one of its ancestors. With inside null, no step of the walk matches
    /// and the final test returns true, so a null scope accepts every object.
    /// </summary>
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

    /// <summary>
    /// Builds "/Root/Panel/Ok" by prepending each parent's name; the leading slash lets Find's
    /// "/"+name suffix test match a root object's own path too.
    /// </summary>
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
        return Click(FindActive(nameOrPath));
    }

    /// <summary>
    /// An object needs an enabled Collider to be clicked at all, even when it has click handlers.
    /// An object whose behaviours declare neither OnClick nor OnPress, and that a camera sees, gets
    /// a zero-frame touch at its screen point (a Began frame, then an Ended frame). Any other
    /// object gets press, release and click messages in that order, then one step so their
    /// handlers' effects appear; this holds even for one with no handlers that no camera sees,
    /// which still counts as clicked.
    /// </summary>
    public static bool Click(GameObject go)
    {
        if (go == null || go.GetComponent<Collider>() == null || !go.GetComponent<Collider>().enabled)
        {
            return false;
        }
        Vector2 point;
        if (!TakesClicks(go) && SeenAt(go, out point))
        {
            // an object of a 3D scene, such as a map pin, takes the touch that the game's code tests for
            Touch(point, point, 0);
            return true;
        }
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        EngineLoop.Step();
        return true;
    }

    /// <summary>
    /// Looks for an OnClick or OnPress method, public or not, on each attached behaviour;
    /// reflection does not return private methods declared in a base class, so such methods are not
    /// found.
    /// </summary>
    static bool TakesClicks(GameObject go)
    {
        foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (b.GetType().GetMethod("OnClick", flags) != null || b.GetType().GetMethod("OnPress", flags) != null)
            {
                return true;
            }
        }
        return false;
    }

    // the screen point where a camera that draws the object's layer sees its collider before any other
    static bool SeenAt(GameObject go, out Vector2 point)
    {
        // Cameras are tried in Camera.allCameras order and the first that passes wins. The
        // collider centre must lie in front (z > 0), the object's layer bit must be in the
        // camera's culling mask, and a ray through that screen point must hit this object's
        // collider first. The Vector3 point is narrowed to its x and y.
        foreach (Camera camera in Camera.allCameras)
        {
            Vector3 p = camera.WorldToScreenPoint(go.GetComponent<Collider>().bounds.center);
            RaycastHit hit;
            if (p.z > 0.0f && (camera.cullingMask & (1 << go.layer)) != 0 && Physics.Raycast(camera.ScreenPointToRay(p), out hit) && hit.collider.gameObject == go)
            {
                point = p;
                return true;
            }
        }
        point = Vector2.zero;
        return false;
    }

    /// <summary>
    /// Plays frames + 1 touch frames, Began then Moved, moving linearly from from to to. Then comes
    /// one Ended frame at to with the mouse button up, and the touches are cleared: frames + 2
    /// steps in all. For frames = 10 from (0,0) to (100,0), the touch moves 10 pixels a frame and
    /// reaches 100 on the eleventh frame. With frames = 0 the Lerp factor is 1, so the single Began
    /// frame is already at to and no division by zero occurs.
    /// </summary>
    public static void Touch(Vector2 from, Vector2 to, int frames)
    {
        for (int i = 0; i <= frames; i++)
        {
            Vector2 p = Vector2.Lerp(from, to, frames == 0 ? 1.0f : (float)i / frames);
            TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            // The mouse position and left button mirror the touch for code that reads the mouse
            // instead of touches.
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

    /// <summary>
    /// Down for one step and up for the next, so code that polls on either frame sees both the
    /// press and the release.
    /// </summary>
    public static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineLoop.Step();
        Input.SetKey(key, false);
        EngineLoop.Step();
    }

    /// <summary>
    /// Sections come in a fixed order, each only when present: scene, current screen with its
    /// labels (plus the map for the challenge map screen), loading screen, mission, info bar,
    /// achievement banner, modal dialog.
    /// </summary>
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
            if (current is UIScreen_ChallengeMap)
            {
                AppendMap(sb, ((UIScreen_ChallengeMap)current).m_MainMenuCamera.GetComponent<Camera>());
            }
        }
        LoadingScreen loading = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
        if (loading != null)
        {
            sb.Append("\nloading screen:");
            AppendLabels(sb, loading);
        }
        if (Gameplay.GetInstance() != null && Gameplay.GetInstance().GetHUD() != null)
        {
            AppendLevel(sb, Gameplay.GetInstance());
        }
        PTGlobalInfoBar infoBar = PTGlobalInfoBar.GetInstance();
        if (infoBar != null && infoBar.IsVisible() && infoBar.m_RootObject.activeInHierarchy)
        {
            sb.Append("\ninfo bar:");
            foreach (UILabel label in infoBar.GetComponentsInChildren<UILabel>())
            {
                if (label.enabled && !string.IsNullOrEmpty(label.text))
                {
                    // Each line reads "parent/label: text".
                    sb.Append("\n  ").Append(label.transform.parent.name).Append("/").Append(label.name).Append(": ").Append(label.text);
                }
            }
        }
        // Found like a click target, so only an active banner is reported.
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

    static void AppendLabels(StringBuilder sb, Component root)
    {
        // GetComponentsInChildren without includeInactive skips labels on inactive objects, and
        // disabled or empty labels are dropped as well.
        foreach (UILabel label in root.GetComponentsInChildren<UILabel>())
        {
            if (label.enabled && !string.IsNullOrEmpty(label.text))
            {
                sb.Append("\n  ").Append(label.name).Append(": ").Append(label.text);
            }
        }
    }

    // the map's pins and star gates as the player sees them: where to touch them, locks, stars, gate counts
    static void AppendMap(StringBuilder sb, Camera camera)
    {
        // Screen points come from the map camera and are rounded to whole pixels. A pin's stars
        // are its active star sprites showing "Star_Filled". A pin whose lock object is active
        // shows "locked" and nothing else.
        foreach (FrontEndMapChallenge pin in UnityEngine.Object.FindObjectsOfType<FrontEndMapChallenge>())
        {
            Vector3 p = camera.WorldToScreenPoint(pin.transform.position);
            int stars = Array.FindAll(pin.m_aStars, s => s.gameObject.activeSelf && s.spriteName == "Star_Filled").Length;
            sb.AppendFormat(CultureInfo.InvariantCulture, "\n  pin {0} at {1:0} {2:0}: ", pin.name, p.x, p.y);
            sb.Append(pin.m_Lock.gameObject.activeSelf ? "locked" : pin.m_Label.text + ", stars " + stars);
        }
        foreach (FrontEndMapStargate gate in UnityEngine.Object.FindObjectsOfType<FrontEndMapStargate>())
        {
            // Only a gate that its own link names as m_Stargate is listed. Because ?: binds looser
            // than +, an unlocked gate reads "open". A locked one reads its label text, or
            // "closed" when the label is hidden, plus ", unlock now" while its collider is
            // enabled; e.g. label "5" gives "5, unlock now".
            if (gate.m_AssociatedLink != null && gate.m_AssociatedLink.m_Stargate == gate)
            {
                Vector3 p = camera.WorldToScreenPoint(gate.transform.position);
                sb.AppendFormat(CultureInfo.InvariantCulture, "\n  gate {0} at {1:0} {2:0}: ", gate.name, p.x, p.y);
                sb.Append(gate.IsUnlocked() ? "open" : (gate.m_Label.gameObject.activeSelf ? gate.m_Label.text : "closed") + (gate.collider.enabled ? ", unlock now" : ""));
            }
        }
    }

    // an active object by name or path, else an inactive one (a pooled or hidden object)
    static GameObject FindAny(string nameOrPath)
    {
        // The active search runs first, so an active match wins over an inactive object of the
        // same name.
        return FindActive(nameOrPath) ?? Find(nameOrPath, 1, null, false);
    }

    static bool Shown(Type type)
    {
        // The value types that Show prints for the game's components: primitives, enums, strings,
        // Vector3 and Color.
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Vector3) || type == typeof(Color);
    }

    /// <summary>An object as a behaviour leaves it: its transform, its widgets' and renderers' colours, and the
    /// public values of the game's own components.</summary>
    public static string Show(GameObject go)
    {
        // Null yields null, which Command turns into its "nothing named" reply.
        if (go == null)
        {
            return null;
        }
        Transform t = go.transform;
        StringBuilder sb = new StringBuilder(PathOf(go));
        sb.Append(go.activeInHierarchy ? " (active)" : " (inactive)").Append(" position ").Append(t.localPosition).Append(" rotation ").Append(t.localRotation.eulerAngles).Append(" scale ").Append(t.localScale);
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Transform)
            {
                continue;
            }
            sb.Append("\n  ").Append(c.GetType().Name);
            if (c is Camera)
            {
                sb.Append(" enabled ").Append(((Camera)c).enabled).Append(" pixelRect ").Append(((Camera)c).pixelRect);
            }
            if (c is UIWidget)
            {
                sb.Append(" colour ").Append(((UIWidget)c).color).Append(" width ").Append(((UIWidget)c).width);
            }
            if (c is UILabel)
            {
                sb.Append(" text ").Append(((UILabel)c).text);
            }
            if (c is Renderer)
            {
                sb.Append(" colour ").Append(((Renderer)c).material.color).Append(" castShadows ").Append(((Renderer)c).castShadows).Append(" receiveShadows ").Append(((Renderer)c).receiveShadows).Append(" enabled ").Append(((Renderer)c).enabled);
                foreach (Material m in ((Renderer)c).sharedMaterials)
                {
                    sb.Append("\n    material ").Append(m.name).Append(m.mainTexture != null ? " texture " + m.mainTexture.name : "");
                    foreach (KeyValuePair<string, float> f in m.Floats)
                    {
                        // Floats print with up to three decimals, e.g. 1.23456 as "1.235" and 0.5
                        // as "0.5".
                        sb.Append(' ').Append(f.Key).Append('=').Append(f.Value.ToString("0.###", CultureInfo.InvariantCulture));
                    }
                }
            }
            if (c is AudioSource)
            {
                sb.Append(" clip ").Append(((AudioSource)c).clip != null ? ((AudioSource)c).clip.name : "none").Append(((AudioSource)c).isPlaying ? " playing" : " stopped");
            }
            if (c is Animation)
            {
                foreach (AnimationState state in (Animation)c)
                {
                    sb.Append(' ').Append(state.name).Append(state.enabled ? " playing" : " stopped").Append(" at ").Append(state.time.ToString("0.##", CultureInfo.InvariantCulture)).Append(" speed ").Append(state.speed);
                }
            }
            // Walks the component's type and its base types while they belong to the game's
            // assembly (the one holding PTOBBManager), so engine base classes add nothing.
            // DeclaredOnly lists each member at the level that declares it, so none repeats. Only
            // readable, non-indexed properties and fields of a Shown type are printed, with
            // invariant formatting and escaped newlines to keep the component on one line.
            for (Type type = c.GetType(); type.Assembly == typeof(PTOBBManager).Assembly; type = type.BaseType)
            {
                foreach (MemberInfo m in type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    FieldInfo f = m as FieldInfo;
                    PropertyInfo p = m as PropertyInfo;
                    if (f != null && Shown(f.FieldType) || p != null && p.CanRead && p.GetIndexParameters().Length == 0 && Shown(p.PropertyType))
                    {
                        sb.Append(' ').Append(m.Name).Append('=').Append(Convert.ToString(f != null ? f.GetValue(c) : p.GetValue(c), CultureInfo.InvariantCulture).Replace("\n", "\\n"));
                    }
                }
            }
        }
        return sb.ToString();
    }

    /// <summary>Sets a public field of one of the object's game components, as the inspector does; returns the object shown.</summary>
    public static string Set(GameObject go, string field, string value)
    {
        // A null object gives no components and so null. The first component that has a public
        // instance field of that name and belongs to the game's assembly is changed. Enums parse
        // by member name, case-sensitive; other types go through Convert.ChangeType with the
        // invariant culture, so "1.5" sets a float to 1.5. A value that does not convert throws,
        // and Program prints the message.
        foreach (Component c in go == null ? new Component[0] : go.GetComponents<Component>())
        {
            FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public);
            if (f != null && c.GetType().Assembly == typeof(PTOBBManager).Assembly)
            {
                f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, value) : Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
                return Show(go);
            }
        }
        return null;
    }

    // the mission as the player sees it: stage, hearts, score, where each zombie stands on the screen, and the HUD
    static void AppendLevel(StringBuilder sb, Gameplay gameplay)
    {
        ScoreData score = ScoreData.GetInstance();
        GameMode mode = gameplay.GetGameMode();
        Weapon weapon = gameplay.GetPlayer().GetWeapon();
        // Stage is shown 1-based, so current stage 0 of 3 reads "1/3".
        sb.AppendFormat("\nplay: stage {0}/{1}, hit points {2}, score {3}, ammo {4}{5}", mode.GetCurrentStage() + 1, mode.GetNumStages(),
            score.GetHitpoints(), score.GetTotalScore(), weapon.GetLoadedAmmo(), weapon.IsReloading() ? " (reloading)" : "");
        Camera camera = gameplay.GetCamera();
        foreach (PTShootableWaypointedCharacter zombie in UnityEngine.Object.FindObjectsOfType<PTShootableWaypointedCharacter>())
        {
            Vector3 body = camera.WorldToScreenPoint(zombie.GetCenterPosInWorldCoords());
            // Only living zombies in front of the camera are listed. body.z is the depth from the
            // camera in world units, printed as metres with one decimal, and the head point comes
            // from the Hips/Spine1/Head bone.
            if (zombie.IsAlive() && body.z > 0.0f)
            {
                Vector3 head = camera.WorldToScreenPoint(zombie.transform.Find("Hips/Spine1/Head").position);
                sb.AppendFormat(CultureInfo.InvariantCulture, "\n  zombie {0} at {1:0} {2:0} (head {3:0} {4:0}), {5:0.#} m away, {6}",
                    zombie.name, body.x, body.y, head.x, head.y, body.z, zombie.GetHealthBarHPText());
            }
        }
        AppendActions(sb, gameplay, camera);
        sb.Append("\nhud:");
        // HUD labels are read from the parent of the HUD's 3D root.
        AppendLabels(sb, gameplay.GetHUD().Get3DRoot().transform.parent);
    }

    // the player's other means: the HUD's perk buttons where to touch them, the perks at work, the pickups to tap
    static void AppendActions(StringBuilder sb, Gameplay gameplay, Camera camera)
    {
        // Perk buttons are projected through HUDCamera3D; targets and pickups go through the game
        // camera passed in.
        Camera hud = GameObject.Find("HUDCamera3D").GetComponent<Camera>();
        foreach (GameObject button in EngineLoop.SceneObjects())
        {
            // Perk buttons are the active copies of PerkTemplate, found by their "(Clone)" name;
            // each reports its icon sprite, its quantity label's text and where the icon sits.
            if (button.name == "PerkTemplate(Clone)" && button.activeInHierarchy)
            {
                Vector3 p = hud.WorldToScreenPoint(button.transform.Find("Button/Icon").position);
                sb.AppendFormat(CultureInfo.InvariantCulture, "\n  perk button {0} x{1} at {2:0} {3:0}", button.transform.Find("Button/Icon").GetComponent<UISprite>().spriteName,
                    button.transform.Find("Button/Quantity").GetComponent<UILabel>().text, p.x, p.y);
            }
        }
        // Steps through the integer values 0 to Count - 1 of EPerk.
        for (EPerk perk = 0; perk < EPerk.Count; perk++)
        {
            if (gameplay.GetPlayer().IsPerkActive(perk))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "\n  perk {0} at work, {1:0.0} s left", perk, gameplay.GetPlayer().GetPerk(perk).GetTimeLeft());
            }
        }
        foreach (PTShootableGameObject target in UnityEngine.Object.FindObjectsOfType<PTShootableGameObject>())
        {
            Vector3 p = camera.WorldToScreenPoint(target.collider.bounds.center);
            // Zombies are left out here since AppendLevel lists them; only targets with HP left
            // and in front of the camera remain.
            if (!(target is PTShootableWaypointedCharacter) && target.GetHP() > 0.0f && p.z > 0.0f)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "\n  target {0} at {1:0} {2:0}, {3:0.#} m away, {4:0} HP", target.name, p.x, p.y, p.z, target.GetHP());
            }
        }
        foreach (PTPickUp pickup in UnityEngine.Object.FindObjectsOfType<PTPickUp>())
        {
            Vector3 p = camera.WorldToScreenPoint(pickup.collider.bounds.center);
            // Pickups whose collider is disabled are left out.
            if (p.z > 0.0f && pickup.collider.enabled)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "\n  pickup {0} at {1:0} {2:0}, {3:0.#} m away", pickup.name, p.x, p.y, p.z);
            }
        }
        foreach (HUDFloatingTutorialBox box in UnityEngine.Object.FindObjectsOfType<HUDFloatingTutorialBox>())
        {
            if (box.IsActive())
            {
                sb.Append("\n  tutorial ").Append(box.name).Append(": ").Append(box.Label.text);
            }
        }
        if (gameplay.GetPlayer().IsZoomed())
        {
            sb.AppendFormat(CultureInfo.InvariantCulture, "\n  zoomed in, field of view {0:0}", camera.fieldOfView);
        }
        if (gameplay.GetPlayer().KillCam_IsActive())
        {
            sb.Append("\n  kill-cam");
        }
    }

    static float F(string s)
    {
        // The invariant culture makes "0.5" read the same under any locale; malformed text throws,
        // which Program's loop prints.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>Carries out one typed command; returns false when the game should stop.</summary>
    public static bool Command(string line)
    {
        // The first word picks the command; rest is everything after it, trimmed, so names with
        // spaces survive, e.g. "click Panel/Ok Button" gives rest "Panel/Ok Button". A blank line
        // does nothing and keeps the game running. Missing arguments make the words index throw,
        // which Program reports.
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
                // A tap: zero moving frames, so a Began frame then an Ended frame at the same
                // point.
                Touch(new Vector2(F(words[1]), F(words[2])), new Vector2(F(words[1]), F(words[2])), 0);
                break;
            case "hold":
                // The hold length is the seconds divided by EngineLoop.FrameTime, truncated to
                // whole frames, so a hold shorter than one frame time becomes a plain tap.
                Touch(new Vector2(F(words[1]), F(words[2])), new Vector2(F(words[1]), F(words[2])), (int)(F(words[3]) / EngineLoop.FrameTime));
                break;
            case "skip":
                GameData.GetInstance().FindChallengeByID(rest).SkipChallenge();
                break;
            case "drag":
                // A drag always takes ten moving frames, whatever its distance.
                Touch(new Vector2(F(words[1]), F(words[2])), new Vector2(F(words[3]), F(words[4])), 10);
                break;
            case "key":
                // Key names parse case-insensitively, so "space" finds KeyCode.Space.
                Key((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                break;
            case "screen":
                Console.WriteLine(Screen());
                break;
            case "open":
                UIScreenManager.GetInstance().ActivateScreen(rest);
                EngineLoop.Step();
                break;
            case "resize":
                // Fully qualified because the Screen report method hides UnityEngine.Screen inside
                // this class.
                UnityEngine.Screen.width = int.Parse(words[1]);
                UnityEngine.Screen.height = int.Parse(words[2]);
                break;
            case "show":
                Console.WriteLine(Show(FindAny(rest)) ?? "> nothing named " + rest);
                break;
            case "set":
                Console.WriteLine(Set(FindAny(words[1]), words[2], string.Join(" ", words, 3, words.Length - 3)) ?? "> no field " + words[2] + " on " + words[1]);
                break;
            case "network":
                // Only the word "off" disconnects; any other word, or none, reports local-network
                // reachability.
                Application.internetReachability = rest == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "memory":
                UnityEngine.Object.FindObjectOfType<PTMemoryManager>().gameObject.SendMessage("ReceivedMemoryWarning", "");
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("> commands: wait <seconds>, click <name or path>, touch <x> <y>, drag <x1> <y1> <x2> <y2>, hold <x> <y> <seconds>, skip <challenge>, key <name>, screen, open <screen>, network on|off, memory, resize <width> <height>, show <name or path>, set <name or path> <field> <value>, quit");
                break;
        }
        // A command that runs normally still ends the session when the game asked to quit during
        // its steps.
        return !EngineLoop.QuitRequested;
    }
}
