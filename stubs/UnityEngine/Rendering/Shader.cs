// Stand-in for UnityEngine.Shader (Unity engine replacement for running the game outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        static readonly HashSet<string> s_keywords = new HashSet<string>();
        static readonly Dictionary<string, float> s_floats = new Dictionary<string, float>();
        static readonly Dictionary<string, Vector4> s_vectors = new Dictionary<string, Vector4>();
        static readonly Dictionary<string, Color> s_colors = new Dictionary<string, Color>();
        static readonly Dictionary<string, Texture> s_textures = new Dictionary<string, Texture>();

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        public int maximumLOD { get; set; } = -1;

        public Shader()
        {
        }

        public bool isSupported
        {
            get { return true; }
        }

        public int renderQueue
        {
            get { return 2000; }
        }

        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader shader;
            if (!s_shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_shaders[name] = shader;
            }
            return shader;
        }

        public static void EnableKeyword(string keyword)
        {
            s_keywords.Add(keyword);
        }

        public static void DisableKeyword(string keyword)
        {
            s_keywords.Remove(keyword);
        }

        public static bool IsKeywordEnabled(string keyword)
        {
            return s_keywords.Contains(keyword);
        }

        public static void SetGlobalFloat(string propertyName, float value) { s_floats[propertyName] = value; }
        public static void SetGlobalVector(string propertyName, Vector4 value) { s_vectors[propertyName] = value; }
        public static void SetGlobalColor(string propertyName, Color value) { s_colors[propertyName] = value; }
        public static void SetGlobalTexture(string propertyName, Texture value) { s_textures[propertyName] = value; }

        public static float GetGlobalFloat(string propertyName)
        {
            float value;
            return s_floats.TryGetValue(propertyName, out value) ? value : 0.0f;
        }

        public static Vector4 GetGlobalVector(string propertyName)
        {
            Vector4 value;
            return s_vectors.TryGetValue(propertyName, out value) ? value : Vector4.zero;
        }

        public static Color GetGlobalColor(string propertyName)
        {
            Color value;
            return s_colors.TryGetValue(propertyName, out value) ? value : new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }

        public static Texture GetGlobalTexture(string propertyName)
        {
            Texture value;
            return s_textures.TryGetValue(propertyName, out value) ? value : null;
        }
    }
}
