using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    /// <summary>
    /// One card bundle's portrait image: its "character" sprite, or its "bg" sprite for a
    /// background.
    /// </summary>
    public class PortraitBundle
    {
        readonly PortraitBundleType type;

        public string CardAssetBundleName { get; private set; }

        public Sprite Sprite { get; private set; }

        public PortraitBundle(string cardAssetBundleName, PortraitBundleType type)
        {
            CardAssetBundleName = cardAssetBundleName;
            this.type = type;
            TryReloadSprite();
        }

        /// <summary>
        /// A sprite that did not load, or went with its unloaded bundle, counts as broken.
        /// </summary>
        public bool IsBroken()
        {
            return Sprite == null;
        }

        public bool TryReloadSprite()
        {
            Sprite = AssetBundleManager.LoadAsset<Sprite>(CardAssetBundleName, type == PortraitBundleType.BG ? "bg" : "character", false);
            return !IsBroken();
        }
    }
}
