// Stand-in for UnityEngine.Material: a shader with the property values and keywords set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            if (shader is null)
            {
                throw new System.ArgumentNullException(nameof(shader));
            }
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source is null)
            {
                throw new System.ArgumentNullException(nameof(source));
            }
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<int, object> pair in source.m_Values)
            {
                m_Values[pair.Key] = pair.Value;
            }
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        // A property exists once a value has been set on it (the shader's own list is not shipped).
        public bool HasProperty(string name) => m_Values.ContainsKey(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => m_Values.ContainsKey(nameID);

        public void SetColor(string name, Color value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => m_Values[nameID] = value;
        public Color GetColor(string name) => Get(Shader.PropertyToID(name), default(Color));
        public Color GetColor(int nameID) => Get(nameID, default(Color));

        public void SetFloat(string name, float value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => m_Values[nameID] = value;
        public float GetFloat(string name) => Get(Shader.PropertyToID(name), 0f);
        public float GetFloat(int nameID) => Get(nameID, 0f);

        public void SetVector(string name, Vector4 value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => m_Values[nameID] = value;
        public Vector4 GetVector(string name) => Get(Shader.PropertyToID(name), default(Vector4));
        public Vector4 GetVector(int nameID) => Get(nameID, default(Vector4));

        public void SetTexture(string name, Texture value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => m_Values[nameID] = value;
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name), null);
        public Texture GetTexture(int nameID) => Get<Texture>(nameID, null);

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);

        /// <summary>
        /// An id never set gives the fallback (clear black, a zero vector, 0 or null), while Unity
        /// gives the shader's own default value for any property the shader declares.
        /// </summary>
        private T Get<T>(int id, T fallback) => m_Values.TryGetValue(id, out object v) && v is T t ? t : fallback;
    }
}
