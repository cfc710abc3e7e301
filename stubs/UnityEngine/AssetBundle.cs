// Stand-in for Unity's asset bundles: state holders. A bundle file that exists opens as a bundle the
// engine cannot look into: it lists no assets; art asked from it is a blank placeholder of the asked
// type, a prefab a blank placeholder prefab; other assets are not there.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        [NonSerialized] string m_Path;
        [NonSerialized] readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        AssetBundle() {}

        internal static void Clear() { s_Loaded.Clear(); }

        public static AssetBundle LoadFromFile(string path)
        {
            if (path == null || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            foreach (AssetBundle b in s_Loaded)
            {
                if (b.m_Path == path)
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            }
            var bundle = new AssetBundle();
            bundle.m_Path = path;
            bundle.name = Path.GetFileName(path);
            s_Loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            request.m_AssetBundle = LoadFromFile(path);
            request.m_Step = o => true;
            EngineCore.AddOperation(request);
            return request;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (AssetBundle b in s_Loaded.ToArray())
                b.Unload(unloadAllObjects);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_Assets.Values)
                    DestroyImmediate(asset);
            }
            m_Assets.Clear();
            s_Loaded.Remove(this);
            DestroyImmediate(this);
        }

        public bool Contains(string name) { return false; }
        public string[] GetAllAssetNames() { return new string[0]; }
        public string[] GetAllScenePaths() { return new string[0]; }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            if (name == null)
                throw new NullReferenceException("The input asset name cannot be null.");
            string key = type.FullName + "|" + name;
            if (m_Assets.TryGetValue(key, out Object cached) && cached != null)
                return cached;
            if (Placeholders.IsPrefabType(type))
            {
                // A prefab the bundle has not got: one blank placeholder prefab per name.
                string prefabKey = "prefab|" + name;
                if (!m_Assets.TryGetValue(prefabKey, out Object prefab) || prefab == null)
                {
                    prefab = Placeholders.CreatePrefab(Path.GetFileNameWithoutExtension(name));
                    m_Assets[prefabKey] = prefab;
                }
                return Placeholders.FromPrefab((GameObject)prefab, type);
            }
            Object asset = Resources.MakePlaceholder(type, Path.GetFileNameWithoutExtension(name));
            if (asset != null)
                m_Assets[key] = asset;
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest();
            request.m_Asset = LoadAsset(name, type);
            request.m_Step = o => true;
            EngineCore.AddOperation(request);
            return request;
        }

        // The bundle lists no assets: the request holds an empty array of the asked type.
        public AssetBundleRequest LoadAllAssetsAsync<T>()
        {
            var request = new AssetBundleRequest();
            request.m_AllAssets = new T[0] as Object[];
            request.m_Step = o => true;
            EngineCore.AddOperation(request);
            return request;
        }

        public Object[] LoadAllAssets() { return new Object[0]; }
        public Object[] LoadAllAssets(Type type) { return new Object[0]; }
        public T[] LoadAllAssets<T>() where T : Object { return new T[0]; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_AssetBundle;

        public AssetBundle assetBundle { get { return m_AssetBundle; } }
    }

    public class AssetBundleRequest : ResourceRequest
    {
        internal Object[] m_AllAssets;

        public Object[] allAssets { get { return m_AllAssets ?? (m_Asset != null ? new[] { m_Asset } : new Object[0]); } }
    }

    public class AssetBundleManifest : Object
    {
        [NonSerialized] readonly Dictionary<string, string[]> m_Dependencies = new Dictionary<string, string[]>();

        AssetBundleManifest() {}

        /// <summary>
        /// Nothing in this stub fills m_Dependencies, so this gives an empty array and
        /// GetAllDependencies finds no dependencies, unlike Unity, whose manifest lists the built
        /// bundles and their dependencies.
        /// </summary>
        public string[] GetAllAssetBundles()
        {
            var names = new List<string>(m_Dependencies.Keys);
            names.Sort(StringComparer.Ordinal);
            return names.ToArray();
        }

        public string[] GetDirectDependencies(string assetBundleName)
        {
            return m_Dependencies.TryGetValue(assetBundleName, out string[] deps) ? (string[])deps.Clone() : new string[0];
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            var result = new List<string>();
            var stack = new Stack<string>(GetDirectDependencies(assetBundleName));
            while (stack.Count > 0)
            {
                string name = stack.Pop();
                if (result.Contains(name) || name == assetBundleName)
                    continue;
                result.Add(name);
                foreach (string dep in GetDirectDependencies(name))
                    stack.Push(dep);
            }
            return result.ToArray();
        }
    }
}
