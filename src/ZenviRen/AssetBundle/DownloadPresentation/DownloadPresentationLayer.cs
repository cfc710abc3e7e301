/*
 * Runs the character-portrait show displayed while asset bundles download, as a state machine of
 * two Action delegates invoked every Update. updateAction waits for GameSystem, then polls every
 * 0.5 s until the data bundle and feature matrix are usable, then waits for enough illustration
 * and background images, then polls the running show. checkStatusAction shortens the waits to 0.1
 * s once downloading finishes, and sets repository polling to 1 s after the show starts. Message
 * and query awaiters report loading completion and zero download size, which hides the layer, and
 * answer whether the show has finished.
 */
using System;
using static ZenviRen.AssetBundle.AssetBundleModule;
using ZenviRen.Presentation;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class DownloadPresentationLayer : MonoBehaviour
    {
        private void Awake()
        {
            // Created once here and reused by Reset on every enable; Unity runs Awake before the
            // first OnEnable, so it exists when Reset needs it.
            portraitPresentation = new CharacterPortraitPresentation(gameObject, IllustPortraitPresentationParameter,
                BackgroundPortraitPresentationParameter, EffectImageFadeInDuration, validCardAssetBundleRepository);
        }

        private void OnEnable()
        {
            Debug.Log("DownloadPresentationLayer is Restarted");
            // Each re-enable restarts the whole state machine from its first waiting step.
            Reset();
        }

        private void OnDisable()
        {
            Debug.Log("DownloadPresentationLayer Disabled");
            // This also runs when the layer hides itself with SetActive(false), so every hide path
            // ends the portraits and parks updateAction on a no-op.
            FinishPresentation();
        }

        private void Reset()
        {
            isLogicInitialized = false;
            isSchedulersPausedBeforeLogicInitialization = false;
            isDataBundleDownloaded = false;
            isFeatureMatrixLoadable = false;
            isLoadingCompleted = false;
            isPresentationCompleted = false;
            portraitPresentation.Reset();
            updateAction = WaitForGameSystemInitializationAction();
            checkStatusAction = CheckDownloadCompleteAction();
            // A new updater with a 2 s period is made on each enable; the later SetPeriod calls
            // adjust this instance.
            assetBundleRepositoryPeriodicUpdater = new ValidAssetBundleRepositoryPeriodicUpdater(2f);
            checkPresentationStartConditionTimer.Reset(2f);
            checkFeatureMatrixValidationTimer.Reset(0.5f);
        }

        private void InitializeLogics()
        {
            // Hides at once if the download size is already known to be zero; the size message
            // handler covers reports that arrive later.
            CheckDownloadSizeAndHide();
            RegisterMessageAwaiters();
            isLogicInitialized = true;
            // Replays a pause that was requested before the presentation could accept it.
            if (isSchedulersPausedBeforeLogicInitialization)
            {
                PausePresentation();
                isSchedulersPausedBeforeLogicInitialization = false;
            }
        }

        private void Update()
        {
            // updateAction runs before checkStatusAction, and either may replace itself for the
            // next frame.
            updateAction();
            checkStatusAction();
        }

        private void OnDestroy()
        {
            // Awaiters are created only in InitializeLogics, so they stay null if GameSystem never
            // finished initializing.
            if (assetBundleLoadingCompleteAwaiter != null) assetBundleLoadingCompleteAwaiter.Unregister();

            if (presentationCompleteAwaiter != null) presentationCompleteAwaiter.Unregister();

            if (checkDownloadSizeAwaiter != null) checkDownloadSizeAwaiter.Unregister();
        }

        private void StartPresentation()
        {
            Debug.Log("DownloadPresentationLayer Presentation Started");
            portraitPresentation.Start();
            // From here Poll drives the show until FinishPresentation swaps in the no-op.
            updateAction = delegate { Poll(); };
            isPresentationStarted = true;
        }

        private void Poll()
        {
            // Passed by ref so the updater can replace the repository reference the presentation
            // reads.
            assetBundleRepositoryPeriodicUpdater.Poll(ref validCardAssetBundleRepository);
            portraitPresentation.Poll();
            // A finish is attempted only after the loading-complete message has arrived.
            if (isLoadingCompleted) FinishPresentationIfPresentationCompleted();
        }

        private void PausePresentation()
        {
            // Before initialization this only records the request, and InitializeLogics applies it
            // later.
            if (isLogicInitialized)
                portraitPresentation.Pause();
            else
                isSchedulersPausedBeforeLogicInitialization = true;
        }

        private void ResumePresentation()
        {
            // Before initialization a resume simply cancels a pending pause.
            if (isLogicInitialized)
                portraitPresentation.Resume();
            else
                isSchedulersPausedBeforeLogicInitialization = false;
        }

        private void FinishPresentation()
        {
            updateAction = DoNothingAction();
            portraitPresentation.End();
        }

        private void SetupInitialUpdateAction()
        {
            // The start check then runs every frame, and StartPresentation replaces this delegate.
            updateAction = delegate { StartPresentationIfHasEnoughNumberOfImages(); };
        }

        private Action DoNothingAction()
        {
            return delegate { };
        }

        private Action WaitForGameSystemInitializationAction()
        {
            return delegate
            {
                // Checked every frame until true; InitializeLogics runs once, because updateAction
                // is replaced right after.
                if (GameSystem.IsInitialized)
                {
                    InitializeLogics();
                    updateAction = WaitForAssetLoadableAction();
                }
            };
        }

        private Action WaitForAssetLoadableAction()
        {
            return delegate
            {
                // The timer limits the checks to every 0.5 s, or every 0.1 s once downloads are
                // complete.
                if (checkFeatureMatrixValidationTimer.IsIntervalOver)
                {
                    // Because of short-circuiting, the feature matrix is not loaded until the data
                    // bundle is valid.
                    if (CheckDataBundleDownloaded() && CheckFeatureMatrixAssetLoadable())
                    {
                        if (IsPresentationNotAllowed())
                        {
                            // Hiding triggers OnDisable, which sets updateAction to the no-op, so
                            // this delegate stops running.
                            gameObject.SetActive(false);
                        }
                        else
                        {
                            SetupInitialUpdateAction();
                        }
                    }

                    // Rearmed after every elapsed interval, whether or not the conditions were
                    // met, so failed checks repeat at this rate.
                    checkFeatureMatrixValidationTimer.Reset(0.5f);
                }
            };
        }

        private bool CheckDataBundleDownloaded()
        {
            // Caches only a true result; a false result queries again on the next check.
            if (!isDataBundleDownloaded)
            {
                var query = new ValidBundleQuery { BundleNameToCheckValidation = "data@app" };
                // Both a successful query and IsValid are needed.
                if (query.Query(null) && query.IsValid) isDataBundleDownloaded = true;
            }

            return isDataBundleDownloaded;
        }

        private bool CheckFeatureMatrixAssetLoadable()
        {
            if (!isFeatureMatrixLoadable)
                isFeatureMatrixLoadable = null != BundleResources.Load<TextAsset>("Data/FeatureMatrixData");
            return isFeatureMatrixLoadable;
        }

        private bool IsPresentationNotAllowed()
        {
            // Any option other than Enable disallows the show.
            return !(FeatureMatrix.Get("AssetDownloadPresentation") == FeatureOption.Enable);
        }

        private void StartPresentationIfHasEnoughNumberOfImages()
        {
            assetBundleRepositoryPeriodicUpdater.Poll(ref validCardAssetBundleRepository);
            // Needs the start timer's period to have passed (2 s, or 0.1 s after downloads finish)
            // and enough images of both kinds.
            if (checkPresentationStartConditionTimer.IsPeriodOver &&
                portraitPresentation.HasEnoughNumberOfIllustPortraitImages() &&
                portraitPresentation.HasEnoughNumberOfBackgroundPortraitImages())
            {
                StartPresentation();
            }
        }

        private Action CheckDownloadCompleteAction()
        {
            return delegate
            {
                if (AssetBundleManager.IsDownloadCompleted)
                {
                    // Once downloads finish, all waits shorten so the show can begin sooner.
                    checkFeatureMatrixValidationTimer.Reset(0.1f);
                    checkPresentationStartConditionTimer.Reset(0.1f);
                    assetBundleRepositoryPeriodicUpdater.SetPeriod(0.1f);
                    // Switching the delegate makes this tightening happen only once.
                    checkStatusAction = CheckFirstPresentationStartAction();
                }
            };
        }

        private Action CheckFirstPresentationStartAction()
        {
            return delegate
            {
                if (isPresentationStarted)
                {
                    // After the show starts, repository polling slows to 1 s and status checks
                    // stop.
                    assetBundleRepositoryPeriodicUpdater.SetPeriod(1f);
                    checkStatusAction = DoNothingAction();
                }
            };
        }

        private void RegisterMessageAwaiters()
        {
            // The null checks keep a single awaiter of each kind across re-enables, since Reset
            // does not clear them.
            if (assetBundleLoadingCompleteAwaiter == null)
                assetBundleLoadingCompleteAwaiter =
                    new MessageAwaiter<LoadingCompleteMessage>(delegate(LoadingCompleteMessage msg)
                    {
                        HandleLoadingComplete();
                    });
            if (checkDownloadSizeAwaiter == null)
                checkDownloadSizeAwaiter =
                    new MessageAwaiter<DownloadableAssetBundleSizeMessage>(CheckDownloadSizeAndHideAction());
            if (presentationCompleteAwaiter == null)
                presentationCompleteAwaiter =
                    new QueryAwaiter<AllowToGoAfterLoadingStepQuery>(CheckPresentationCompleteFunc());
        }

        private Func<AllowToGoAfterLoadingStepQuery, bool> CheckPresentationCompleteFunc()
        {
            return delegate(AllowToGoAfterLoadingStepQuery query)
            {
                // The query is always answered; moving past the loading step is allowed only after
                // the show has completed.
                query.IsAllowed = isPresentationCompleted;
                return true;
            };
        }

        private Action<DownloadableAssetBundleSizeMessage> CheckDownloadSizeAndHideAction()
        {
            return delegate(DownloadableAssetBundleSizeMessage msg)
            {
                // A total of 0 means nothing is left to download, so the layer hides itself.
                if (msg.DownloadTotalSize == 0L) gameObject.SetActive(false);
            };
        }

        private void CheckDownloadSizeAndHide()
        {
            var tryGetDownloadableTotalSizeQuery = new TryGetDownloadableAssetBundleSizeQuery();
            if (tryGetDownloadableTotalSizeQuery.Query(null) && tryGetDownloadableTotalSizeQuery.DownloadTotalSize == 0L)
                gameObject.SetActive(false);
        }

        private void HandleLoadingComplete()
        {
            isLoadingCompleted = true;
            // Once some illustration has been shown, the remaining illustration delay is skipped
            // so the show can wind down sooner.
            if (!portraitPresentation.IsIllustPortraitsShownNothingYet())
                portraitPresentation.SkipIllustPortraitDelay();
            portraitPresentation.ActivateSyncedCrossFade();
        }

        private void FinishPresentationIfPresentationCompleted()
        {
            if (IsAbleToFinishPresentation())
            {
                // Set before finishing so the awaiter's next answer to
                // AllowToGoAfterLoadingStepQuery is true.
                isPresentationCompleted = true;
                FinishPresentation();
            }
        }

        private bool IsAbleToFinishPresentation()
        {
            // Needs at least one illustration shown and the illustration show reporting
            // completion.
            return !portraitPresentation.IsIllustPortraitsShownNothingYet() &&
                   portraitPresentation.IsIllustPortraitPresentationCompleted();
        }

        [Button("프리팹 Apply 전에 반드시 눌러주세요")]
        [DisableInPlayMode]
        private void DestroyEveryExistingPortraitImages()
        {
            // An editor-only cleanup that clears the generated children under each tester's
            // target.
            var swappablePortraitTesters = gameObject.GetComponentsInChildren<SwappablePortraitTester>();
            foreach (var swappablePortraitTester in swappablePortraitTesters)
                swappablePortraitTester.ClearChildren();
        }
    }
}
