// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: text assets are read from Resources/ in the
// build output, prefabs come from the host's asset table, and any other asset is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_bytes = new byte[0];

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            m_bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".xml", ".txt", ".csv", ".bytes", ".json" };
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object cached;
            if (s_cache.TryGetValue(key, out cached) && cached)
            {
                return cached;
            }
            Object asset = Find(path, systemTypeInstance);
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                s_cache[key] = asset;
            }
            return asset;
        }

        static Object Find(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in s_textExtensions)
                {
                    string file = Path.Combine(Folder, path + ext);
                    if (File.Exists(file))
                    {
                        return new TextAsset(File.ReadAllBytes(file));
                    }
                }
                if (type == typeof(TextAsset))
                {
                    return null;
                }
            }
            if (EngineLoop.AssetProvider != null)
            {
                Object provided = EngineLoop.AssetProvider(path, type);
                if (provided != null)
                {
                    return provided;
                }
            }
            // When no asset is found, a GameObject request gets a new empty GameObject named after
            // the last path segment, and an Object request gets a blank Texture2D; Unity's
            // Resources.Load returns null for a missing asset.
            if (type == typeof(GameObject))
            {
                return EngineLoop.BuildAsset(() => new GameObject(Path.GetFileName(path)));
            }
            if (type == typeof(Object))
            {
                return new Texture2D();
            }
            if (typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
            {
                return null;
            }
            return (Object)Activator.CreateInstance(type);
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Object.FindObjectsOfType(type);
        }

        /// <summary>
        /// Returns an operation that is already done at progress 1 and unloads nothing, whereas
        /// Unity unloads unreferenced assets asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.m_isDone = true;
            op.m_progress = 1.0f;
            return op;
        }
    }
}
