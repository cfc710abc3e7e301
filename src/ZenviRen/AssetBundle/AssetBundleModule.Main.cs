using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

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
    /// resource "x/a/b"; no bundle is listed as valid and nothing is downloaded. With it off, the
    /// bundles are the files in the local bundle folder (persistentDataPath/DLC), each loaded when
    /// first settled; the app and patch bundles of the bundle server's list (config
    /// AssetBundleServer, the server's address) that the folder lacks are downloaded into it at
    /// the start, once the player agrees, and its additional ones when the player asks for them
    /// (DownloadAdditional).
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

        /// <summary>
        /// A row of the bundle server's list, and of the local list of the bundles downloaded from
        /// it (AssetBundleList.json in the local bundle folder).
        /// </summary>
        private class ServedBundle
        {
            public string name;
            public long size;
            public string version;
        }

        const string BUNDLE_LIST_NAME = "AssetBundleList.json";

        private Dictionary<string, AssetBundleInfo> bundles = new Dictionary<string, AssetBundleInfo>();
        private Dictionary<string, ServedBundle> downloaded = new Dictionary<string, ServedBundle>();
        private List<ServedBundle> served = new List<ServedBundle>();
        private List<ServedBundle> downloads = new List<ServedBundle>();
        private UnityWebRequest additionalRequest;
        private long downloadTotalSize = -1;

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

        private static string ServerAddress
        {
            get { return GameSystem.Config.Get("AssetBundleServer"); }
        }

        /// <summary>
        /// The additional bundles are there, all of the list's: every bundle is, in the simulator.
        /// </summary>
        public bool IsHQReady
        {
            get { return IsSimulator || bundles.Values.Any(info => info.Level == BundleLevel.Additional) && !IsNeedDownloadAdditional(); }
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
        /// load (ReadyApp), the size left to download is told and what is missing downloads, the
        /// other bundles settle, the related modules and the tables finish (ReadyFully,
        /// LoadingCompleteMessage) and, once the download presentation has ended, the play starts
        /// (StartPlayMessage).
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

            if (!IsSimulator)
                yield return FetchBundleList();
            downloadTotalSize = downloads.Sum(entry => entry.size);
            new DownloadableAssetBundleSizeMessage { DownloadTotalSize = downloadTotalSize }.Dispatch();
            if (downloads.Count > 0)
                yield return Download();
            IsDownloadCompleted = true;
            new BackgroundDownloadIndicatorModule.VisibleIndicatorMessage { Visible = false }.Dispatch();

            yield return SettleBundles(BundleLevel.Patch);
            InitRelatedModulesAfterSettleOtherBundles();
            CurrentStatus = Status.ReadyFully;
            new LoadingCompleteMessage().Dispatch();

            // The download presentation plays while bundles download; the play waits for its end.
            if (downloadTotalSize > 0)
            {
                var allow = new AllowToGoAfterLoadingStepQuery();
                while (allow.Query() && !allow.IsAllowed)
                    yield return null;
            }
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
            GameSystem.FindModule<Sound.SoundModule>().InitBeforeBundleLoad();
        }

        /// <summary>
        /// What reads the other bundles, and then the tables are initialized.
        /// </summary>
        public void InitRelatedModulesAfterSettleOtherBundles()
        {
            GameSystem.FindModule<Sound.SoundModule>().Init();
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
        /// The bundle server's list has additional bundles that the local bundle folder lacks
        /// (the simulator asks for no list).
        /// </summary>
        public bool IsNeedDownloadAdditional()
        {
            return Missing(BundleLevel.Additional).Count > 0;
        }

        /// <summary>
        /// The download window (the waiting screen's, shown for it) asks the player; once agreed,
        /// the additional bundles download in the background with DownloadProgress, settle, and
        /// DownloadAdditionalComplete goes out before onComplete. A cancel, a failed download or a
        /// stop calls onFailed.
        /// </summary>
        public IEnumerator DownloadAdditional(Action onComplete, Action onFailed)
        {
            var additional = Missing(BundleLevel.Additional);
            var size = additional.Sum(entry => entry.size);
            var waiting = new AssetBundleWaitingModule();
            GameSystem.RegisterModule(waiting);
            var confirm = new DownloadConfirmWindowController.DownloadRequest_iOS { DownloadSize = size };
            yield return WaitFor.Reply(confirm);
            GameSystem.UnregisterModule(waiting);

            if (confirm.Success)
            {
                new BackgroundDownloadIndicatorModule.VisibleIndicatorMessage { Visible = true }.Dispatch();
                yield return DownloadBundles(additional, size, true);
                additionalRequest = null;
                new BackgroundDownloadIndicatorModule.VisibleIndicatorMessage { Visible = false }.Dispatch();
            }
            if (!confirm.Success || additional.Count > 0)
            {
                if (onFailed != null)
                    onFailed();
                yield break;
            }

            yield return SettleBundles(BundleLevel.Additional);
            new DownloadAdditionalComplete().Dispatch();
            if (onComplete != null)
                onComplete();
        }

        public void StopDownloadAdditional()
        {
            if (additionalRequest != null)
                additionalRequest.Abort();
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
            query.DownloadTotalSize = downloadTotalSize;
            return downloadTotalSize >= 0;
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
                AddBundle(Path.GetRelativePath(LocalBundlePath, path).Replace('\\', '/'), path);
        }

        /// <summary>
        /// A bundle file by its name, when the name ends with a level's suffix.
        /// </summary>
        private void AddBundle(string name, string path)
        {
            var level = LevelOf(name);
            if (level.HasValue)
                bundles[name] = new AssetBundleInfo { Name = name, Path = path, Level = level.Value };
        }

        private static BundleLevel? LevelOf(string name)
        {
            if (name.EndsWith(APP_BUNDLE_SUFFIX))
                return BundleLevel.App;
            if (name.EndsWith(PATCH_BUNDLE_SUFFIX))
                return BundleLevel.Patch;
            if (name.EndsWith(ADDITIONAL_BUNDLE_SUFFIX))
                return BundleLevel.Additional;
            return null;
        }

        /// <summary>
        /// The bundle server's list, asked again through the retry window while it can't be had.
        /// The app and then the patch bundles of it that the local bundle folder lacks are the
        /// ones to download.
        /// </summary>
        private IEnumerator FetchBundleList()
        {
            while (true)
            {
                using (var request = UnityWebRequest.Get(ServerAddress + "/" + BUNDLE_LIST_NAME))
                {
                    yield return WaitFor.Async(request.SendWebRequest());
                    if (request.result == UnityWebRequest.Result.Success)
                    {
                        var localList = Path.Combine(LocalBundlePath, BUNDLE_LIST_NAME);
                        if (File.Exists(localList))
                            downloaded = JsonConvert.DeserializeObject<List<ServedBundle>>(File.ReadAllText(localList)).ToDictionary(entry => entry.name);
                        served = JsonConvert.DeserializeObject<List<ServedBundle>>(request.downloadHandler.text);
                        downloads = Missing(BundleLevel.App, BundleLevel.Patch);
                        yield break;
                    }
                    Debug.LogWarningFormat("The bundle list can't be had from {0}: {1}", request.url, request.error);
                }
                yield return AskRetry("Text/Push/AssetDownload/DownloadFailed".TranslateText());
            }
        }

        /// <summary>
        /// The bundles of the server's list at these levels that the local bundle folder lacks, or
        /// holds as downloaded at another version, by level.
        /// </summary>
        private List<ServedBundle> Missing(params BundleLevel[] levels)
        {
            return served.Where(entry => LevelOf(entry.name) is BundleLevel level && levels.Contains(level) && !IsPresent(entry))
                .OrderBy(entry => LevelOf(entry.name))
                .ToList();
        }

        private bool IsPresent(ServedBundle entry)
        {
            ServedBundle local;
            return bundles.ContainsKey(entry.name) && (!downloaded.TryGetValue(entry.name, out local) || local.version == entry.version);
        }

        /// <summary>
        /// Once the player agrees (a cancel asks through the retry window and then again), the
        /// bundles download.
        /// </summary>
        private IEnumerator Download()
        {
            while (true)
            {
                var confirm = new DownloadConfirmWindowController.DownloadConfirmRequest { DownloadSize = downloadTotalSize };
                yield return WaitFor.Reply(confirm);
                if (confirm.Success)
                    break;
                var description = "Text/Download/DownloadSize/Description".TranslateText();
                yield return AskRetry(string.Format(description, DownloadConfirmWindowController.FileSizeToText(downloadTotalSize)));
            }
            yield return DownloadBundles(downloads, downloadTotalSize, false);
        }

        /// <summary>
        /// The bundles download one by one into the local bundle folder with DownloadProgress;
        /// each arrives under a ".part" name and counts as present (and leaves the list) once its
        /// whole file is there. A failed one asks through the retry window and the download goes on
        /// from it; an additional one ends the download there, and StopDownloadAdditional aborts
        /// it.
        /// </summary>
        private IEnumerator DownloadBundles(List<ServedBundle> list, long totalSize, bool additional)
        {
            long downloadedSize = 0;
            while (list.Count > 0)
            {
                var entry = list[0];
                var path = Path.Combine(LocalBundlePath, entry.name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                UnsettleAssetBundle(entry.name);
                bundles.Remove(entry.name);

                bool success;
                using (var request = UnityWebRequest.Get(ServerAddress + "/" + entry.name))
                {
                    request.downloadHandler = new DownloadHandlerFile(path + ".part");
                    if (additional)
                        additionalRequest = request;
                    var operation = request.SendWebRequest();
                    while (!operation.isDone)
                    {
                        new DownloadProgress { DownloadedSize = downloadedSize + (long)request.downloadedBytes, TotalSize = totalSize, DescriptionText = entry.name }.Dispatch();
                        yield return null;
                    }
                    success = request.result == UnityWebRequest.Result.Success && new FileInfo(path + ".part").Length == entry.size;
                    if (!success)
                        Debug.LogErrorFormat("Can't download {0}: {1}", request.url, request.error ?? "size mismatch");
                }

                if (success)
                {
                    File.Move(path + ".part", path, true);
                    downloadedSize += entry.size;
                    downloaded[entry.name] = entry;
                    File.WriteAllText(Path.Combine(LocalBundlePath, BUNDLE_LIST_NAME), JsonConvert.SerializeObject(downloaded.Values));
                    AddBundle(entry.name, path);
                    list.RemoveAt(0);
                    new DownloadProgress { DownloadedSize = downloadedSize, TotalSize = totalSize, DescriptionText = entry.name }.Dispatch();
                }
                else
                {
                    File.Delete(path + ".part");
                    if (additional)
                        yield break;
                    yield return AskRetry("Text/Push/AssetDownload/DownloadFailed".TranslateText());
                }
            }
        }

        /// <summary>
        /// The retry window: its confirm goes on, its cancel quits the game.
        /// </summary>
        private IEnumerator AskRetry(string message)
        {
            var retry = new DownloadConfirmWindowController.RetryConfirmRequest { RetryMessage = message };
            yield return WaitFor.Reply(retry);
            if (retry.Success)
                yield break;
            Application.Quit();
            while (true)
                yield return null;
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
