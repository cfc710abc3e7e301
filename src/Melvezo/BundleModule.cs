/*
 * Manages Unity asset bundles listed in a platform manifest under the persistent data path,
 * loading and unloading them by reference count together with their dependencies. Initialize runs
 * a chore that reads the manifest, records each bundle's path and dependency lists, and dispatches
 * Initialized; every other operation looks bundles up in that table. Bundles are loaded either
 * synchronously through SettleBundle or asynchronously through SettleBundleRequest, whose handler
 * queues concurrent requests for the same bundle and answers all of them when the one load
 * finishes. UnsettleBundle removes one reference and, when a bundle unloads, cascades through its
 * dependencies. Load, scene, instantiate and list requests take a temporary reference when the
 * bundle is not loaded and give it back after replying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ionic.Zlib;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melvezo
{
    /// <summary>
    /// Message-driven module; the nested request types are answered by the request-handler
    /// coroutines below, which fill the fields marked [Reply] before calling Reply.
    /// </summary>
    public class BundleModule : Module
    {
        /// <summary>
        /// Dispatched at the end of each initialization chore, with Success set to whether the
        /// manifest was read.
        /// </summary>
        public class Initialized : SuccessMessageBase
        {

        }

        /// <summary>
        /// Type is passed through to the bundle's LoadAsset or LoadAssetAsync, and Async picks
        /// between them. Success is true exactly when Object ended up non-null.
        /// </summary>
        public class LoadRequest : RequestBase
        {
            public string BundleName, AssetName;
            public Type Type;
            public bool Async;
            [Reply]
            public bool Success;
            [Reply]
            public UnityEngine.Object Object;
        }

        /// <summary>
        /// Loads a scene by name once its bundle is loaded; Additive false replaces the open
        /// scenes.
        /// </summary>
        public class LoadSceneRequest : RequestBase
        {
            public string BundleName, SceneName;
            public bool Additive;
            [Reply]
            public bool Success;
        }

        /// <summary>
        /// Replies with a fresh instance of the named prefab in GameObject, or with GameObject left
        /// null when the bundle or prefab cannot be found.
        /// </summary>
        public class InstantiateRequest : RequestBase
        {
            public string BundleName, PrefabName;
            [Reply]
            public GameObject GameObject;
        }

        /// <summary>
        /// The lists in this and the scene request come from the cache filled the first time the
        /// bundle is loaded.
        /// </summary>
        public class ListAssetsRequest : RequestBase
        {
            public string BundleName;
            [Reply]
            public bool Success;
            [Reply]
            public List<string> AssetNames;            
        }

        public class ListScenesRequest : RequestBase
        {
            public string BundleName;
            [Reply]
            public bool Success;
            [Reply]
            public List<string> ScenePaths;
        }

        /// <summary>
        /// Adds one reference to the bundle, loading it and its dependencies first if needed; each
        /// successful reply stands for one reference that must later be released with
        /// UnsettleBundleCall or UnsettleBundle.
        /// </summary>
        public class SettleBundleRequest : RequestBase
        {
            public string BundleName;
            [Reply]
            public bool Success;
        }

        /// <summary>
        /// Releases one reference without a reply.
        /// </summary>
        public class UnsettleBundleCall : MessageBase
        {
            public string BundleName;
        }

        /// <summary>
        /// Per-bundle state keyed by name in bundleInfoes; entries are created at initialization
        /// and live until UnloadAll.
        /// </summary>
        private class BundleInfo
        {
            public string Name;
            public string Path;
            public AssetBundle Bundle;
            /// <summary>
            /// Number of holders of the loaded bundle. It can drop below zero while an async load
            /// is pending, when a release arrives before the load completes; FinishSettleRequest
            /// then adds the queued request count back.
            /// </summary>
            public int RefCount;
            /// <summary>
            /// Set the first time the bundle loads; Assets and ScenePaths stay valid after the
            /// bundle is unloaded, so list requests can answer without reloading.
            /// </summary>
            public bool LoadedOnce;
            /// <summary>
            /// All transitive dependencies from the manifest; reference counting walks this list,
            /// whereas DirectDependencies is read only by TrySettleBundleIfNotExists.
            /// </summary>
            public List<string> Dependencies = new List<string>();
            public List<string> DirectDependencies = new List<string>();
            public List<string> Assets = new List<string>();
            public List<string> ScenePaths = new List<string>();
            /// <summary>
            /// Settle requests waiting on the asynchronous load in flight; non-empty means a load
            /// is running, and later settle requests for the bundle join this queue instead of
            /// starting another.
            /// </summary>
            public List<SettleBundleRequest> Requests = new List<SettleBundleRequest>(); 
        }

        public bool IsInitialized;
        public string BasePath;
        /// <summary>
        /// Refilled from the manifest on each successful initialization.
        /// </summary>
        public List<string> BundleNames = new List<string>();        
        public List<string> Variants = new List<string>();                
        
        private Dictionary<string, BundleInfo> bundleInfoes = new Dictionary<string, BundleInfo>();
        /// <summary>
        /// Kept after the manifest bundle is unloaded with Unload(false), which leaves loaded
        /// assets alive; released in UnloadAll.
        /// </summary>
        private AssetBundleManifest manifest;

        /// <summary>
        /// BasePath must be set before Initialize, because every bundle path is derived from this
        /// when the table is built.
        /// </summary>
        public string BaseFullPath
        {
            get { return UnityPath.PlatformCombine(Application.persistentDataPath, BasePath); }
        }

        public override void OnRegistered()
        {

        }

        public override void Update()
        {
        }

        public override void OnUnregistering()
        {
            // Unregistering unloads every bundle and resets the initialized state.
            UnloadAll();
        }

        /// <summary>
        /// Name of the manifest bundle and folder for the current build target; WebGL in the editor
        /// reads the x64 set. Returns null on any other platform.
        /// </summary>
        public static string PlatformString()
        {
            if (UnityPlatform.IsForAndroid)
                return $"Android";
            if (UnityPlatform.IsForWindows)
                return $"x64";
            if (UnityPlatform.IsForIOS)
                return $"iOS";
            if (UnityPlatform.IsForWebGL)
                if (Application.isEditor)
                    return $"x64";
                else
                    return $"WebGL";
            return null;
        }

        public void Initialize()
        {
            // Returns immediately; completion is signalled by the Initialized message, and bundle
            // lookups fail until then because the table is empty.
            Chore.Execute(InitializeChore);
        }

        public T LoadAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
        {
            // Does not load the bundle: null comes back when the bundle is known but not currently
            // settled, and an error is logged only for an unknown name.
            var info = bundleInfoes.GetOrDefault(bundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.LoadAsset(): No such bundle: {bundleName}");
                return null;
            }
            
            if (info.Bundle == null)
                return null;

            return info.Bundle.LoadAsset<T>(assetName);
        }

        public T[] LoadAllAsset<T>(string bundleName) where T : UnityEngine.Object
        {
            // Same rules as LoadAsset: null for an unknown or unloaded bundle.
            var info = bundleInfoes.GetOrDefault(bundleName);
            
            if (info == null)
            {
                Debug.LogError($"BundleModule.LoadAsset(): No such bundle: {bundleName}");
                return null;
            }

            if (info.Bundle == null)
                return null;

            return info.Bundle.LoadAllAssets<T>();
        }

        public bool LoadScene(string bundleName, string sceneName, bool additive = false)
        {
            // SceneManager can find the scene by name only while its bundle is loaded, so the
            // bundle is checked first; the return value says nothing about whether the scene name
            // exists.
            var info = bundleInfoes.GetOrDefault(bundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.LoadScene(): No such bundle: {bundleName}");
                return false;
            }
            
            if (info.Bundle == null)
                return false;

            SceneManager.LoadScene(sceneName, additive == false ? LoadSceneMode.Single : LoadSceneMode.Additive);

            return true;
        }

        public List<string> ListBundles()
        {
            // A copy of the known names, empty before initialization.
            return bundleInfoes.Keys.ToList();
        }

        public string[] ListAssetNames(string bundleName)
        {
            // Asks the loaded bundle directly rather than the LoadedOnce cache, so this returns
            // null whenever the bundle is unloaded; ListScenePaths behaves the same way.
            var info = bundleInfoes.GetOrDefault(bundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.ListAssetNames(): No such bundle: {bundleName}");
                return null;
            }
            
            if (info.Bundle == null)
                return null;

            return info.Bundle.GetAllAssetNames();
        }

        public string[] ListScenePaths(string bundleName)
        {
            var info = bundleInfoes.GetOrDefault(bundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.ListScenePaths(): No such bundle: {bundleName}");
                return null;
            }
            
            if (info.Bundle == null)
                return null;

            return info.Bundle.GetAllScenePaths();
        }

        public bool IsSettledBundle(string bundleName)
        {
            var info = bundleInfoes.GetOrDefault(bundleName);
            // True while the bundle is loaded, whatever its reference count.
            return info != null && info.Bundle != null;
        }

        public bool SettleBundleAsync(string bundleName)
        {
            // Sends a SettleBundleRequest and returns at once; true means only that the name is
            // known. No reply is awaited here, so the reference it adds must be released later.
            var info = bundleInfoes.GetOrDefault(bundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.SettleBundleAsync(): No such bundle: {bundleName}");
                return false;
            }

            var req = new SettleBundleRequest();
            req.BundleName = bundleName;
            GameSystem.Request(req);

            return true;
        }

        public bool TrySettleBundleIfNotExists(string bundleName)
        {
            // Loads only what is missing: direct dependencies not yet loaded are settled
            // synchronously, and the bundle itself gains a reference only when this call loads it.
            // Already loaded bundles get no new reference, so repeated calls do not stack counts.
            // Returns false only for an unknown name.
            var info = bundleInfoes.GetOrDefault(bundleName);
            if (info == null)
                return false;

            foreach (var dep in info.DirectDependencies)
            {
                var depInfo = bundleInfoes.GetOrDefault(dep);
                if (depInfo != null && depInfo.Bundle == null)
                    SettleBundle(dep);
            }

            if (info.Bundle == null)
            {
                info.Bundle = AssetBundle.LoadFromFile(info.Path);
                info.RefCount++;
            }

            if (info.LoadedOnce == false)
            {
                info.Assets = info.Bundle.GetAllAssetNames().ToList();
                info.ScenePaths = info.Bundle.GetAllScenePaths().ToList();
                info.LoadedOnce = true;   
            }

            return true;
        }

        /// <summary>
        /// This load is synchronous, and each call adds one reference. Each known dependency, direct
        /// or transitive, gains a reference as well, through a recursive call if it is not loaded yet.
        /// </summary>
        public bool SettleBundle(string bundleName)
        {
            var info = bundleInfoes.GetOrDefault(bundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.SettleBundle(): No such bundle: {bundleName}");
                return false;
            }

            // Example: A depends on B and C, and B on C. Settling A with nothing loaded gives C
            // two references (one through B, one from A's own list), B one and A one;
            // UnsettleBundle walks the same shape, so unsettling A brings all three back to zero.
            foreach (var dep in info.Dependencies)
            {
                var depInfo = bundleInfoes.GetOrDefault(dep);
                if (depInfo != null)
                {
                    if (depInfo.Bundle != null)
                        depInfo.RefCount++;
                    else
                        SettleBundle(dep);
                }
            }

            // The bundle may already be loaded, for instance as another bundle's dependency, in
            // which case only its count grows below.
            if (info.Bundle == null)
                info.Bundle = AssetBundle.LoadFromFile(info.Path);

            if (info.Bundle == null)
            {
                Debug.LogError($"BundleModule.SettleBundle(): Load Failed: {bundleName}");
                // The references just added to dependencies are handed back through UnsettleBundle
                // before reporting failure.
                foreach (var dep in info.Dependencies)
                {
                    var depInfo = bundleInfoes.GetOrDefault(dep);
                    if (depInfo != null && depInfo.Bundle != null)
                        UnsettleBundle(depInfo);
                }
                return false;
            }

            if (info.LoadedOnce == false)
            {
                info.Assets = info.Bundle.GetAllAssetNames().ToList();
                info.ScenePaths = info.Bundle.GetAllScenePaths().ToList();
                info.LoadedOnce = true;   
            }
            
            // The reference is counted only after a successful load.
            info.RefCount++;

            return true;
        }

        public bool UnsettleBundle(string bundleName)
        {
            // Releases one reference; the bundle and, through the cascade, its dependencies unload
            // when their counts reach zero. Returns true for any known name, whether or not
            // anything was unloaded.
            var info = bundleInfoes.GetOrDefault(bundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.UnsettleBundle(): No such bundle: {bundleName}");
                return false;
            }

            UnsettleBundle(info);

            return true;
        }

        public string DumpString()
        {
            var builder = new StringBuilder();

            // Lists every known bundle as "name : count", loaded or not.
            foreach (var pair in bundleInfoes)
            {
                var info = pair.Value;
                builder.AppendFormat("{0} : {1}\n", info.Name, info.RefCount);
            }

            return $"{builder}";
        }

        private IEnumerator InitializeChore()
        {
            // The manifest lives in a bundle named after the platform folder, at BaseFullPath
            // joined with PlatformString().
            var path = UnityPath.PlatformCombine(BaseFullPath, PlatformString());
            var zipReq = AssetBundle.LoadFromFileAsync(path);
            yield return WaitFor.Async(zipReq);

            // Without the manifest bundle the table stays empty and Initialized reports failure.
            if (zipReq.assetBundle == null)
            {
                IsInitialized = false;
                new Initialized()
                {
                    Success = false
                }.Dispatch();
                yield break;
            }

            // Unity stores the manifest in that bundle under the asset name AssetBundleManifest.
            var manifestReq = zipReq.assetBundle.LoadAssetAsync<AssetBundleManifest>("AssetBundleManifest");
            yield return WaitFor.Async(manifestReq);

            this.manifest = manifestReq.asset as AssetBundleManifest;
            IsInitialized = this.manifest != null;

            // Unload(false) drops the bundle but keeps the loaded manifest object alive.
            zipReq.assetBundle.Unload(false);

            if (IsInitialized)
            {
                BundleNames.Clear();
                BundleNames.AddRange(manifest.GetAllAssetBundles());

                for (int i = 0; i < BundleNames.Count; i++)
                {
                    var name = BundleNames[i];
                    var info = CreateBundleInfo(name);
                    // Add throws on a name already present, so a second initialization needs the
                    // table cleared first, as UnloadAll does.
                    bundleInfoes.Add(info.Name, info);
                }
            }
            
            new Initialized()
            {
                Success = IsInitialized
            }.Dispatch();
        }

        /// <summary>
        /// Answers in one of three ways: an already loaded bundle gains a reference and is replied
        /// to at once; a load already running queues the request; otherwise this request starts the
        /// load of its dependencies and the bundle, and FinishSettleRequest replies to everything
        /// queued meanwhile.
        /// </summary>
        [RequestHandler]
        private IEnumerator Handler(SettleBundleRequest req)
        {
            yield return null;

            var info = bundleInfoes.GetOrDefault(req.BundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.Handler_SettleBundleRequest(): No such Bundle: {req.BundleName}");
                req.Success = false;
                req.Reply();
                yield break;
            }

            if (info.Bundle != null)
            {
                info.RefCount++;
                req.Success = true;
                req.Reply();
                yield break;
            }

            if (info.Requests.Count > 0)
            {
                info.Requests.Add(req);
                yield break;
            }

            // The first request is queued too, so FinishSettleRequest counts and answers it along
            // with any that arrive during the load.
            info.Requests.Add(req);

            // Dependencies are settled in manifest order, each unloaded one through its own
            // awaited request, which itself joins the queue of any settle of that dependency
            // already running.
            for (int i = 0; i < info.Dependencies.Count; i++)
            {
                var dep = info.Dependencies[i];

                var depInfo = bundleInfoes.GetOrDefault(dep);
                if (depInfo.Bundle != null)
                {
                    depInfo.RefCount++;
                }
                else
                {
                    var settleReq = new SettleBundleRequest()
                    {
                        BundleName = dep
                    };
                    yield return WaitFor.Reply(settleReq);

                    if (settleReq.Success == false)
                    {
                        Debug.LogError(
                            $"BundleModule.Handler_SettleBundleRequest(): Fail to load dependent bundle: {settleReq.BundleName} from {req.BundleName}");

                        // Releases the references already taken for dependencies 0 to i-1; the
                        // failing one holds none.
                        for (int j = 0; j < i; j++)
                        {
                            var loadedDep = info.Dependencies[j];
                            var loadedDepInfo = bundleInfoes.GetOrDefault(loadedDep);
                            UnsettleBundle(loadedDepInfo);
                        }
                        
                        // Bundle is still null here, so this replies failure to every queued
                        // request and sets the count to zero.
                        FinishSettleRequest(info);

                        yield break;
                    }
                }
            }

            var loadReq = AssetBundle.LoadFromFileAsync(info.Path);
            yield return WaitFor.Async(loadReq);

            info.Bundle = loadReq.assetBundle;

            if (info.Bundle == null)
            {
                // Every dependency holds a reference from this request at this point, so all of
                // them are released.
                for (int j = 0; j < info.Dependencies.Count; j++)
                {
                    var loadedDepInfo = bundleInfoes.GetOrDefault(info.Dependencies[j]);
                    UnsettleBundle(loadedDepInfo);
                }

                FinishSettleRequest(info);

                yield break;
            }
            
            if (info.LoadedOnce == false)
            {
                info.Assets = info.Bundle.GetAllAssetNames().ToList();
                info.ScenePaths = info.Bundle.GetAllScenePaths().ToList();
                info.LoadedOnce = true;   
            }

            FinishSettleRequest(info);
        }

        /// <summary>
        /// Releases one reference; nothing is sent back.
        /// </summary>
        [Handler]
        private void Handler(UnsettleBundleCall msg)
        {
            UnsettleBundle(msg.BundleName);
        }

        /// <summary>
        /// If the bundle is not loaded, it is settled just for this request and released after the
        /// reply; an already loaded bundle is used without taking a reference.
        /// </summary>
        [RequestHandler]
        private IEnumerator Handler(LoadRequest req)
        {
            yield return null;

            var info = bundleInfoes.GetOrDefault(req.BundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.Handler_LoadRequest(): No such Bundle: {req.BundleName}");
                req.Success = false;
                req.Reply();
                yield break;
            }

            var runningSettleRequest = false;

            if (info.Bundle == null)
            {
                var settleReq = new SettleBundleRequest();
                settleReq.BundleName = req.BundleName;
                yield return WaitFor.Reply(settleReq);
                runningSettleRequest = settleReq.Success;
            }

            // Checked again rather than trusting the settle reply, since the bundle stays null
            // when that settle failed.
            if (info.Bundle != null)
            {
                if (req.Async)
                {
                    var aReq = info.Bundle.LoadAssetAsync(req.AssetName, req.Type);
                    yield return WaitFor.Async(aReq);
                    req.Object = aReq.asset;
                }
                else
                {
                    req.Object = info.Bundle.LoadAsset(req.AssetName, req.Type);
                }
            }

            // A missing asset and a bundle that failed to load both report Success false.
            req.Success = req.Object != null;
            req.Reply();

            // Releasing after Reply keeps the result usable, because Unload(false) leaves already
            // loaded assets alive.
            if (runningSettleRequest)
                UnsettleBundle(info);
        }

        [RequestHandler]
        private IEnumerator Handler(LoadSceneRequest req)
        {
            yield return null;

            var info = bundleInfoes.GetOrDefault(req.BundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.RequestHandler_LoadSceneRequest(): No such Bundle: {req.BundleName}");
                req.Success = false;
                req.Reply();
                yield break;
            }

            var runningSettleRequest = false;

            if (info.Bundle == null)
            {
                var settleReq = new SettleBundleRequest();
                settleReq.BundleName = req.BundleName;
                yield return WaitFor.Reply(settleReq);
                runningSettleRequest = settleReq.Success;
            }

            if (info.Bundle != null)
            {
                var sceneReq = SceneManager.LoadSceneAsync(req.SceneName, req.Additive == false ? LoadSceneMode.Single : LoadSceneMode.Additive);
                // LoadSceneAsync can return null when the scene cannot be loaded, and then nothing
                // is awaited.
                if (sceneReq != null)
                    yield return WaitFor.Async(sceneReq);
            }

            // Success reflects only whether the bundle was loaded, not whether the scene was found
            // or loaded.
            req.Success = info.Bundle != null;
            req.Reply();

            if (runningSettleRequest)
                UnsettleBundle(info);
        }

        [RequestHandler]
        private IEnumerator Handler(InstantiateRequest req)
        {
            yield return null;

            var info = bundleInfoes.GetOrDefault(req.BundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.Handler_InstantiateRequest(): No such Bundle: {req.BundleName}");
                // This request has no Success field: a null GameObject in the reply is the failure
                // signal.
                req.Reply();
                yield break;
            }

            var runningSettleRequest = false;

            if (info.Bundle == null)
            {
                var settleReq = new SettleBundleRequest();
                settleReq.BundleName = req.BundleName;
                yield return WaitFor.Reply(settleReq);
                runningSettleRequest = settleReq.Success;
            }

            if (info.Bundle != null)
            {
                // The prefab asset is loaded synchronously and copied; only the copy is returned.
                var go = info.Bundle.LoadAsset<GameObject>(req.PrefabName);
                if (go != null)
                    req.GameObject = UnityEngine.Object.Instantiate(go);
            }
            
            req.Reply();

            if (runningSettleRequest)
                UnsettleBundle(info);
        }

        /// <summary>
        /// Answers from the cache filled at first load, so a bundle loaded before needs no reload;
        /// a never-loaded bundle is settled once to fill the cache and then released.
        /// </summary>
        [RequestHandler]
        private IEnumerator RequestHandler(ListAssetsRequest req)
        {
            yield return null;

            var info = bundleInfoes.GetOrDefault(req.BundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.RequestHandler_ListAssetsRequest(): No such Bundle: {req.BundleName}");
                req.Success = false;
                req.Reply();
                yield break;
            }

            var loaded = false;
            if (info.LoadedOnce == false)
            {
                var settleReq = new SettleBundleRequest();
                settleReq.BundleName = req.BundleName;
                yield return WaitFor.Reply(settleReq);
                loaded = settleReq.Success;
            }

            if (info.LoadedOnce)
                req.AssetNames = info.Assets;

            req.Success = req.AssetNames != null;
            req.Reply();

            if (loaded)
                UnsettleBundle(info);
        }

        [RequestHandler]
        private IEnumerator Handler(ListScenesRequest req)
        {
            yield return null;

            var info = bundleInfoes.GetOrDefault(req.BundleName);
            if (info == null)
            {
                Debug.LogError($"BundleModule.Handler_ListScenesRequest(): No such Bundle: {req.BundleName}");
                req.Success = false;
                req.Reply();
                yield break;
            }

            var loaded = false;
            // Same flow as the asset listing, using the cached scene paths.
            if (info.LoadedOnce == false)
            {
                var settleReq = new SettleBundleRequest();
                settleReq.BundleName = req.BundleName;
                yield return WaitFor.Reply(settleReq);
                loaded = settleReq.Success;
            }

            if (info.LoadedOnce)
                req.ScenePaths = info.ScenePaths;

            req.Success = req.ScenePaths != null;
            req.Reply();

            if (loaded)
                UnsettleBundle(info);
        }

        /// <summary>
        /// Runs during initialization while manifest is set; Path is BaseFullPath joined with the
        /// bundle name.
        /// </summary>
        private BundleInfo CreateBundleInfo(string name)
        {
            var info = new BundleInfo();

            info.Name = name;
            info.Path = UnityPath.PlatformCombine(BaseFullPath, name);

            info.Dependencies.AddRange(manifest.GetAllDependencies(name));
            info.DirectDependencies.AddRange(manifest.GetDirectDependencies(name));
            
            return info;
        }

        /// <summary>
        /// Takes one reference away and returns true only when this call unloaded the bundle. While
        /// the bundle is unloaded, a release is an error unless a load is pending, in which case
        /// the count drops ahead of the load and FinishSettleRequest settles it later.
        /// </summary>
        private bool ReleaseBundle(BundleInfo info)
        {
            if (info.Bundle == null)
            {
                if (info.Requests.Count == 0)
                    Debug.LogError($"BundleModule.ReleaseBundle(): Not loaded: {info.Name}");
                else
                    info.RefCount--;
                return false;
            }

            info.RefCount--;
            if (info.RefCount != 0)
                return false;

            // Unload(false) leaves objects already loaded from the bundle in place.
            info.Bundle.Unload(false);
            info.Bundle = null;
            return true;
        }

        /// <summary>
        /// Checks only that every dependency has an entry in the table, not whether it is loaded.
        /// </summary>
        private bool IsDependenciesLoaded(BundleInfo info)
        {
            for (int i = 0; i < info.Dependencies.Count; i++)
            {
                var depName = info.Dependencies[i];
                var depInfo = bundleInfoes.GetOrDefault(depName);
                if (depInfo == null)
                    return false;
            }
            return true;
        }

        private void UnloadAll()
        {
            foreach (var pair in bundleInfoes)
            {
                // Unload(true) also destroys objects loaded from each bundle, so nothing from them
                // survives this call.
                AssetBundle bundle = pair.Value.Bundle;
                if (bundle != null)
                    bundle.Unload(true);
            }

            bundleInfoes.Clear();

            Resources.UnloadAsset(manifest);
            manifest = null;
            IsInitialized = false;
        }

        /// <summary>
        /// Runs once per load attempt. On success each queued request becomes one reference; for
        /// example, two queued requests and one release received during the load give -1 + 2 = 1.
        /// On failure the count is reset to zero.
        /// </summary>
        private void FinishSettleRequest(BundleInfo info)
        {
            var success = info.Bundle != null;
            if (success)
            {
                info.RefCount += info.Requests.Count;
            }
            else
            {
                info.RefCount = 0;
                Debug.LogError($"BundleModule.FinishSettleRequest(): Load Failed: {info.Name}");
            }

            for (int i = 0; i < info.Requests.Count; i++)
            {
                var req = info.Requests[i];
                req.Success = success;
                req.Reply();
            }
            info.Requests.Clear();

            // Reached when releases during the load cancel out the queued requests, e.g. one
            // request and one release: -1 + 1 = 0. The count is bumped to one so UnsettleBundle
            // can take it back to zero, unload the bundle and release its dependencies.
            if (success && info.Bundle != null && info.RefCount == 0)
            {
                info.RefCount++;
                UnsettleBundle(info);
            }
        }

        /// <summary>
        /// Cascades to dependencies only when this bundle actually unloaded; while it stays loaded,
        /// the references it took on them remain.
        /// </summary>
        private bool UnsettleBundle(BundleInfo info)
        {
            if (ReleaseBundle(info))
            {
                for (int i = 0; i < info.Dependencies.Count; i++)
                {
                    var dep = info.Dependencies[i];
                    var depInfo = bundleInfoes.GetOrDefault(dep);
                    UnsettleBundle(depInfo);
                }
                return true;
            }
            return false;
        }
    }

}
