using System;
using static ZenviRen.AssetBundle.AssetBundleModule;
using ZenviRen.Presentation;
using Melvezo;
using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class DownloadPresentationLayer
    {
        /// <summary>
        /// The pacing of the character portraits and of the backgrounds, and the fade-in of the
        /// effect images over them.
        /// </summary>
        [SerializeField] DownloadPresentationLayerParameter IllustPortraitPresentationParameter = new DownloadPresentationLayerParameter();
        [SerializeField] DownloadPresentationLayerParameter BackgroundPortraitPresentationParameter = new DownloadPresentationLayerParameter();
        [SerializeField] float EffectImageFadeInDuration = 0.5f;

        CharacterPortraitPresentation portraitPresentation;
        ValidAssetBundleRepository validCardAssetBundleRepository = new ValidCardAssetBundleRepository();
        ValidAssetBundleRepositoryPeriodicUpdater assetBundleRepositoryPeriodicUpdater;

        bool isLogicInitialized;
        bool isSchedulersPausedBeforeLogicInitialization;
        bool isDataBundleDownloaded;
        bool isFeatureMatrixLoadable;
        bool isLoadingCompleted;
        bool isPresentationStarted;
        bool isPresentationCompleted;

        /// <summary>
        /// The current step, run every frame, and the check beside it that retunes the timers.
        /// </summary>
        Action updateAction;
        Action checkStatusAction;

        TimeTracker checkPresentationStartConditionTimer;
        TimeTracker checkFeatureMatrixValidationTimer;

        MessageAwaiter<LoadingCompleteMessage> assetBundleLoadingCompleteAwaiter;
        MessageAwaiter<DownloadableAssetBundleSizeMessage> checkDownloadSizeAwaiter;
        QueryAwaiter<AllowToGoAfterLoadingStepQuery> presentationCompleteAwaiter;
    }
}
