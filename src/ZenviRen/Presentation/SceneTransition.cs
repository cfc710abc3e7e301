using Melvezo;
using IxmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ZenviRen.AssetBundle;
using ZenviRen.UI.StateSelector;
using ZenviRen.CommonTools;
using ZenviRen.UI.Modal;
using ZenviRen.UI;
using UnityEngine.Timeline;
using static IxmeZa.InjectionHelper;

namespace ZenviRen.Presentation
{
    [PrefabAttribute("Prefabs/UI/SceneTransition", "SceneTransition", null)]
    public partial class SceneTransition : Module
    {
        #region class

        /// <summary>
        /// 씬 전환 메시지.
        /// </summary>
        public class TransitSceneMessage : MessageBase
        {
            /// <summary>
            /// 다음 씬 이름.
            /// </summary>
            public string NextSceneName;

            /// <summary>
            /// 다음 씬을 로드했을 때 콜백
            /// </summary>
            public Action OnLoadComplete;

            /// <summary>
            /// 트랜지션 연출이 다 끝난 후 호출될 콜백
            /// </summary>
            public Action OnTransitComplete;

            /// <summary>
            /// 수동 웨이트 여부.
            /// 씬 전환 중 대기 모션 등 끼고 싶을 때 사용.
            /// </summary>
            public bool ManualWait;

            /// <summary>
            /// 트랜지션 타입
            /// </summary>
            public Transition.EffectType TransitionType = Transition.EffectType.SimpleFade;
        }

        /// <summary>
        /// 씬 전환 완료 알림 메시지.
        /// </summary>
        public class CompletedTransition : MessageBase { }

        /// <summary>
        /// 수동 웨이트 해제 메시지.
        /// </summary>
        public class ManualWaitFinish : MessageBase { }

        /// <summary>
        /// utlility to wait transition event.
        /// </summary>
        private class SignalMessage : MessageBase { }

        #endregion

        /// <summary>
        /// Shows or hides the full-screen input blocker; reading it reports the blocker's own
        /// active flag.
        /// </summary>
        public bool EnableInputBlock
        {
            set
            {
                if (value)
                {
                    inputBlock.SetActive(true);
                }
                else
                {
                    inputBlock.SetActive(false);
                }
            }

            get
            {
                return inputBlock.activeSelf;
            }
        }

        /// <summary>
        /// 트랜지션 중인지 여부를 반환합니다.
        /// 데이터 매니저가 하던걸 중단하고 씬 로드할 때 필요해서 만들었음.
        /// </summary>
        public bool InTransition()
        {
            // Only effect transitions set playingData, so a None transition never reports true
            // here, even while its scene is still loading.
            return playingData != null;
        }

        #region fields

        InjectionHelper injectionHelper = new InjectionHelper();

        [SceneObject("SceneTransition")]
        private GameObject sceneTransition;

        [SceneObject("SceneTransition")]
        private Canvas canvas;

        [SceneObject("SceneTransition/InputBlock")]
        private GameObject inputBlock;

        [SceneObject("SceneTransition/Background")]
        private RawImage backgroundImage;

        [SceneObject("SceneTransition/Background/PreviousSceneImage")]
        private RawImage previousSceneImage;

        [SceneObject("SceneTransition/Background/NextSceneImage")]
        private RawImage nextSceneImage;

        [SceneObject("SceneTransition/Background/PreviousSceneImageOnNext")]
        private RawImage previousSceneImageAboveNext;

        private StateSelector_V3 loadingIconStatus;

        /// <summary>
        /// 현재 플레이 중인 트랜지션 데이터
        /// </summary>
        private Transition.EffectData playingData = null;

        /// <summary>
        /// 이전 씬 이름.
        /// </summary>
        private string prevSceneName;

        /// <summary>
        /// 다음 씬 이름
        /// </summary>
        private string nextSceneName;

        /// <summary>
        /// 이전 씬이 어셋 번들이었는지
        /// </summary>
        private bool isPrevSceneIsAssetBundle;

        // 로딩 아이콘 관련 로직.
        
