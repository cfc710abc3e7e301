// Stand-in for Unity's UnityEngine.Resources: reads the "Resources" folder beside the running assembly.
// Text files load as TextAsset; missing art is a blank placeholder of the asked type, a missing prefab a
// blank placeholder prefab.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset { get { return m_Asset; } }
    }

    public class Resources
    {
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        internal static void Clear() { s_Loaded.Clear(); }

        internal static string RootFolder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
                return null;
            string key = systemTypeInstance.FullName + "|" + path;
            if (s_Loaded.TryGetValue(key, out Object cached) && cached != null)
                return cached;
            Object asset = LoadFile(FindFile(path), path, systemTypeInstance);
            if (asset != null)
                s_Loaded[key] = asset;
            return asset;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            // The asset is loaded within this call, before the request is returned, not in the
            // background as in Unity.
            request.m_Asset = Load(path, type);
            request.m_Step = o => true;
            EngineCore.AddOperation(request);
            return request;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            var result = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
                result[i] = (T)all[i];
            return result;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var result = new List<Object>();
            string folder = Path.Combine(RootFolder, path ?? string.Empty);
            if (Directory.Exists(folder))
            {
                var files = new List<string>(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                        continue;
                    string rel = Path.GetRelativePath(RootFolder, file).Replace('\\', '/');
                    string assetPath = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    Object asset = Load(assetPath, systemTypeInstance);
                    if (asset != null && systemTypeInstance.IsInstanceOfType(asset))
                        result.Add(asset);
                }
            }
            return result.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<Object> all = EngineCore.FindObjects(typeof(T), true);
            var result = new T[all.Count];
            for (int i = 0; i < all.Count; i++)
                result[i] = (T)all[i];
            return result;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded and loaded assets stay in the cache, whereas Unity frees assets
            // that nothing references; only an operation is queued.
            var op = new AsyncOperation();
            op.m_Step = o => true;
            EngineCore.AddOperation(op);
            return op;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload == null)
                return;
            // This only forgets the cached entries that hold this exact object, so a later Load of
            // their paths makes a new object; Unity instead frees the asset and reloads it from
            // disk.
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_Loaded))
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                    s_Loaded.Remove(pair.Key);
            }
        }

        // The file for a resource path given without extension, or null.
        static string FindFile(string path)
        {
            string full = Path.Combine(RootFolder, path);
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
                return null;
            var candidates = new List<string>(Directory.GetFiles(dir, name + ".*"));
            candidates.RemoveAll(f => f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) ||
                                      Path.GetFileNameWithoutExtension(f) != name);
            candidates.Sort(StringComparer.Ordinal);
            return candidates.Count > 0 ? candidates[0] : null;
        }

        static bool IsText(string file)
        {
            return Array.IndexOf(s_TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0;
        }

        static Object LoadFile(string file, string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (file != null && IsText(file) && type.IsAssignableFrom(typeof(TextAsset)))
            {
                var text = new TextAsset(File.ReadAllBytes(file));
                text.name = name;
                return text;
            }
            // The engine does not decode art: a file that is there and one that is missing both give
            // a blank object of the asked type.
            if (Placeholders.IsPrefabType(type))
                return LoadPrefab(path, name, type);
            return MakePlaceholder(type, name);
        }

        // No prefab is written: a path gives one blank placeholder prefab, which holds each component type
        // asked of it.
        static Object LoadPrefab(string path, string name, Type type)
        {
            string key = "prefab|" + path;
            if (!s_Loaded.TryGetValue(key, out Object cached) || cached == null)
            {
                cached = Placeholders.CreatePrefab(name);
                s_Loaded[key] = cached;
            }
            return Placeholders.FromPrefab((GameObject)cached, type);
        }

        // A blank object of an art type, or null for types that are not art.
        internal static Object MakePlaceholder(Type type, string name)
        {
            if (!IsArt(type))
                return null;
            Type concrete = type == typeof(Texture) ? typeof(Texture2D) : type;
            var placeholder = (Object)EngineCore.CreateInstance(concrete);
            placeholder.name = name;
            return placeholder;
        }

        // Asset types the engine makes from art files; scripts, prefabs and data are not art.
        static bool IsArt(Type type)
        {
            if (type == typeof(Texture))
                return true;
            if (type.IsAbstract || type == typeof(Object) || type == typeof(TextAsset))
                return false;
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type) ||
                typeof(AssetBundle).IsAssignableFrom(type) || typeof(AssetBundleManifest).IsAssignableFrom(type))
                return false;
            return typeof(Object).IsAssignableFrom(type) && type.Assembly == typeof(Object).Assembly;
        }
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes;

        public TextAsset() : this(new byte[0]) {}

        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty)) {}

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                // A UTF-8 byte order mark is not part of the text.
                if (m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF)
                    return System.Text.Encoding.UTF8.GetString(m_Bytes, 3, m_Bytes.Length - 3);
                return System.Text.Encoding.UTF8.GetString(m_Bytes);
            }
        }

        public byte[] bytes { get { return m_Bytes; } }

        public override string ToString() { return text; }
    }
}
