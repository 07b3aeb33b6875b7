// Stand-in for UnityEngine.Material (Unity engine replacement for running the game outside Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        class Properties
        {
            public readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
            public readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
            public readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
            public readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
            public readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
            public readonly Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

            public Properties Copy()
            {
                Properties p = new Properties();
                foreach (KeyValuePair<string, Color> kv in m_colors) { p.m_colors[kv.Key] = kv.Value; }
                foreach (KeyValuePair<string, float> kv in m_floats) { p.m_floats[kv.Key] = kv.Value; }
                foreach (KeyValuePair<string, Vector4> kv in m_vectors) { p.m_vectors[kv.Key] = kv.Value; }
                foreach (KeyValuePair<string, Texture> kv in m_textures) { p.m_textures[kv.Key] = kv.Value; }
                foreach (KeyValuePair<string, Vector2> kv in m_offsets) { p.m_offsets[kv.Key] = kv.Value; }
                foreach (KeyValuePair<string, Vector2> kv in m_scales) { p.m_scales[kv.Key] = kv.Value; }
                return p;
            }
        }

        const string MainColor = "_Color";
        const string MainTexture = "_MainTex";

        Properties m_properties = new Properties();
        Material m_propertiesOwner;
        int m_renderQueue = -1;

        internal Renderer m_instanceOwner;

        public Shader shader { get; set; }

        public Material()
        {
            m_propertiesOwner = this;
            shader = Shader.Find("Diffuse");
        }

        public Material(Shader shader)
        {
            m_propertiesOwner = this;
            this.shader = shader;
        }

        public Material(Material source)
        {
            m_propertiesOwner = this;
            if (source != null)
            {
                name = source.name;
                shader = source.shader;
                m_renderQueue = source.m_renderQueue;
                m_properties = source.Props.Copy();
            }
        }

        Properties Props
        {
            get
            {
                if (!ReferenceEquals(m_propertiesOwner, this))
                {
                    m_properties = m_properties.Copy();
                    m_propertiesOwner = this;
                    m_instanceOwner = null;
                }
                return m_properties;
            }
        }

        public Color color
        {
            get { return GetColor(MainColor); }
            set { SetColor(MainColor, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTexture); }
            set { SetTexture(MainTexture, value); }
        }

        public void SetColor(string propertyName, Color color) { Props.m_colors[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { Props.m_floats[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 vector) { Props.m_vectors[propertyName] = vector; }
        public void SetTexture(string propertyName, Texture texture) { Props.m_textures[propertyName] = texture; }

        /// <summary>The float properties given to the material, so that the host and tests can see what its shader was given.</summary>
        public IDictionary<string, float> Floats
        {
            get { return new Dictionary<string, float>(m_properties.m_floats); }
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            if (Props.m_colors.TryGetValue(propertyName, out value))
            {
                return value;
            }
            Vector4 v;
            if (Props.m_vectors.TryGetValue(propertyName, out v))
            {
                return new Color(v.x, v.y, v.z, v.w);
            }
            return propertyName == MainColor ? Color.white : new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }

        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return Props.m_textures.TryGetValue(propertyName, out value) ? value : null;
        }

        public bool SetPass(int pass)
        {
            // This stub prepares no shader pass and always reports success, whereas Unity
            // activates the pass for drawing and can return false when it should not be rendered.
            return true;
        }
    }
}
