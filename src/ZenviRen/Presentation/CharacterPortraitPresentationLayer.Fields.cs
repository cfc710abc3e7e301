using System;
using ZenviRen.AssetBundle;
using ZenviRen.AssetBundle.DownloadPresentation;
using UnityEngine;

namespace ZenviRen.Presentation
{
    public partial class CharacterPortraitPresentationLayer
    {
        /// <summary>
        /// The pacing of the character portraits and of the backgrounds, the fade-in of the effect
        /// images, and the waits before the first characters and the first background show.
        /// </summary>
        [SerializeField] DownloadPresentationLayerParameter IllustPortraitPresentationParameter = new DownloadPresentationLayerParameter();
        [SerializeField] DownloadPresentationLayerParameter BackgroundPortraitPresentationParameter = new DownloadPresentationLayerParameter();
        [SerializeField] float EffectImageFadeInDuration = 0.5f;
        [SerializeField] float ShowCharactersWaitingDuration;
        [SerializeField] float ShowBackgroundWaitingDuration;

        CharacterPortraitPresentation portraitPresentation;
        ValidAssetBundleRepository validAssetBundleRepository;

        /// <summary>
        /// Run every frame: nothing, or the presentation's Poll while it plays.
        /// </summary>
        Action updateAction;
    }
}