        private bool waitCompleteMsgReceived;

        /// <summary>
        /// 로딩 아이콘 최초 딜레이
        /// </summary>
        private const float LOADING_ICON_INITIAL_DELAY_SECONDS = 0.45f;

        /// <summary>
        /// 로딩 아이콘 보이기 시간
        /// </summary>
        private const float LOADING_ICON_SHOW_SECONDS = 1.0f;

        /// <summary>
        /// 로딩 아이콘 숨기기 시간
        /// </summary>
        private const float LOADING_ICON_HIDE_SECONDS = 0.2f;

        #endregion

        public SceneTransition()
        {
        }

        public override void OnRegistered()
        {
            base.OnRegistered();
        }

        /// <summary>
        /// 씬 로딩 시작
        /// </summary>
        [Handler]
        public void TransitSceneTo(TransitSceneMessage msg)
        {
            // Parsed as playing || (pending name set && names differ). A repeat request for the
            // same pending scene is accepted once playingData is null.
            if (playingData != null || nextSceneName.IsNullOrEmpty() == false && nextSceneName != msg.NextSceneName)
            {
                Debug.LogWarning("이미 씬 트랜지션 중인데 또 트랜지션을 하려고 하고 있습니다.");
                return;
            }

            // Scene object fields are filled per transition. Clear runs when the transition
            // finishes, or once the load completes for None.
            injectionHelper.Fill(this);
            sceneTransition.SetActive(false);
            // The overlay must outlive the scene unload, or the captured screen would vanish
            // mid-transition.
            UnityEngine.Object.DontDestroyOnLoad(sceneTransition);

            var prevScene = SceneManager.GetActiveScene();
            prevSceneName = prevScene.name;
            nextSceneName = msg.NextSceneName;
            // Scenes loaded from asset bundles are not in build settings and have buildIndex -1.
            // This decides whether the old bundle is handed back after the load.
            isPrevSceneIsAssetBundle = prevScene.buildIndex < 0;

            // Created once, as a child of the persistent overlay, and reused. If the prefab is
            // missing, showLoadingIcon stays false for every later transition.
            if (loadingIconStatus == null)
            {
                StateSelector_V3 origin = BundleResources.Load<StateSelector_V3>("Prefabs/UI/LoadingIcon");
                if (origin != null)
                {
                    loadingIconStatus = UnityEngine.Object.Instantiate(origin, sceneTransition.transform);
                    loadingIconStatus.SetActive(false);
                }
            }

            // 메인 씬 트랜지션 처리
            bool isMainUIChangeScene = MVStateModule.IsShowMainUI(prevSceneName) && MVStateModule.IsShowMainUI(nextSceneName);
            // Only when both scenes show the main UI does the overlay render through the main
            // camera. Vertical moves are then remapped to horizontal ones.
            if (isMainUIChangeScene)
            {
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                canvas.worldCamera = Camera.main;

                if(msg.TransitionType == Transition.EffectType.SimpleMoveTop)
                {
                    msg.TransitionType = Transition.EffectType.SimpleMoveLeft;
                }

                if(msg.TransitionType == Transition.EffectType.SimpleMoveBottom)
                {
                    msg.TransitionType = Transition.EffectType.SimpleMoveRight;
                }
            }
            else
            {
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            }

            // 로딩 팝업을 띄울지 여부 설정

            bool showLoadingIcon = loadingIconStatus != null;

            // 타입에 따라 트랜지션 실행.
            
            if (msg.TransitionType == Transition.EffectType.None) // 트랜지션 타입이 없다면 그냥 씬 로드.
            {
                // No overlay and no playingData: the load just starts and both callbacks fire
                // together on completion, then the fields are cleared.
                NoneTransit(msg.NextSceneName, msg.OnLoadComplete, msg.OnTransitComplete + (() => injectionHelper.Clear(this)));
            }
            else // 아니라면 트랜지션
            {
                var type = msg.TransitionType;
                // From here InTransition() is true until the coroutine clears playingData.
                playingData = Singleton<Transition>.Single.GetData(type);

                Chore chore = null;

                if (playingData.Timing == Transition.TimingType.Sequential)
                {
                    chore = Chore.Execute(SquentialTransit(msg.NextSceneName, showLoadingIcon, msg.OnLoadComplete, msg.OnTransitComplete, msg.ManualWait));
                }
                else if (playingData.Timing == Transition.TimingType.Cross)
                {
                    chore = Chore.Execute(CrossTransit(msg.NextSceneName, showLoadingIcon, msg.OnLoadComplete, msg.OnTransitComplete, msg.ManualWait));
                }

                if (chore != null)
                {
                    // Injected fields stay valid for the coroutine's whole run and are cleared
                    // only after it ends.
                    chore.OnFinished = (_) =>
                    {
                        injectionHelper.Clear(this);
                    };
                }
            }
        }

