using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;

using Melvezo;
using IxmeZa;
using ZenviRen.Data;
using ZenviRen.Localization;

namespace ZenviRen.AssetBundle
{
    /// <summary>
    /// The game's asset bundles, named "path/name" and a suffix for their level: the bundles that
    /// come with the app, the patch bundles and the additional (high quality) ones. Initialize is
    /// the start's part: it settles the app bundles and loads the app tables, then the patch
    /// bundles, and marks the tables initialized; progress goes out as LoadingProgress.
    ///
    /// With the config AssetBundleSimulator on (the default) no bundle file is read: every bundle
    /// counts as present and settled, and the asset "b" of the bundle "x/a@app" is the bundle
    /// resource "x/a/b"; no bundle is listed as valid. With it off, the bundles are the files in
    /// the local bundle folder (persistentDataPath/DLC), each loaded when first settled. Nothing
    /// in either is missing, so the download size is 0 and nothing is downloaded.
    /// </summary>
    public partial class AssetBundleModule
    {
        public const string APP_BUNDLE_SUFFIX = "@app";
        public const string PATCH_BUNDLE_SUFFIX = "@bundle";
        public const string ADDITIONAL_BUNDLE_SUFFIX = "@hq";

        public enum BundleLevel
        {
            App,
            Patch,
            Additional,
        }

        /// <summary>
        /// ReadyApp: the app bundles are settled and the app tables loaded. ReadyFully: every
        /// bundle is settled and the tables initialized.
        /// </summary>
        public enum Status
        {
            None,
            Initializing,
            ReadyApp,
            ReadyFully,
        }

        public class InitializeProgress : MessageBase
        {
            public int CurrentCount;
            public int TotalCount;
            public string DescriptionText;
        }

        public class DownloadProgress : MessageBase
        {
            public long DownloadedSize;
            public long TotalSize;
            public string DescriptionText;
        }

        /// <summary>
        /// 0 of 0 when there was nothing to load.
        /// </summary>
        public class LoadingProgress : MessageBase
        {
            public int CurrentLoadingCount;
            public int TotalLoadingCount;
            public string DescriptionText;
        }

        public class DownloadableAssetBundleSizeMessage : MessageBase
        {
            public long DownloadTotalSize;
        }

        /// <summary>
        /// Every bundle is settled and the tables are initialized.
        /// </summary>
        public class LoadingCompleteMessage : MessageBase
        {
        }

        /// <summary>
        /// The start is over: the game may be played.
        /// </summary>
        public class StartPlayMessage : MessageBase
        {
        }

        public class DownloadAdditionalComplete : MessageBase
        {
        }

        /// <summary>
        /// Answered once the download size is known.
        /// </summary>
        public class TryGetDownloadableAssetBundleSizeQuery : QueryBase
        {
            [QueryReply]
            public long DownloadTotalSize;
        }

        /// <summary>
        /// Whether the download presentation, which plays while bundles download, has finished.
        /// </summary>
        public class AllowToGoAfterLoadingStepQuery : QueryBase
        {
            [QueryReply]
            public bool IsAllowed;
        }

        public class ValidBundleQuery : QueryBase
        {
            public string BundleNameToCheckValidation;
            [QueryReply]
            public bool IsValid;
        }

        public class ValidBundlesQuery : QueryBase
        {
            public enum BundleType
            {
                All,
                CardData,
            }

            public BundleType FilterType;
            [QueryReply]
            public List<string> ValidAssetBundleNames;
        }

        private class AssetBundleInfo
        {
            public string Name;
            public string Path;
            public BundleLevel Level;
            public UnityEngine.AssetBundle AssetBundle;

            public bool IsSettled
            {
                get { return AssetBundle != null; }
            }
        }

        private Dictionary<string, AssetBundleInfo> bundles = new Dictionary<string, AssetBundleInfo>();

        public Status CurrentStatus { get; private set; }

        public bool IsDownloadCompleted { get; private set; }

        public bool IsSimulator
        {
            get { return GameSystem.Config.GetBool("AssetBundleSimulator", true); }
        }

        public static string LocalBundlePath
        {
            get { return Path.Combine(Application.persistentDataPath, "DLC"); }
        }

        /// <summary>
        /// The additional bundles are there: every bundle is, in the simulator.
        /// </summary>
        public bool IsHQReady
        {
            get { return IsSimulator || bundles.Values.Any(info => info.Level == BundleLevel.Additional); }
        }

        public override void OnRegistered()
        {
            AssetBundleManager.Module = this;
            CardDataImageInfo.Initialize(this);
        }

