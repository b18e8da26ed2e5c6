// Stand-in for UnityEngine.Resources: assets loaded by name from a Resources folder (text/data files, ScriptableObjects kept as JSON, PNG images as blank textures or sprites).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private const string ResourcesPathVariable = "UNITY_RESOURCES_PATH";

        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".yaml", ".html", ".htm", ".fnt" };
        private static readonly List<(string file, Object asset, DateTime written)> Loaded = new List<(string, Object, DateTime)>();

        private static string rootPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(ResourcesPathVariable);
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "Resources") : path;
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        // Finds the file whose path below the root, without its extension, is the name; the same asset comes back each time.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path) || systemTypeInstance == null)
            {
                return null;
            }
            lock (Loaded)
            {
                foreach (string file in Candidates(path))
                {
                    DateTime written = File.GetLastWriteTimeUtc(file);
                    // A .json file is a TextAsset unless a ScriptableObject type is asked for.
                    bool wantsScriptable = typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance);
                    Loaded.RemoveAll(x => x.asset == null || (x.file == file && x.written != written));
                    foreach (var cached in Loaded)
                    {
                        if (cached.file == file && cached.written == written && systemTypeInstance.IsInstanceOfType(cached.asset)
                            && cached.asset is ScriptableObject == wantsScriptable)
                        {
                            return cached.asset;
                        }
                    }
                    Object asset = Read(file, systemTypeInstance, written);
                    if (asset != null)
                    {
                        return asset;
                    }
                }
                return null;
            }
        }

        // A ScriptableObject is cached before its fields are read, so assets that name each other load once.
        private static Object Read(string file, Type type, DateTime written)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            Object asset = null;
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && extension == ".json")
            {
                asset = ScriptableObject.Construct(type);
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)) && TextExtensions.Contains(extension))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if ((type == typeof(Sprite) || type.IsAssignableFrom(typeof(Texture2D))) && extension == ".png")
            {
                asset = ReadImage(file, type == typeof(Sprite));
            }
            if (asset != null)
            {
                asset.name = Path.GetFileNameWithoutExtension(file);
                Loaded.Add((file, asset, written));
                if (asset is ScriptableObject scriptable)
                {
                    // As in Unity, Awake and OnEnable run once the fields hold the asset's data.
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file), scriptable);
                    ScriptableObject.SendCreated(scriptable);
                }
            }
            return asset;
        }

        // An image is a blank texture of the size that its PNG header gives, or a sprite covering all of it.
        private static Object ReadImage(string file, bool sprite)
        {
            byte[] header = new byte[24];
            using (FileStream stream = File.OpenRead(file))
            {
                if (stream.Read(header, 0, header.Length) < header.Length)
                {
                    return null;
                }
            }
            int width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
            int height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
            var texture = new Texture2D(width, height) { name = Path.GetFileNameWithoutExtension(file) };
            return sprite ? Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f)) : texture;
        }

        // Each folder and the file name are matched without regard to case; .meta files are not assets.
        private static IEnumerable<string> Candidates(string path)
        {
            string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return Array.Empty<string>();
            }
            IEnumerable<string> folders = new[] { rootPath };
            for (int i = 0; i < parts.Length - 1; i++)
            {
                string part = parts[i];
                folders = folders.Where(Directory.Exists)
                    .SelectMany(f => Directory.EnumerateDirectories(f))
                    .Where(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
            }
            string name = parts[parts.Length - 1];
            return folders.Where(Directory.Exists)
                .SelectMany(f => Directory.EnumerateFiles(f))
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToList();
        }
    }
}
