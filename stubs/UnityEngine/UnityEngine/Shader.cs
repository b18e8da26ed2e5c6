// Stand-in for UnityEngine.Shader: shaders by name (the game's own are not shipped, so each name gives one blank shader), property ids and globals.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<int, float> s_GlobalFloats = new Dictionary<int, float>();

        private Shader()
        {
        }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (!s_Shaders.TryGetValue(name, out Shader shader))
            {
                s_Shaders[name] = shader = new Shader { name = name };
            }
            return shader;
        }

        // The same name always gives the same id.
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
            {
                s_Ids[name] = id = s_Ids.Count + 1;
            }
            return id;
        }

        public static void SetGlobalFloat(string name, float value) => s_GlobalFloats[PropertyToID(name)] = value;

        public static void SetGlobalFloat(int nameID, float value) => s_GlobalFloats[nameID] = value;

        public static float GetGlobalFloat(string name) => GetGlobalFloat(PropertyToID(name));

        public static float GetGlobalFloat(int nameID) => s_GlobalFloats.TryGetValue(nameID, out float value) ? value : 0f;
    }
}
