/*
 * Tracks whether card images use the high or the low resolution, and the scale factor for each
 * resolution. A static facade owns a single CardDataImageInfoInstance, creates it on Initialize
 * and registers it with GameSystem so its handlers receive messages. Every facade query falls back
 * to Low and a scale of 1 when no instance exists. The instance starts with default scales and
 * picks its resolution from HQ readiness plus the UseHQTexture graphics setting. It reloads scales
 * from bundled JSON when the asset bundle module starts play, and dispatches a resolution-changed
 * message when that setting changes.
 */
using Melvezo;
using IxmeZa;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.AssetBundle
{
    /// <summary>
    /// Carries no data and is dispatched just before CurrentImageResolution switches.
    /// </summary>
    public class CardDataImageResolutionChangedMessage : MessageBase
    {

    }

    public static class CardDataImageResolutionExt
    {
        /// <summary>
        /// Goes through the static facade, so it yields 1 before Initialize or after Destroy.
        /// </summary>
        public static float ResolutionScale(this CardDataImageResolution imageRes)
        {
            return CardDataImageInfo.GetScale(imageRes);
        }
    }

    public static class CardDataImageInfo
    {
        private static CardDataImageInfoInstance imageInfo;

        /// <summary>
        /// Assetbundle모듈 등록 직후 초기화할것.
        /// </summary>
        public static void Initialize(AssetBundleModule module)
        {
            // A second Initialize keeps the first instance and its module, so Destroy has to run
            // first to bind a different module.
            if (imageInfo == null)
            {
                imageInfo = new CardDataImageInfoInstance(module);
                GameSystem.RegisterObject(imageInfo);
            }
        }

        public static void Destroy()
        {
            if (imageInfo != null)
            {
                GameSystem.UnregisterObject(imageInfo);
                imageInfo = null;
            }
        }

        public static void LoadData()
        {
            imageInfo?.LoadData();
        }

        /// <summary>
        /// 카드 HQ를 적용하는 설정을 변경할 경우, 변경 전에 호출할 것.
        /// </summary>
        public static void Refresh()
        {
            imageInfo?.Refresh();
        }

        public static CardDataImageResolution CurrentImageResolution
        {
            get
            {
                return imageInfo == null ? CardDataImageResolution.Low : imageInfo.CurrentImageResolution;
            }
        }

        public static float GetCurrentCardImageScale()
        {
            return imageInfo == null ? 1.0f : imageInfo.GetCurrentCardImageScale();
        }

        public static float GetScale(CardDataImageResolution resolution)
        {
            return imageInfo == null ? 1.0f : imageInfo.GetScale(resolution);
        }
    }

    public class CardDataImageInfoInstance
    {
        /// <summary>
        /// Resource path passed to BundleResources.LoadJson when the scale table is loaded.
        /// </summary>
        private static string dataAssetPath = "Data/CardDataImageScaleData";

        /// <summary>
        /// Built without an AssetBundleModule, so only its default scales are meaningful; Refresh
        /// and the message handlers read the module.
        /// </summary>
        public static CardDataImageInfoInstance DummyInfo = new CardDataImageInfoInstance();
        bool isHQEnabled;
        AssetBundleModule assetBundleModule;

        public CardDataImageInfoInstance()
        {
            SetDefaultScales();
        }

        public CardDataImageInfoInstance(AssetBundleModule module)
        {
            assetBundleModule = module;
            SetDefaultScales();
            // Refresh reads the module assigned above and sets the starting resolution before any
            // config message arrives.
            Refresh();
        }

        public CardDataImageResolution CurrentImageResolution { get; private set; }
        public Dictionary<CardDataImageResolution, float> CardImageScales { get; private set; }

        void SetDefaultScales()
        {
            // Only Low and High get defaults; GetScale for any other enum value throws
            // KeyNotFoundException unless the loaded JSON adds that key.
            CardImageScales = new Dictionary<CardDataImageResolution, float>();
            CardImageScales[CardDataImageResolution.Low] = 0.5f;
            CardImageScales[CardDataImageResolution.High] = 1.0f;
        }

        public void LoadData()
        {
            // JSON entries overwrite or add to the defaults, and keys missing from the file keep
            // their current scale; for example, a file holding only High: 0.8 leaves Low at 0.5.
            var dataMap = BundleResources.LoadJson<Dictionary<CardDataImageResolution, float>>(dataAssetPath);
            if (dataMap != null)
            {
                foreach (var pair in dataMap)
                    CardImageScales[pair.Key] = pair.Value;
            }
            else
            {
                // On failure the existing scales, default or previously loaded, stay in use.
                Debug.Log($"{dataAssetPath} failed to load");
            }
        }

        public float GetScale(CardDataImageResolution resolution)
        {
            return CardImageScales[resolution];
        }

        public float GetCurrentCardImageScale()
        {
            return CardImageScales[CurrentImageResolution];
        }

        public void Refresh()
        {
            // Both conditions are required: with the HQ texture setting on but IsHQReady false,
            // the resolution stays Low.
            isHQEnabled = assetBundleModule.IsHQReady && GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.UseHQTexture).GetValueBool();
            CurrentImageResolution = isHQEnabled ? CardDataImageResolution.High : CardDataImageResolution.Low;
        }

        [Melvezo.Handler]
        void OnMessage(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
        {
            if(msg.ConfigType == GraphicsConfigModule.ConfigType.UseHQTexture)
            {
                var shouldBeUseHQ = assetBundleModule.IsHQReady && msg.ConfigValue.GetValueBool();
                // Acts only on a real change, so repeated broadcasts carrying the same effective
                // value dispatch nothing.
                if(shouldBeUseHQ != isHQEnabled)
                {
                    // Dispatched while isHQEnabled and CurrentImageResolution still hold the old
                    // values.
                    new CardDataImageResolutionChangedMessage().Dispatch();

                    isHQEnabled = shouldBeUseHQ;
                    CurrentImageResolution = isHQEnabled ? CardDataImageResolution.High : CardDataImageResolution.Low;

                    Debug.Log($"Current Card Data Image Resolution : {CurrentImageResolution}");
                }
            }
        }

        [Melvezo.Handler]
        void OnMessage(AssetBundleModule.StartPlayMessage msg)
        {
            // Scale data is loaded here, once the asset bundle module starts play, rather than in
            // the constructor.
            LoadData();
        }
    }
}
