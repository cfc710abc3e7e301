using System.Linq;

using UnityEngine;

using IxmeZa;
using Melvezo;
using SELRINOR.Network;
using static ZenviRen.Data.DB;

namespace ZenviRen.AssetBundle
{
    /// <summary>
    /// The loads that return at once, in the same order of fallbacks as the chores of
    /// AssetBundleManager.cs.
    /// </summary>
    public static partial class AssetBundleManager
    {
        const string PlayerAvatarAlias = "Me";

        /// <summary>
        /// Null while no module is registered.
        /// </summary>
        public static T LoadAsset<T>(string bundleName, string assetName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            return Module != null ? Module.LoadAsset<T>(bundleName, assetName, showErrorLog) : null;
        }

        public static T LoadCardAsset<T>(string cardName, string assetName) where T : UnityEngine.Object
        {
            CardDataImageResolution imageResolution;
            return LoadCardAsset<T>(cardName, assetName, out imageResolution);
        }

        /// <summary>
        /// Fallback order is the chosen resolution, then default resolution, then the default
        /// card's default-resolution asset; imageResolution tells which resolution was found.
        /// </summary>
        public static T LoadCardAsset<T>(string cardName, string assetName, out CardDataImageResolution imageResolution) where T : UnityEngine.Object
        {
            imageResolution = CardDataImageResolution.Low;
            if (assetName != "viewData" && assetName != "billboard" && CardDataImageInfo.CurrentImageResolution == CardDataImageResolution.High)
            {
                var hq = LoadHQCardAsset<T>(cardName, assetName);
                if (hq != null)
                {
                    imageResolution = CardDataImageResolution.High;
                    return hq;
                }
            }
            return LoadDefaultResolutionCardAsset<T>(cardName, assetName) ?? DefaultCardAsset<T>(cardName, assetName);
        }

        public static T LoadDefaultResolutionCardAsset<T>(string cardName, string assetName) where T : UnityEngine.Object
        {
            return LoadAsset<T>(BundleNameOfCardData(cardName, false), assetName, false);
        }

        public static T LoadHQCardAsset<T>(string cardName, string assetName) where T : UnityEngine.Object
        {
            return LoadAsset<T>(BundleNameOfHQCardData(cardName, false), HQCardAssetPrefix + assetName, false);
        }

        /// <summary>
        /// The asset of the card that CardDataRepository.GetDefaultCardName gives for this card,
        /// at default resolution.
        /// </summary>
        public static T DefaultCardAsset<T>(string cardName, string assetName) where T : UnityEngine.Object
        {
            return LoadDefaultResolutionCardAsset<T>(CardDataRepository.GetDefaultCardName(cardName), assetName);
        }

        /// <summary>
        /// The card's character art, high resolution when it is there.
        /// </summary>
        public static Sprite TryLoadHqCardImageAsset(string cardName)
        {
            return LoadHQCardAsset<Sprite>(cardName, "character") ?? LoadCardAsset<Sprite>(cardName, "character");
        }

        /// <summary>
        /// A resource of the bundles, by its path.
        /// </summary>
        public static T LoadResource<T>(string path) where T : UnityEngine.Object
        {
            return BundleResources.Load<T>(path);
        }

        /// <summary>
        /// Every asset of type T in one bundle; null when the bundle is missing.
        /// </summary>
        public static T[] LoadAllAssets<T>(string bundleName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            if (Module == null)
                return null;
            var names = Module.GetAllAssetNames(bundleName, showErrorLog);
            if (names == null)
                return null;
            return names.Select(name => Module.LoadAsset<T>(bundleName, name, showErrorLog)).Where(asset => asset != null).ToArray();
        }

        /// <summary>
        /// "Me" stands for the player's own avatar: the first player character among the user's
        /// leaders, else the default avatar.
        /// </summary>
        public static void FindPlayerAvatarName(ref string cardName)
        {
            if (cardName != PlayerAvatarAlias)
                return;

            var serverData = GameSystem.FindModule<ServerDataModule>();
            var avatar = serverData != null && serverData.User != null
                ? serverData.User.Leader.ReadAll().Select(row => row.leaderName.RawValue).FirstOrDefault(LeaderDataRepository.IsPlayerCharacterName)
                : null;
            cardName = avatar ?? PlayerAvatar.PlayerMale01.ToString();
        }

        /// <summary>
        /// The cosmic cube energy images drawn per avatar: one that names another avatar is
        /// rewritten to the default avatar's.
        /// </summary>
        public static void FindCosmicCubeEnergyImagePath(ref string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
                return;

            var defaultAvatar = PlayerAvatar.PlayerMale01.ToString();
            foreach (var avatar in System.Enum.GetNames(typeof(PlayerAvatar)))
            {
                if (avatar != defaultAvatar && imagePath.Contains(avatar))
                {
                    imagePath = imagePath.Replace(avatar, defaultAvatar);
                    return;
                }
            }
        }
    }
}