        /// <summary>
        /// 수동 대기 종료 메시지 처리.
        /// </summary>
        [Handler]
        private void Handle(ManualWaitFinish msg)
        {
            // The flag keeps a release that arrives before the coroutine reaches its wait. The
            // coroutine resets it after use.
            waitCompleteMsgReceived = true;
        }

        public void LoadNextScene(string sceneName, Action<string, bool, float> onCompleted = null)
        {
            // Delegates run in the order combined: canvas cameras first, then the caller, then the
            // tutorial check.
            Action<string, bool, float> onLoadComplete = (sceneName_, success, elapsed) =>
            {
                UpdateCanvasCamera();
            };

            if (onCompleted != null)
                onLoadComplete += onCompleted;

            onLoadComplete += (sceneName_, success, elapsed) =>
            {
                // TutorialModule에 씬이 로딩됐을 때 액션 설정.
                var msg = new TutorialModule.CheckCall();
                msg.Dispatch();
            };

            AssetBundleManager.LoadScene(sceneName, false, onLoadComplete);
        }

        /// <summary>
        /// The image must hold a RenderTexture. With any other texture, rt is null and Release
        /// throws.
        /// </summary>
        private void ReleaseSceneScreen(RawImage rawImage)
        {
            RenderTexture rt = rawImage.texture as RenderTexture;
            rt.Release();
            rawImage.texture = null;
        }

        private void NoneTransit(string nextSceneName, Action onLoadComplete, Action onTransitComplete)
        {
            LoadNextScene
            (
                nextSceneName,
                (sceneName, success, elapsed) =>
                {
                    onLoadComplete?.Invoke();
                    onTransitComplete?.Invoke();
                }
            );

            // Cleared as soon as the load starts, not when it ends, so a new request can be
            // accepted during this load.
            playingData = null;
            this.nextSceneName = null;
        }

