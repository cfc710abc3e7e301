using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class SwappablePortrait
    {
        /// <summary>
        /// The fade's timing, and the card bundles whose images this portrait may show.
        /// </summary>
        public PortraitPresentationParameter Parameter = new PortraitPresentationParameter();
        public CardAssetBundleNameMultiSelector WhiteList = new CardAssetBundleNameMultiSelector();

        /// <summary>
        /// Two images made on enable under these names: the one fading in and the one fading out.
        /// </summary>
        protected PortraitImage currentPortraitImage;
        protected PortraitImage prevPortraitImage;
        readonly string currentPortraitImageName = "CurrentPortraitImage";
        readonly string prevPortraitImageName = "PrevPortraitImage";

        /// <summary>
        /// Holds back a delayed cross fade.
        /// </summary>
        readonly UpdatingTweener crossFadeDelayer = new UpdatingTweener();

        /// <summary>
        /// When set, a bundle already showing is not faded in again.
        /// </summary>
        protected bool isIgnoreSameImage;
    }
}