        public override void OnUnregistering()
        {
            foreach (var info in bundles.Values)
            {
                if (info.IsSettled)
                    info.AssetBundle.Unload(false);
            }
            bundles.Clear();

            if (AssetBundleManager.Module == this)
                AssetBundleManager.Module = null;
            CardDataImageInfo.Destroy();
        }

        /// <summary>
        /// The start's bundle step, run once as a chore: the app bundles settle and the app tables
        /// load (ReadyApp), the size left to download is told, the other bundles settle, the
        /// related modules and the tables finish (ReadyFully, LoadingCompleteMessage) and the play
        /// starts (StartPlayMessage).
        /// </summary>
        public IEnumerator Initialize()
        {
            if (CurrentStatus != Status.None)
                yield break;
            CurrentStatus = Status.Initializing;

            CollectBundles();

            yield return SettleBundles(BundleLevel.App);
            DB.PreAssetBundleInit();
            InitRelatedModulesAfterSettleAppBundles();
            CurrentStatus = Status.ReadyApp;

            // Nothing is missing (see the class), so the size to download is 0.
            new DownloadableAssetBundleSizeMessage { DownloadTotalSize = 0L }.Dispatch();
            IsDownloadCompleted = true;
            new BackgroundDownloadIndicatorModule.VisibleIndicatorMessage { Visible = false }.Dispatch();

            yield return SettleBundles(BundleLevel.Patch);
            InitRelatedModulesAfterSettleOtherBundles();
            CurrentStatus = Status.ReadyFully;
            new LoadingCompleteMessage().Dispatch();
            new StartPlayMessage().Dispatch();
        }

        /// <summary>
        /// Ends once Initialize has ended.
        /// </summary>
        public IEnumerator WaitDoneInitialize()
        {
            while (CurrentStatus != Status.ReadyFully)
                yield return null;
        }

        /// <summary>
        /// What reads the app bundles. DB.PreAssetBundleInit comes before it.
        /// </summary>
        public void InitRelatedModulesAfterSettleAppBundles()
        {
            FontManager.Initialize();
        }

        /// <summary>
        /// What reads the other bundles, and then the tables are initialized.
        /// </summary>
        public void InitRelatedModulesAfterSettleOtherBundles()
        {
            DB.PostAssetBundleInit();
        }

        public bool IsAssetBundleExists(string bundleName)
        {
            return IsSimulator || bundles.ContainsKey(bundleName);
        }

        /// <summary>
        /// Loads the bundle's file; true when it is settled. The simulator's bundles always are.
        /// </summary>
        public bool SettleAssetBundle(string bundleName)
        {
            if (IsSimulator)
                return true;

            AssetBundleInfo info;
            if (!bundles.TryGetValue(bundleName, out info))
                return false;
            if (!info.IsSettled)
                info.AssetBundle = UnityEngine.AssetBundle.LoadFromFile(info.Path);
            return info.IsSettled;
        }

        public void UnsettleAssetBundle(string bundleName)
        {
            AssetBundleInfo info;
            if (bundles.TryGetValue(bundleName, out info) && info.IsSettled)
            {
                info.AssetBundle.Unload(false);
                info.AssetBundle = null;
            }
        }

        /// <summary>
        /// Null when the bundle is missing, logged when showErrorLog is true.
        /// </summary>
        public string[] GetAllAssetNames(string bundleName, bool showErrorLog)
        {
            if (IsSimulator)
                return Resources.LoadAll<UnityEngine.Object>(SimulatedPath(bundleName)).Select(asset => asset.name).ToArray();

            var bundle = SettledBundle(bundleName, showErrorLog);
            return bundle != null ? bundle.GetAllAssetNames() : null;
        }

        public T LoadAsset<T>(string bundleName, string assetName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            if (IsSimulator)
                return BundleResources.Load<T>(SimulatedPath(bundleName, assetName));

            var bundle = SettledBundle(bundleName, showErrorLog);
            return bundle != null ? bundle.LoadAsset<T>(assetName) : null;
        }

        public IEnumerator<ChoreReturn<T>> LoadAssetAsync<T>(string bundleName, string assetName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            if (IsSimulator)
            {
                var node = WaitFor.Return(BundleResources.LoadAsync<T>(SimulatedPath(bundleName, assetName)));
                yield return ChoreReturn.Control(node);
                yield return ChoreReturn.Return(node.Value);
                yield break;
            }

            var bundle = SettledBundle(bundleName, showErrorLog);
            if (bundle == null)
            {
                yield return ChoreReturn.ReturnNull<T>();
                yield break;
            }

            var request = bundle.LoadAssetAsync<T>(assetName);
            yield return ChoreReturn.Control(WaitFor.Async(request));
            yield return ChoreReturn.Return(request.asset as T);
        }