        /// <summary>
        /// 트랜지션 시작 -> 로딩 -> 트랜지션 끝 순으로 진행
        /// </summary>
        private IEnumerator SquentialTransit(string nextSceneName, bool showLoadingIcon, Action onLoadComplete, Action onTransitComplete, bool manualWait)
        {
            // Stays 0 if the icon never appears. The hide wait later then sees a large elapsed
            // time and is skipped.
            float loadingIconAnimBeginTime = 0;

            // 최초 셋업 진행
            void startTransitin()
            {
                // 현재 씬 화면 캡처
                previousSceneImage.SetActive(true);
                previousSceneImageAboveNext.SetActive(false);
                // Captured before the overlay is activated, so the screenshot holds only the old
                // scene.
                CameraTool.CaptureSceneScreen(previousSceneImage);

                // 씬 트랜지션 이미지 활성화 및 인 연출
                sceneTransition.SetActive(true);
                backgroundImage.color = playingData.BgImageInitColor;
                previousSceneImage.color = playingData.PrevImageInitColor;
                previousSceneImage.material = playingData.PrevImageMaterial;
                previousSceneImage.gameObject.SetActive(true);
                nextSceneImage.gameObject.SetActive(false);
            }

            startTransitin();

            Sequence loadingIconInitialDelay = null;
            if (showLoadingIcon)
            {
                // The icon appears only when loading lasts past 0.45s after the transition starts;
                // faster loads kill this delay first.
                loadingIconInitialDelay = DOVirtualEx.DelayedCallFix(LOADING_ICON_INITIAL_DELAY_SECONDS, () =>
                 {
                     if (loadingIconStatus != null)
                     {
                         loadingIconStatus.SetActive(true);
                         loadingIconStatus.Set("Show");
                     }
                     loadingIconAnimBeginTime = Time.realtimeSinceStartup;
                 }, false);
            }

            if (playingData.BeginTransitIn != null)
            {
                // The effect resumes the coroutine by dispatching SignalMessage when it finishes.
                playingData.BeginTransitIn(previousSceneImage, () =>
                {
                    new SignalMessage().Dispatch();
                });
                yield return Melvezo.WaitFor.Message<SignalMessage>();
            }

            // 다음 씬 로드 시작

            LoadNextScene
            (
                nextSceneName,
                (sceneName_, success, elapsed) =>
                {
                    onLoadComplete?.Invoke();

                    // 최소 보여주는 시간이 남아있다면 해당 시간 만큼 기다림.
                    if (showLoadingIcon &&
                        (loadingIconInitialDelay.IsActive() == false || loadingIconInitialDelay.IsComplete() == true) && // 또는 로딩 아이콘 최초 딜레이가 끝났다면 (즉 로딩 아이콘이 보여질 시간)
                        Time.realtimeSinceStartup - loadingIconAnimBeginTime < LOADING_ICON_SHOW_SECONDS // 최소 시간이 안지났을 경우.
                        )
                    {
                        // Icon visible but for less than 1s. For example, shown at t=2.0 and
                        // loaded at t=2.3, this waits 0.7s before continuing.
                        DOVirtualEx.DelayedCallFix(LOADING_ICON_SHOW_SECONDS - (Time.realtimeSinceStartup - loadingIconAnimBeginTime),
                            () =>
                            {
                                // Restarts the clock so the 0.2s hide check below is measured from
                                // the end of the minimum show time.
                                loadingIconAnimBeginTime = Time.realtimeSinceStartup;
                                new SignalMessage().Dispatch();
                            }, false);
                    }
                    else
                    {
                        // 로딩 아이콘 표시 시간을 기다리려면 최초 딜레이가 남아있다면 킬.
                        if (loadingIconInitialDelay != null && loadingIconInitialDelay.IsActive() == true && loadingIconInitialDelay.IsComplete() == false)
                        {
                            // Loading finished before the icon appeared, so it is never shown.
                            loadingIconInitialDelay.Kill();
                        }

                        // 즉시 다음 단계.
                        new SignalMessage().Dispatch();
                    }
                }
            );
            yield return Melvezo.WaitFor.Message<SignalMessage>();

            // 수동 진행 처리인 경우.
            if (manualWait)
            {
                // A release already received skips the wait.
                if (waitCompleteMsgReceived == false)
                {
                    yield return Melvezo.WaitFor.Message<ManualWaitFinish>();
                }

                waitCompleteMsgReceived = false;
            }

            // 다음 씬 트랜지션 진행

            if (isPrevSceneIsAssetBundle)
            {
                // Only bundle-loaded scenes are handed back, after the next scene has finished
                // loading.
                AssetBundleManager.UnsettleSceneBundle(prevSceneName);
            }
            previousSceneImage.gameObject.SetActive(false);
            nextSceneImage.gameObject.SetActive(true);
            nextSceneImage.color = playingData.NextImageInitColor;
            nextSceneImage.material = playingData.NextImageMaterial;

            // 로딩 아이콘 숨김.
            if (showLoadingIcon)
            {
                // Hide starts before the out effect, so both play together.
                loadingIconStatus.Set("Hide");
            }

            if (playingData.BeginTransitOut != null)
            {
                playingData.BeginTransitOut(nextSceneImage, () =>
                {
                    new SignalMessage().Dispatch();
                });
                yield return WaitFor.Message<SignalMessage>();
            }

            // 트랜지션 연출 완료
            onTransitComplete?.Invoke();

            // 로딩 아이콘 표시 시간이 짧기 때문에 로딩 아이콘 숨기기 애니메이션이 나오고 비활성화 될때까지 기다려줌.
            if (showLoadingIcon &&
                Time.realtimeSinceStartup - loadingIconAnimBeginTime < LOADING_ICON_HIDE_SECONDS)
            {
                yield return WaitFor.Seconds(LOADING_ICON_HIDE_SECONDS - (Time.realtimeSinceStartup - loadingIconAnimBeginTime));
            }

            // 전환 완료 메시지 전송.
            var completedMessage = new CompletedTransition();
            // Sent before playingData is cleared, so handlers still see InTransition() true.
            // CrossTransit sends it after cleanup.
            completedMessage.Dispatch();

            // 트랜지션 이미지 비활성화 및 변수 초기화(예약변수).
            playingData = null;
            if (showLoadingIcon)
            {
                loadingIconStatus.SetActive(false);
            }
            sceneTransition.SetActive(false);
            // Only the previous image holds a capture here; the next image is never captured in
            // this mode.
            ReleaseSceneScreen(previousSceneImage);
            this.nextSceneName = null;
        }

