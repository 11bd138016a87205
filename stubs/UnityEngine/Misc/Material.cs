// Stand-in for Unity's Material and Shader: properties kept in dictionaries so a get returns what was set; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        static readonly List<string> s_PropertyNames = new List<string>();

        Shader() { }

        public int renderQueue { get; internal set; } = 2000;

        /// <summary>Every name is found: the stand-in has no shader files to miss.</summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!s_PropertyIds.TryGetValue(name, out int id))
            {
                // IDs count up from 0 in order of first request, unlike the numbers Unity gives
                // the same names.
                id = s_PropertyNames.Count;
                s_PropertyIds[name] = id;
                s_PropertyNames.Add(name);
            }
            return id;
        }

        internal static string IDToProperty(int id) { return id >= 0 && id < s_PropertyNames.Count ? s_PropertyNames[id] : "#" + id; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        int m_RenderQueue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_RenderQueue = source.m_RenderQueue;
            foreach (var p in source.m_Properties) m_Properties[p.Key] = p.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public Shader shader { get; set; }

        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : shader != null ? shader.renderQueue : 2000; }
            set { m_RenderQueue = value; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string name, T fallback) { return m_Properties.TryGetValue(name, out object v) && v is T t ? t : fallback; }

        /// <summary>
        /// True only once the property has been set here; Unity answers from the shader's declared
        /// properties, set or not.
        /// </summary>
        public bool HasProperty(string name) { return m_Properties.ContainsKey(name); }
        public bool HasProperty(int nameID) { return HasProperty(Shader.IDToProperty(nameID)); }

        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.IDToProperty(nameID), value); }
        /// <summary>
        /// An unset name gives white for _Color and _TintColor and clear otherwise, where Unity
        /// gives the shader's default value.
        /// </summary>
        public Color GetColor(string name) { return Get(name, name == "_Color" || name == "_TintColor" ? Color.white : Color.clear); }
        public Color GetColor(int nameID) { return GetColor(Shader.IDToProperty(nameID)); }

        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToProperty(nameID), value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public float GetFloat(int nameID) { return GetFloat(Shader.IDToProperty(nameID)); }

        public void SetInt(string name, int value) { m_Properties[name] = (float)value; }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, new Vector4()); }

        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IDToProperty(nameID), value); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.IDToProperty(nameID)); }

        /// <summary>
        /// Stored apart, so GetVector(name + "_ST") misses it; Unity keeps scale and offset in that
        /// one vector.
        /// </summary>
        public void SetTextureScale(string name, Vector2 value) { m_Properties[name + "_ST.scale"] = value; }
        public Vector2 GetTextureScale(string name) { return Get(name + "_ST.scale", Vector2.one); }
        public void SetTextureOffset(string name, Vector2 value) { m_Properties[name + "_ST.offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
    }
}
