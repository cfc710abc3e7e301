using System;
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

using Melvezo;

namespace ZenviRen.AssetBundle
{
    /// <summary>
    /// Static front of the registered AssetBundleModule. Card art lives in one bundle per card,
    /// named after the card in lower case; a scene of a bundle, in one bundle per scene.
    /// </summary>
    public static partial class AssetBundleManager
    {
        public const string CardDataBundlePrefix = "carddata/";
        public const string HQCardDataBundlePrefix = "carddatahq/";
        public const string SceneBundlePrefix = "scenes/";
        public const string HQCardAssetPrefix = "hq_";

        public static AssetBundleModule Module { get; set; }

        /// <summary>
        /// The app bundles are settled and the app tables loaded.
        /// </summary>
        public static bool IsReady
        {
            get { return Module != null && Module.CurrentStatus >= AssetBundleModule.Status.ReadyApp; }
        }

        public static bool IsDownloadCompleted
        {
            get { return Module != null && Module.IsDownloadCompleted; }
        }

        public static bool IsHQReady
        {
            get { return Module != null && Module.IsHQReady; }
        }

        /// <summary>
        /// With showErrorLog, a card whose bundle is not there is logged.
        /// </summary>
        public static string BundleNameOfCardData(string cardName, bool showErrorLog = true)
        {
            return BundleName(CardDataBundlePrefix + cardName.ToLowerInvariant() + AssetBundleModule.PATCH_BUNDLE_SUFFIX, showErrorLog);
        }

        public static string BundleNameOfHQCardData(string cardName, bool showErrorLog = true)
        {
            return BundleName(HQCardDataBundlePrefix + cardName.ToLowerInvariant() + AssetBundleModule.ADDITIONAL_BUNDLE_SUFFIX, showErrorLog);
        }

        /// <summary>
        /// Settles the scene's bundle, when it has one, and loads the scene. onLoadComplete gets
        /// the scene's name, whether it loaded and the seconds it took.
        /// </summary>
        public static void LoadScene(string sceneName, bool isAddictive, Action<string, bool, float> onLoadComplete = null)
        {
            Chore.Execute(LoadSceneChore(sceneName, isAddictive, onLoadComplete));
        }

        public static void UnsettleSceneBundle(string sceneName)
        {
            if (Module != null)
                Module.UnsettleAssetBundle(SceneBundleName(sceneName));
        }

        private static IEnumerator LoadSceneChore(string sceneName, bool isAddictive, Action<string, bool, float> onLoadComplete)
        {
            var startTime = Time.realtimeSinceStartup;
            if (Module != null)
                Module.SettleAssetBundle(SceneBundleName(sceneName));

            var operation = SceneManager.LoadSceneAsync(sceneName, isAddictive ? LoadSceneMode.Additive : LoadSceneMode.Single);
            if (operation != null)
                yield return WaitFor.Async(operation);

            if (onLoadComplete != null)
                onLoadComplete(sceneName, operation != null, Time.realtimeSinceStartup - startTime);
        }

        private static string SceneBundleName(string sceneName)
        {
            return SceneBundlePrefix + sceneName.ToLowerInvariant() + AssetBundleModule.PATCH_BUNDLE_SUFFIX;
        }

        private static string BundleName(string bundleName, bool showErrorLog)
        {
            if (showErrorLog && Module != null && !Module.IsAssetBundleExists(bundleName))
                Debug.LogErrorFormat("에셋번들 {0}이 존재하지 않습니다.", bundleName);
            return bundleName;
        }
    }
}