        /// <summary>
        /// 트랜지션 시작하면서 씬을 로드하고 로딩 완료 시 트랜지션 끝.
        /// 로딩이 길어질 시 씬 전환 속도에 영향을 받음.
        /// </summary>
        private IEnumerator CrossTransit(string nextSceneName, bool showLoadingIcon, Action onLoadComplete, Action onTransitComplete, bool manualWait)
        {
            // 현재 씬 이미지 캡처

            RawImage captureRawImage;
            // InversePrevNextOrder draws the captured old scene above the next image instead of
            // below it.
            if (playingData.InversePrevNextOrder)
            {
                previousSceneImage.SetActive(false);
                previousSceneImageAboveNext.SetActive(true);
                captureRawImage = previousSceneImageAboveNext;
            }
            else
            {
                previousSceneImage.SetActive(true);
                previousSceneImageAboveNext.SetActive(false);
                captureRawImage = previousSceneImage;
            }
            // Captured before the overlay is activated, so only the old scene is in the image.
            CameraTool.CaptureSceneScreen(captureRawImage);

            // 씬 트랜지션 이미지 활성화 및 인 연출
            sceneTransition.SetActive(true);
            backgroundImage.color = playingData.BgImageInitColor;
            captureRawImage.color = playingData.PrevImageInitColor;
            captureRawImage.material = playingData.PrevImageMaterial;
            captureRawImage.gameObject.SetActive(true);
            nextSceneImage.gameObject.SetActive(false);

            // 다음 씬 로드 시작

            var loadingIconInitialDelay = (Sequence)null;
            float loadingIconAnimBeginTime = 0;
            if (showLoadingIcon)
            {
                loadingIconInitialDelay = DOVirtualEx.DelayedCallFix(LOADING_ICON_INITIAL_DELAY_SECONDS, () =>
                {
                    if (loadingIconStatus != null)
                    {
                        loadingIconStatus.SetActive(true);
                        loadingIconStatus.Set("Show");
                    }
                    loadingIconAnimBeginTime = Time.realtimeSinceStartup;
                }, false);
            }

            // Recaptures the live next scene into nextSceneImage. The canvas is off during capture
            // so the overlay itself is not included.
            Action perUpdate = () =>
            { 
                if(playingData.UseNextImageCapture)
                {
                    canvas.enabled = false; // 연출 조작이 힘들기때문에 다시 그리기 전 캔버스를 끔으로써 캡쳐되지 않도록 함.
                    CameraTool.CaptureSceneScreen(nextSceneImage);
                    canvas.enabled = true; // 다시 그리기 후 바로 킴
                }
            };

            yield return WaitFor.Update();

            LoadNextScene
            (
                nextSceneName,
                (sceneName_, success, elapsed) =>
                {
                    onLoadComplete?.Invoke();

                    // Takes the first capture of the newly loaded scene before any effect shows
                    // it.
                    perUpdate();

                    // 최소 보여주는 시간이 남아있다면 해당 시간 만큼 기다림.
                    if (showLoadingIcon &&
                        (loadingIconInitialDelay.IsActive() == false || loadingIconInitialDelay.IsComplete() == true) && // 또는 로딩 아이콘 최초 딜레이가 끝났다면 (즉 로딩 아이콘이 보여질 시간)
                        Time.realtimeSinceStartup - loadingIconAnimBeginTime < LOADING_ICON_SHOW_SECONDS // 최소 시간이 안지났을 경우.
                        )
                    {
                        DOVirtualEx.DelayedCallFix(LOADING_ICON_SHOW_SECONDS - (Time.realtimeSinceStartup - loadingIconAnimBeginTime),
                            () =>
                            {
                                loadingIconAnimBeginTime = Time.realtimeSinceStartup;
                                new SignalMessage().Dispatch();
                            }, false);      
                    }
                    else
                    {
                        // 로딩 아이콘 표시 시간을 기다리려면 최초 딜레이가 남아있다면 킬.
                        if (loadingIconInitialDelay != null && loadingIconInitialDelay.IsActive() == true && loadingIconInitialDelay.IsComplete() == false)
                        {
                            loadingIconInitialDelay.Kill();
                        }

                        // 즉시 다음 단계.
                        new SignalMessage().Dispatch();
                    }
                }
            );
            yield return Melvezo.WaitFor.Message<SignalMessage>();

            // 수동 진행 처리인 경우.
            if (manualWait)
            {
                if (waitCompleteMsgReceived == false)
                {
                    yield return Melvezo.WaitFor.Message<ManualWaitFinish>();
                }

                waitCompleteMsgReceived = false;
            }

            // 다음 씬 트랜지션 진행

            // 로딩 아이콘 숨김.
            if (showLoadingIcon)
            {
                loadingIconStatus.Set("Hide");
            }

            // The next image is shown only when it carries a capture. Otherwise it stays inactive.
            if (playingData.UseNextImageCapture)
            {
                nextSceneImage.color = playingData.NextImageInitColor;
                nextSceneImage.material = playingData.NextImageMaterial;
                nextSceneImage.gameObject.SetActive(true);
            }

            if (playingData.BeginTransit != null)
            {
                // perUpdate is handed to the effect so it can refresh the next scene capture while
                // it runs.
                playingData.BeginTransit(captureRawImage, nextSceneImage, perUpdate, () =>
                {
                    new SignalMessage().Dispatch();
                }, 0);
                yield return WaitFor.Message<SignalMessage>();
            }

            // 트랜지션 연출 완료
            onTransitComplete?.Invoke();

            sceneTransition.SetActive(false);
            // Releases whichever image received the capture, above or below the next image.
            ReleaseSceneScreen(captureRawImage);

            if (playingData.UseNextImageCapture)
            {
                ReleaseSceneScreen(nextSceneImage);
            }

            // 트랜지션 이미지 비활성화 및 변수 초기화(예약변수).
            this.nextSceneName = null;
            // Cleared before CompletedTransition, so handlers see InTransition() false.
            playingData = null;

            new CompletedTransition().Dispatch();
        }

        /// <summary>
        /// 로딩 후 씬으로 돌아갈 때만 실행.
        /// </summary>
        private void UpdateCanvasCamera()
        {
            // Main camera is the fallback. Any camera on the UI layer replaces it, and the last
            // match in allCameras wins.
            canvas.worldCamera = Camera.main;

            for(int i = 0; i < Camera.allCameras.Length; ++i)
            {
                if(Camera.allCameras[i].gameObject.layer == LayerMask.NameToLayer("UI"))
                {
                    canvas.worldCamera = Camera.allCameras[i];
                }
            }

            // 모달 및 메인 UI의 카메라 설정 다시 하기.
            var modalModule = GameSystem.FindModule<ModalModule>();
            if (modalModule != null)
                modalModule.UpdateCanvasCamera();

            var mainUIModule = GameSystem.FindModule<MainUIModule>();
            if (mainUIModule != null)
                mainUIModule.UpdateCanvasCamera();
        }

    }
}
