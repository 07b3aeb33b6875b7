// Stand-in for UnityEngine.Shader (Unity engine replacement for running the game outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        static readonly HashSet<string> s_keywords = new HashSet<string>();
        static readonly Dictionary<string, Vector4> s_vectors = new Dictionary<string, Vector4>();

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        public Shader()
        {
        }

        /// <summary>
        /// Unlike Unity, which returns null for a shader name it cannot find, this stub creates,
        /// caches and returns a shader for any non-null name.
        /// </summary>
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
        public static void SetGlobalVector(string propertyName, Vector4 value) { s_vectors[propertyName] = value; }
    }
}