        /// <summary>
        /// Nothing of the additional bundles is missing (see the class), so there is nothing to
        /// download.
        /// </summary>
        public bool IsNeedDownloadAdditional()
        {
            return false;
        }

        /// <summary>
        /// Calls onComplete once the additional bundles are all there, onFailed when they cannot
        /// be had.
        /// </summary>
        public IEnumerator DownloadAdditional(Action onComplete, Action onFailed)
        {
            new DownloadAdditionalComplete().Dispatch();
            if (onComplete != null)
                onComplete();
            yield break;
        }

        public void StopDownloadAdditional()
        {
        }

        /// <summary>
        /// Deletes the additional bundles of the local bundle folder.
        /// </summary>
        public void RemoveAllAdditional_DebugOnly()
        {
            foreach (var info in bundles.Values.Where(info => info.Level == BundleLevel.Additional).ToList())
            {
                UnsettleAssetBundle(info.Name);
                File.Delete(info.Path);
                bundles.Remove(info.Name);
            }
        }

        [Handler]
        private bool OnQuery(TryGetDownloadableAssetBundleSizeQuery query)
        {
            query.DownloadTotalSize = 0L;
            return CurrentStatus >= Status.ReadyApp;
        }

        [Handler]
        private bool OnQuery(ValidBundleQuery query)
        {
            query.IsValid = IsAssetBundleExists(query.BundleNameToCheckValidation);
            return true;
        }

        [Handler]
        private bool OnQuery(ValidBundlesQuery query)
        {
            var names = bundles.Keys.AsEnumerable();
            if (query.FilterType == ValidBundlesQuery.BundleType.CardData)
                names = names.Where(name => name.StartsWith(AssetBundleManager.CardDataBundlePrefix));
            query.ValidAssetBundleNames = names.ToList();
            return true;
        }

        /// <summary>
        /// The bundle files of the local bundle folder, by their names relative to it.
        /// </summary>
        private void CollectBundles()
        {
            bundles.Clear();
            if (IsSimulator || !Directory.Exists(LocalBundlePath))
                return;

            foreach (var path in Directory.GetFiles(LocalBundlePath, "*@*", SearchOption.AllDirectories))
            {
                var name = Path.GetRelativePath(LocalBundlePath, path).Replace('\\', '/');
                BundleLevel level;
                if (name.EndsWith(APP_BUNDLE_SUFFIX))
                    level = BundleLevel.App;
                else if (name.EndsWith(PATCH_BUNDLE_SUFFIX))
                    level = BundleLevel.Patch;
                else if (name.EndsWith(ADDITIONAL_BUNDLE_SUFFIX))
                    level = BundleLevel.Additional;
                else
                    continue;
                bundles.Add(name, new AssetBundleInfo { Name = name, Path = path, Level = level });
            }
        }

        private IEnumerator SettleBundles(BundleLevel level)
        {
            var targets = bundles.Values.Where(info => info.Level == level && !info.IsSettled).ToList();
            if (targets.Count == 0)
                new LoadingProgress { CurrentLoadingCount = 0, TotalLoadingCount = 0 }.Dispatch();

            for (int i = 0; i < targets.Count; i++)
            {
                if (!SettleAssetBundle(targets[i].Name))
                    Debug.LogErrorFormat("에셋번들 {0}을 로드하지 못했습니다.", targets[i].Name);
                new LoadingProgress
                {
                    CurrentLoadingCount = i + 1,
                    TotalLoadingCount = targets.Count,
                    DescriptionText = targets[i].Name,
                }.Dispatch();
                yield return null;
            }
        }

        /// <summary>
        /// The bundle, settled; null when it is not there, logged when showErrorLog is true.
        /// </summary>
        private UnityEngine.AssetBundle SettledBundle(string bundleName, bool showErrorLog)
        {
            if (SettleAssetBundle(bundleName))
                return bundles[bundleName].AssetBundle;
            if (showErrorLog)
                Debug.LogErrorFormat("에셋번들 {0}이 존재하지 않습니다.", bundleName);
            return null;
        }

        /// <summary>
        /// The simulator's resource path of a bundle ("x/a@app" gives "x/a") or of an asset in it.
        /// </summary>
        private static string SimulatedPath(string bundleName, string assetName = null)
        {
            var at = bundleName.LastIndexOf('@');
            var path = at < 0 ? bundleName : bundleName.Substring(0, at);
            return assetName == null ? path : path + "/" + assetName;
        }
    }
}
