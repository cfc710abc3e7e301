/*
 * Plays a comic as a sequence of ComicsPage children, driven by a state machine over
 * ComicsPageState that Update ticks. Play first loads every web image under the book while the
 * buttons are hidden, may then start a story stage, and then enters PreparePlaying, which resets
 * the camera and UI and plays the current page. Page callbacks and the Next button's down and up
 * handlers lead through waiting, touch tracking and release into a transition run by
 * ComicsTransitionModule, whose completion advances currentPageIndex. Ending, whether reached,
 * skipped or forced, goes through onEndComics.
 */
using System.Collections;
using System.Collections.Generic;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Duel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public partial class ComicsBookModule : Module
    {
        [Injection]
        ComicsTransitionModule transitionModule;

        [Injection]
        StoryModule storyModule;

        [SceneObject("Root/ComicsCamera")]
        Camera comicsCamera;

        Mask comicsBookGameObjectMaskComponent;
        Image comicsBookGameObjectImageComponent;

        [SceneObject("UICanvas/BottomButtons/ChangeViewButton/Text")]
        Text changeViewButtonText;

        [SceneObject("Root/ComicsCanvas/TargetScreen")]
        RectTransform targetScreen;

        /// <summary>
        /// Index into pages; only ToNextPage and the skip dialog change it.
        /// </summary>
        private int currentPageIndex = 0;

        /// <summary>
        /// Presses shorter than 0.25 s count as taps, which move to the next page at once instead
        /// of being tracked.
        /// </summary>
        private ComicsTouchJudge touchJudge = new ComicsTouchJudge(judgeAsSlightTouchDuration: 0.25f);

        private Vector2 cameraDefaultSize;

        private Vector3 cameraDefaultPosition;

        /// <summary>
        /// Stored as 1 or 0 in PlayerPrefs on unregistering and read back on registering.
        /// </summary>
        readonly string SmartPanelModePrefKey = "ComicsSmartPanelMode";
        readonly string LocalizeKeyToSmartPanel = "Text/ComicsScene/BottomButtons/ChangeViewButton/1";
        readonly string LocalizeKeyToFullView = "Text/ComicsScene/BottomButtons/ChangeViewButton/2";

        private bool isSmartPanel = false;

        /// <summary>
        /// Play assigns onStartComics; onEndComics stays null until onStartComics runs and wraps
        /// the caller's action in EndStage.
        /// </summary>
        System.Action onStartComics = null;
        System.Action onEndComics = null;

        Chore loadingWebImages = null;

        private DuelType currentDuelType;
        private int stageID = 0;

        private StatusSelector loadingIconStatus;

        private bool isSkipped = false;

        /// <summary>
        /// Methods marked [FSM] act as handlers for the state of the same name; fsm.Setup(this,
        /// ...) binds them to this instance.
        /// </summary>
        Melvezo.FSM<ComicsPageState> fsm = new FSM<ComicsPageState>();

        public ComicsBookModule()
        {
            pages = new List<ComicsPage>();
        }

        public override void OnRegistered()
        {
            ComicsWebImageHelper.ClearAll();
            
            // Order matters: InitializeComicsCameraViewSize must run before InitializeTouchArea,
            // which sizes the touch button from cameraDefaultSize.
            HideUIButtons();
            InitializeComicsCameraViewSize();
            InitializeTouchArea();
            InitializePages();
            InitializeLoadingIcon();
            InitializeClipping();
            InitializeSmartPanel();

            // Starts idle in None; nothing plays until Play leads to PreparePlaying.
            fsm.Setup(this, ComicsPageState.None);
        }

        public override void OnUnregistering()
        {
            // A load still in progress is cancelled before the module is torn down.
            if (loadingWebImages != null && loadingWebImages.IsDone == false)
                loadingWebImages.Cancel();

            PlayerPrefs.SetInt(SmartPanelModePrefKey, isSmartPanel ? 1 : 0);
            PlayerPrefs.Save();

            fsm.Cleanup();

            base.OnUnregistering();
        }

        public override void Update()
        {
            fsm.Update(); 
        }
        
        [FSM]
        void PreparePlaying(Updating e)
        {
            // In practice this runs only once, because StartPlayingCurrentPage ends in PlayPage,
            // which switches to Playing.
            StartPlayingCurrentPage();
        }

        [FSM]
        void Playing(Updating e)
        {

        }

        [FSM]
        void  PlayingEnd(BeginState e)
        {
            ComicsPage comicsPage = GetCurrentPage();
            // Reached when the reader taps during Playing or WaitingCut; the tap is handed to the
            // page, and the machine stays here until a page callback switches state.
            comicsPage.OnNext();
        }

        [FSM]
        void WaitingCut(Updating e)
        {

        }

        [FSM]
        void Waiting(BeginState e)
        {
            // Pages that don't advance by touch get no touch area, so the next move must come from
            // elsewhere, such as the MoveToNextPage handler.
            if (GetCurrentPage().UseTouchToNext == false)
            {
                touchAreaButton.SetActive(false);
            }
            if(IsLastPageNow())
            {
                // On the last page the skip button fades out over 0.2 s and is then deactivated,
                // since nothing is left to skip.
                var canvasGroup = skipComicsButton.GetOrAddComponent<CanvasGroup>();
                var tween = canvasGroup.DOFade(0, 0.2f);
                tween.OnComplete(() =>
                    {
                        skipComicsButton.SetActive(false);
                    });
            }
        }

        [FSM]
        void TouchBegin(Updating e)
        {
            // With no page after the current one, a touch ends the comic and parks the machine in
            // None.
            if (HasNextPage() == false)
            {
                onEndComics();
                fsm.SwitchTo(ComicsPageState.None);
                return;
            }


            // Pages using touch tracking let the transition module follow the finger; other pages
            // transit straight away.
            if (IsTouchTrackingEnabled())
            {
                transitionModule.OnTouchBegin(GetCurrentPage(), GetNextPage());
                fsm.SwitchTo(ComicsPageState.TouchTracking);

                return;
            }
            fsm.SwitchTo(ComicsPageState.MoveToNextPage);
        }

        [FSM]
        void TouchTracking(Updating e)
        {
            if (IsTouchTrackingEnabled())
            {
                // The callback lets the transition module end tracking on its own by forcing
                // TouchReleased.
                transitionModule.OnTouchTracking(GetCurrentPage(), GetNextPage(), SendForceReleaseTouchSignalAction());
                touchJudge.RecordTouchTracking(GetTouchPosition());
            }
        }

        System.Action SendForceReleaseTouchSignalAction()
        {
            return () =>
            {
                fsm.SwitchTo(ComicsPageState.TouchReleased);
            };
        }

        [FSM]
        void TouchReleased(Updating e)
        {
            ComicsPage currentPage = GetCurrentPage();
            // On tracked pages the transition module decides, through the callback, whether the
            // release completes the transition.
            if (currentPage.UseTouchTracking)
            {
                ComicsPage nextPage = GetNextPage();
                transitionModule.OnTouchReleased(currentPage, nextPage, SendAllowedToTransitToNextPageSignalAction());
                return;
            }
            fsm.SwitchTo(ComicsPageState.MoveToNextPage);
        }

        System.Action<bool> SendAllowedToTransitToNextPageSignalAction()
        {
            return (isGoodToGo) =>
            {
                // True goes on to Transiting; false returns to PreparePlaying, which replays the
                // current page with the camera reset.
                fsm.SwitchTo(isGoodToGo ? ComicsPageState.Transiting : ComicsPageState.PreparePlaying);
            };
        }

        [FSM]
        void MoveToNextPage(BeginState e)
        {
            // TransitToNextPage switches to Transiting itself when there is a current page.
            TransitToNextPage();
        }

        [FSM]
        void Transiting(Updating e)
        {

        }

        public void InitStageInfo(DuelType duelType_, int stageID_)
        {
            currentDuelType = duelType_;
            stageID = stageID_;
        }

        IEnumerator LoadingWegImages(System.Action onComplete)
        {
            // If any of these objects is missing, nothing is loaded and the completion runs at
            // once.
            if (touchAreaButton == null ||
                skipComicsButton == null ||
                changeViewButton == null ||
                comicsBookGameObject == null)
            {
                onComplete?.Invoke();
                yield break;
            }

            touchAreaButton.SetActive(false);
            skipComicsButton.SetActive(false);
            changeViewButton.SetActive(false);

            if (loadingIconStatus != null)
            {
                loadingIconStatus.SetActive(true);
                loadingIconStatus.Set("Show");
            }

            // 웹 이미지 사용하는 컴포넌트를 모두 찾아 로딩.
            ComicsWebImageHelper[] WebImages = comicsBookGameObject.GetComponentsInChildren<ComicsWebImageHelper>(true);
            // Passing true above also finds helpers under inactive objects; each one starts
            // loading without forcing a reload.
            foreach (ComicsWebImageHelper WebImage in WebImages)
            {
                WebImage.StartLoadingImage(reload: false);
            }

            // Polls every 0.1 s until no helper reports IsLoading; helpers destroyed in the
            // meantime compare equal to null and are skipped.
            while (true)
            {
                bool waiting = false;
                ComicsWebImageHelper[] comicsWebImageHelpers = WebImages;
                for(int i = 0; i < comicsWebImageHelpers.Length; i++)
                {
                    var WebImage = comicsWebImageHelpers[i];

                    if (WebImage != null && WebImage.IsLoading)
                    {
                        waiting = true;
                        break;
                    }
                }

                if (waiting == false)
                {
                    break;
                }

                yield return WaitFor.Seconds(0.1f);
            }


            if (loadingIconStatus != null)
            {
                loadingIconStatus.SetActive(true);
                loadingIconStatus.Set("Hide");
            }
            // The buttons hidden above are shown again before the completion runs, which starts
            // the stage.
            if (touchAreaButton != null)
            {
                touchAreaButton.SetActive(true);
            }
            if (skipComicsButton != null)
            {
                skipComicsButton.SetActive(true);
            }
            if (changeViewButton != null)
            {
                changeViewButton.SetActive(true);
            }
            onComplete?.Invoke();
        }

        /// <summary>
        /// The flow is: load web images, then StartStage, which calls onStartComics either directly
        /// or through the story module.
        /// </summary>
        public void Play(System.Action onEndComics_)
        {
            onStartComics = () =>
            {
                this.onEndComics = () => {
                    EndStage(onEndComics_);
                };
                fsm.SwitchTo(ComicsPageState.PreparePlaying);
            };

            loadingWebImages = Chore.Execute(LoadingWegImages(StartStage));
        }

        public void HideUIButtons()
        {
            touchAreaButton.SetActive(false);
            skipComicsButton.SetActive(false);
            changeViewButton.SetActive(false);
        }

        public ComicsPage GetCurrentPage()
        {
            return GetPage(currentPageIndex);
        }

        public ComicsPage GetNextPage()
        {
            return GetPage(currentPageIndex + 1);
        }

        void StartStage()
        {
            // The story module is used only outside the tutorial and only for a nonzero stageID;
            // otherwise the comic starts at once.
            if (!JoinBattleLineModule.IsTutorial && stageID != 0)
            {
                var deckModule = Melvezo.GameSystem.FindModule<DeckModule>();

                storyModule.Start(currentDuelType, ZenviRen.Data.StageDifficulty.Normal, stageID, deckModule.CurrentDeckIndex,
                    onStartComics, () => { });
            }
            else
            {
                onStartComics();
            }
        }

        void EndStage(System.Action onEndAction_)
        {
            if (!JoinBattleLineModule.IsTutorial && stageID != 0)
            {
                // Finishes the stage with a dummy record and three false flags before the caller's
                // action runs; outside a story stage the action runs directly.
                storyModule.Finish(currentDuelType, ZenviRen.Data.StageDifficulty.Normal, stageID,
                    DuelFinishRecord.CreateDummy(false),
                    new List<bool>() { false,false,false }, () =>
                {
                    onEndAction_();
                }, () => { }
                );
            }
            else
                onEndAction_();
        }

        void InitializePages()
        {
            // Pages are taken in hierarchy order; inactive pages are not found, because
            // includeInactive isn't passed. Each page is initialized and hidden until it is
            // played.
            var pageComponents = comicsBookGameObject.GetComponentsInChildren<ComicsPage>();

            foreach (var page in pageComponents)
            {
                page.Initialize();
                page.SetActive(false);
                pages.Add(page);
            }
        }

        void InitializeComicsCameraViewSize()
        {
            // The camera's aspect follows this size, and ResetComicsCamera later uses half its
            // height as orthographicSize.
            cameraDefaultSize = CameraViewSize(targetScreen.sizeDelta);
            cameraDefaultPosition = comicsCamera.transform.position;
            comicsCamera.aspect = cameraDefaultSize.x / cameraDefaultSize.y;
        }

        Vector2 CameraViewSize(Vector2 targetScreenSize)
        {
            float targetAspectRatio = targetScreenSize.x / targetScreenSize.y;

            // Example: with a 16:9 game view (aspect about 1.78), a 1000 by 500 target (aspect 2)
            // gives 1000 by 562.5, while a 500 by 1000 target gives 1777.8 by 1000. Either way the
            // result keeps the game view's aspect and covers the target.
            bool canNotExpandWidth = targetAspectRatio < GameScreenAspect();
            return canNotExpandWidth ?
                WidthExpandedSizeOverAspectRatio(targetScreenSize, GameScreenAspect()) :
                HeightExpandedSizeOverAspectRatio(targetScreenSize, GameScreenAspect());
        }

        Vector2 WidthExpandedSizeOverAspectRatio(Vector2 size, float aspectRatio)
        {
            return new Vector2(size.y * aspectRatio, size.y);
        }

        Vector2 HeightExpandedSizeOverAspectRatio(Vector2 size, float aspectRatio)
        {
            return new Vector2(size.x, size.x / aspectRatio);
        }

        float GameScreenAspect()
        {
            var gameViewSize = ScreenEx.GetMainGameViewSize();
            return (float)gameViewSize.x / (float)gameViewSize.y;
        }

        void InitializeTouchArea()
        {
            // 씬에서 TargetScreen 을 참고하여 터치 영역 설정.
            SetScreenTouchAreaSize(targetScreen.position, new Vector2(cameraDefaultSize.x, cameraDefaultSize.y));
            // The target screen only marks the area in the scene, so it is hidden once it has been
            // measured.
            targetScreen.SetActive(false);
        }

        void SetScreenTouchAreaSize(Vector3 position, Vector2 size)
        {
            var buttonRectTransform = touchAreaButton.GetComponent<RectTransform>();
            if (buttonRectTransform != null)
            {
                buttonRectTransform.sizeDelta = size;
                buttonRectTransform.position = position;
            }
        }

        void InitializeLoadingIcon()
        {
            if (loadingIconStatus == null)
            {
                var LoadingIconAsset = BundleResources.Load<StatusSelector>("Prefabs/UI/LoadingIcon");
                if (LoadingIconAsset != null)
                {
                    // Created once under the book and hidden until loading starts; if the prefab
                    // is missing, the loading steps skip the icon.
                    loadingIconStatus = Object.Instantiate(LoadingIconAsset, comicsBookGameObject.transform);
                    loadingIconStatus.SetActive(false);
                }
            }
        }

        void InitializeClipping()
        {
            // A Mask clips the pages to the book's rect and needs a Graphic, hence the Image; that
            // Image is neither drawn nor a raycast target.
            comicsBookGameObjectMaskComponent = comicsBookGameObject.GetOrAddComponent<Mask>();
            comicsBookGameObjectMaskComponent.showMaskGraphic = false;
            comicsBookGameObjectImageComponent = comicsBookGameObject.GetOrAddComponent<Image>();
            comicsBookGameObjectImageComponent.raycastTarget = false;
        }

        void InitializeSmartPanel()
        {
            isSmartPanel = PlayerPrefs.GetInt(SmartPanelModePrefKey, 0) > 0;
            SetSmartPanelButtonAsLocalizedText();
        }

        void SetSmartPanelButtonAsLocalizedText()
        {
            // The label names the mode the button would switch to, so it shows the full-view text
            // while smart panel is on.
            changeViewButtonText.SetTextTranslator(isSmartPanel ? LocalizeKeyToFullView : LocalizeKeyToSmartPanel);
        }

        /// <summary>
        /// Returns null for any index outside pages; HasNextPage and IsTouchTrackingEnabled rely on
        /// this.
        /// </summary>
        ComicsPage GetPage(int pageIndex)
        {
            if (IsValidPageIndex(pageIndex))
            {
                return pages[pageIndex];
            }
            return null;
        }

        bool IsValidPageIndex(int index)
        {
            return index >= 0 && index < pages.Count;
        }

        /// <summary>
        /// Also true when pages is empty, since 0 &gt;= -1.
        /// </summary>
        bool IsLastPageNow()
        {
            return currentPageIndex >= pages.Count - 1;
        }

        bool HasNextPage()
        {
            return null != GetNextPage();
        }

        bool IsTouchTrackingEnabled()
        {
            ComicsPage page = GetCurrentPage();
            return ( page != null ) && page.UseTouchTracking;
        }

        void ToNextPage()
        {
            ++currentPageIndex;
        }

        void ResetPageState(ComicsPage page)
        {
            // The page is prepared in the current view mode, so a mode change takes effect at the
            // next PreparePlaying.
            page.PreparePlay(isSmartPanel);
            
            if (!page.IsShowUI)
            {
                changeViewButton.SetActive(false);
                skipComicsButton.SetActive(false);
            }
            else
            {
                if (page.IsZoomable)
                    changeViewButton.SetActive(true);
                else
                    changeViewButton.SetActive(false);

                skipComicsButton.SetActive(true);
            }
        }

        void ResetComicsCamera()
        {
            comicsCamera.orthographicSize = cameraDefaultSize.y * 0.5f;
            comicsCamera.transform.position = cameraDefaultPosition;
        }

        void TransitToNextPage()
        {
            // Reactivated because Waiting may have disabled it on pages that don't advance by
            // touch.
            touchAreaButton.SetActive(true);
            ComicsPage nextPageComponent = GetNextPage();
            if (nextPageComponent == null)
                return;

            System.Action PlayStartDelgate = () =>
            {
                // If the comic was ended in the meantime, for example by the skip dialog during a
                // transition, the machine is in None and nothing advances.
                if (fsm.CurrentState == ComicsPageState.None)
                    return;
                ToNextPage();
                if (IsLastPageNow())
                {
                    onEndComics();
                }
                else
                {
                    fsm.SwitchTo(ComicsPageState.PreparePlaying);
                }
            };

            StartTransition(nextPageComponent, PlayStartDelgate);
        }

        void StartTransition(ComicsPage nextPage, System.Action onCompleteAction)
        {
            ComicsPage currentPage = GetCurrentPage();
            // Without a current page the completion runs at once and the state is not set to
            // Transiting.
            if (currentPage != null)
            {
                fsm.SwitchTo(ComicsPageState.Transiting);
                transitionModule.Transit(currentPage, nextPage, onCompleteAction);
                return;
            }
            onCompleteAction();
        }

        void StartPlayingCurrentPage()
        {
            ComicsPage currentPage = GetCurrentPage();
            ResetComicsCamera();
            ResetPageState(currentPage);
            PlayPage(currentPage);
        }

        void PlayPage(ComicsPage page)
        {
            fsm.SwitchTo(ComicsPageState.Playing);
            page.SetActive( true );
            // The page's two callbacks lead to Waiting and to WaitingCut respectively.
            page.Play(()=>
            {
                fsm.SwitchTo(ComicsPageState.Waiting);
            }, ()=>
            {
                fsm.SwitchTo(ComicsPageState.WaitingCut);
            }); 
        }

        void Pause()
        {
            var comicsPage = GetPage(currentPageIndex);
            // Only a page that is playing is paused or resumed.
            if (comicsPage != null && comicsPage.IsPlaying)
            {
                comicsPage.Pause();
            }
        }

        void Resume()
        {
            var comicsPage = GetPage(currentPageIndex);
            if (comicsPage != null && comicsPage.IsPlaying)
            {
                comicsPage.Resume();
            }
        }

        Vector2 GetTouchPosition()
        {
            Vector2 touchPositon = Vector2.zero;
            // With no touches, for example with a mouse, the position is zero; ComicsTouchJudge
            // ignores positions anyway.
            if (Input.touchCount > 0)
                touchPositon = Input.GetTouch(0).position;
            return touchPositon;
        }

        [Handler("Next")]
        void OnHandleNextButton(MVUIInputModule.MVUIDown msg) // 마우스 다운 / 손가락을 화면에 갖다 대었다.
        {
            // The press is timed in every state, so the up handler can tell a tap from a drag.
            touchJudge.RecordTouch(GetTouchPosition());

            bool validTouch = true;
            // In Playing or WaitingCut the tap goes to the page; in Waiting it starts the move on;
            // in TouchReleased a new press resumes tracking. Any other state ignores the tap, and
            // then no click sound plays even on the last page.
            switch (fsm.CurrentState)
            {
                case ComicsPageState.Playing:
                case ComicsPageState.WaitingCut:
                    {
                        fsm.SwitchTo(ComicsPageState.PlayingEnd);
                        break;
                    }
                case ComicsPageState.Waiting:
                    {
                        fsm.SwitchTo(ComicsPageState.TouchBegin);
                        break;
                    }
                case ComicsPageState.TouchReleased:
                    {
                        fsm.SwitchTo(ComicsPageState.TouchTracking);
                        break;
                    }
                default:
                    validTouch = false;
                    break;
            }

            if (validTouch == true && IsLastPageNow() == true)
            {
                SoundModule.PlayUISound(UISound.Click);
            }
        }

        [Handler("Next")]
        void OnHandleNextButton(MVUIInputModule.MVUIUp msg) // 마우스 업 / 손가락을 화면에서 뗐다.
        {
            touchJudge.RecordTouchRelease(GetTouchPosition());

            if (fsm.CurrentState == ComicsPageState.TouchTracking)
            {
                // A press under 0.25 s skips the drag handling and moves to the next page at once;
                // longer presses go through TouchReleased.
                if (touchJudge.IsTouchedSlightly())
                {
                    fsm.SwitchTo(ComicsPageState.MoveToNextPage);
                    return;
                }
                fsm.SwitchTo(ComicsPageState.TouchReleased);
            }
        }

        [Handler("ChangeView")]
        void OnHandleChangeViewButton(MVUIInputModule.MVUIClick msg) // 클릭 / 클릭됨 -> 업
        {
            SoundModule.PlayUISound(UISound.Click, changeViewButton.gameObject);
            // && binds tighter than ||, so Playing counts only while smart panel is off, while
            // Waiting and WaitingCut always allow the change. Switching replays the current page
            // in the new mode.
            if (fsm.CurrentState == ComicsPageState.WaitingCut || fsm.CurrentState == ComicsPageState.Waiting || 
                fsm.CurrentState == ComicsPageState.Playing && !isSmartPanel)
            {
                SwapSmartPanel();
                fsm.SwitchTo(ComicsPageState.PreparePlaying);
            }
        }

        void SwapSmartPanel()
        {
            isSmartPanel = !isSmartPanel;
            SetSmartPanelButtonAsLocalizedText();
        }

        [Handler("AskSkipComics")]
        public void OnAskSkipComicsButton(MVUIInputModule.MVUIClick msg) // 클릭 / 클릭됨 -> 업
        {
            // Once a skip has been confirmed, the dialog is not offered again.
            if (isSkipped == true)
                return;

            Pause();

            var askSkipComicsDialogue = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
            askSkipComicsDialogue.Description = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Comics/Popup/Comment/AskSkip");
            askSkipComicsDialogue.ConfirmText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            askSkipComicsDialogue.CancelText = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Cancel");
            askSkipComicsDialogue.OnConfirmAction = () =>
            {
                isSkipped = true;
                // If another ComicsBookModule is registered by the time the dialog answers, the
                // answer is ignored.
                if (GameSystem.FindModule<ComicsBookModule>() != this)
                    return;

                // The scan stops at the first page marked IsStopSkip, or at the last page, and
                // sets the index one before it so MoveToNextPage transits into that page. Example:
                // at page 1 of 6 with page 4 marked, the index becomes 3.
                for (int i = currentPageIndex + 1; i < pages.Count; ++i)
                {
                    if (pages[i].IsStopSkip || i == pages.Count - 1)
                    {
                        currentPageIndex = i - 1;
                        // During a transition the comic ends outright instead.
                        if(fsm.CurrentState == ComicsPageState.Transiting)
                        {
                            onEndComics();
                            fsm.SwitchTo(ComicsPageState.None);
                        }
                        else
                        {
                            fsm.SwitchTo(ComicsPageState.MoveToNextPage);
                        }
                        return;
                    }
                }

                // Reached when there is no page after the current one; the comic ends.
                onEndComics?.Invoke();
            };
            askSkipComicsDialogue.OnCancelAction = () =>
            {
                if (GameSystem.FindModule<ComicsBookModule>() != this)
                    return;
                Resume();
            };
            askSkipComicsDialogue.Dispatch(null);
        }

        [Handler("MoveToNextPage")]
        void OnHandle(OnGraphStartMessage msg)  // 강제 스킵 사인
        {
            // Forced skip signal: moves to the next page whatever the current state is.
            fsm.SwitchTo(ComicsPageState.MoveToNextPage);
        }
    }
}
