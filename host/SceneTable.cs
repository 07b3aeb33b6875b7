using System;
using System.Collections.Generic;
using UnityEngine;

// What each scene of the game holds: the named objects that the code looks up and the game's own start
// components, as Unity's scene files would. The game's code decides which scene comes next.
public static class SceneTable
{
    public const string FirstScene = "OBBScene";

    static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>
    {
        { FirstScene, () => Make("PTOBBManager", typeof(PTOBBManager)) },
        { "BootScene", () => { } },
    };

    public static bool Build(string scene)
    {
        Action build;
        if (!s_scenes.TryGetValue(scene, out build))
        {
            return false;
        }
        build();
        return true;
    }

    public static GameObject Make(string name, params Type[] components)
    {
        return Child(null, name, components);
    }

    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        foreach (Type type in components)
        {
            EngineLoop.FillSerializedFields(go.AddComponent(type));
        }
        return go;
    }
}
