/*
 * Runs the campaign world map: it builds one stage map page at a time under the progress map, and
 * lets the player change pages by swiping or by a chapter message. Page changes play a captured
 * crossfade, and region moves play a camera pan. Most page-changing paths switch inputBlock on
 * while they run, and the drag and chapter handlers do nothing while it is active. The running
 * coroutine is kept in chore so that unregistering can cancel it, along with releasing the two
 * transition render textures and undoing the back-button lock set at registration. Starting a
 * stage either shows its intro comics first or goes straight into a duel.
 */
using ZenviRen.CommonTools;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace ZenviRen.Worldmap
{
    partial class WorldmapMainModule : Module
    {
        /// <summary>
        /// PlayerPrefs key under which CreateStageMap stores the page number of every map it
        /// builds.
        /// </summary>
        private const string LAST_ACCESSED_CAMPAIGN_PAGE_NO_KEY = "LastAccessedCampaignPageNo";

        /// <summary>
        /// Minimum horizontal drag distance for a swipe, worked out once when the class is first
        /// used: for example, on a screen 1080 pixels wide it is 108 pixels.
        /// </summary>
        static readonly float SWIPE_TOLERANCE = Screen.width / 10f;
        static readonly float REGION_TRANSITION_DELAY = 0.7f;
        static readonly float TRANSITION_DELAY = 2f;
        static readonly float CAMERA_MOVE_DURATION = 1.6f;
        /// <summary>
        /// One shared instance, dispatched when a crossfade ends to release Transit's wait.
        /// </summary>
        static WorldmapContinueMessage continueMessage = new WorldmapContinueMessage();

        [SceneObject("WorldmapCamera")]
        Camera camera;
        [SceneObject("WorldmapCanvas")]
        Canvas canvas;
        [SceneObject("WorldmapCanvas/Transition/PrevRT")]
        RawImage prevRT;
        [SceneObject("WorldmapCanvas/Transition/NextRT")]
        RawImage nextRT;
        Vector2 beginDraggedPosition;
        /// <summary>
        /// The coroutine currently running a page or region change, kept so OnUnregistering can
        /// cancel it.
        /// </summary>
        Chore chore;
        public override void OnRegistered()
        {
            stageMapPrefab = BundleResources.Load<StageMap>("Prefabs/CampaignMode/StageMap");
            InitializeTransition();
            var tutorialMod = GameSystem.FindModule<TutorialModule>();
            // In the tutorial the back button's scene change is locked; OnUnregistering clears the
            // lock when the same test holds.
            if (tutorialMod.HideBackButton() || JoinBattleLineModule.IsTutorial)
            {
                new UIHistoryModule.SetBackButton
                {
                    LockSceneTranslate = true
                }.Dispatch();
            }
        }
        public override void OnUnregistering()
        {
            // Releases the render textures created in InitializeTransition.
            var prevTransitionRT = prevRT.texture as RenderTexture;
            if (prevTransitionRT != null)
                prevTransitionRT.Release();
            var nextTransitionRT = nextRT.texture as RenderTexture;
            if (nextTransitionRT != null)
                nextTransitionRT.Release();

            if (chore != null && chore.IsExecuting)
                chore.Cancel();
            var tutorialMod = GameSystem.FindModule<TutorialModule>();
            if (tutorialMod.HideBackButton() || JoinBattleLineModule.IsTutorial)
            {
                new UIHistoryModule.SetBackButton
                {
                    LockSceneTranslate = false
                }.Dispatch();
            }
        }
        /// <summary>
        /// Builds the starting page: the group of the given stage, or the group of the succeeding
        /// stage when stageID is null. A stageID above the last known ID returns without building
        /// anything, leaving currentStageMap as it was.
        /// </summary>
        public void Initialize(int? stageID)
        {
            CampaignStageGroupData stageGroupData;
            if (stageID.HasValue)
            {
                if (stageID.Value > CampaignStageDataManager.GetLastStageID())
                    return;
                stageGroupData = CampaignStageDataManager.GetStageGroupDataByStageID(stageID.Value);
            }
            else
            {
                var succeedingStageID = CampaignStageDataManager.GetSucceedingStageID();
                stageGroupData = CampaignStageDataManager.GetStageGroupDataByStageID(succeedingStageID);
            }
            currentStageMap = CreateStageMap(stageGroupData);
        }
        void InitializeTransition()
        {
            // Both capture images are sized to the canvas, and each gets a render texture of that
            // size with a 24-bit depth buffer, so a full-screen capture fills it.
            var rt = canvas.GetComponent<RectTransform>();

            prevRT.rectTransform.sizeDelta = rt.sizeDelta;
            prevRT.texture = new RenderTexture((int)rt.sizeDelta.x, (int)rt.sizeDelta.y, 24);

            nextRT.rectTransform.sizeDelta = rt.sizeDelta;
            nextRT.texture = new RenderTexture((int)rt.sizeDelta.x, (int)rt.sizeDelta.y, 24);

            transition.SetActive(false);
            inputBlock.SetActive(false);
        }

        /// <summary>
        /// Unknown stage IDs are ignored. On the current page, input is blocked for
        /// TRANSITION_DELAY (2 s) before the stage starts. Otherwise the camera first travels along
        /// the current map's node path, and the stage starts when that ends.
        /// </summary>
        public void StartStage(int stageID)
        {
            if (CampaignStageDataManager.ContainsStageData(stageID) == false) return;
            var targetStageGroup = CampaignStageDataManager.GetStageGroupDataByStageID(stageID);
            if (currentStageMap.Data.Page == targetStageGroup.Page)
            {
                inputBlock.SetActive(true);
                IxmeZa.DOVirtualEx.DelayedCallFix(TRANSITION_DELAY, () =>
                {
                    inputBlock.SetActive(false);
                    StartStageInternal(stageID);
                });
            }
            else
            {
                chore = Chore.Execute(SequentialMove(targetStageGroup.Page, currentStageMap.Data.GetNodePath(),
                    () => StartStageInternal(stageID)));
            }
        }
        void StartStageInternal(int stageID)
        {
            // This stage during the tutorial switches to the Registration state instead of
            // starting a duel.
            if (stageID == 100002 && JoinBattleLineModule.IsTutorial)
            {
                Melvezo.GameSystem.Dispatch<MVStateModule.SwitchToState>(new MVStateModule.SwitchToState(MVStateModule.State.Registration));

                return;
            }
            var stageData = CampaignStageDataManager.GetStageDataByID(stageID);
            if (stageData.IsIntroComics())
            {
                // The comics get a follow-up action only for battle stages; for other stages
                // NextAction stays null, so nothing is cast after the comics.
                Action castDuel = null;
                if (stageData.IsBattle)
                {
                    castDuel = () => DuelFactory.CreateDuel(stageData);
                }
                GameSystem.Dispatch<MVStateModule.SwitchToCampaignComics>(new MVStateModule.SwitchToCampaignComics
                {
                    SceneName = stageData.Comics,
                    ComicsStageID = stageData.ID,
                    NextAction = castDuel
                });
            }
            else
            {
                DuelFactory.CreateDuel(stageData);
            }
        }
        /// <summary>
        /// Places a fresh map at the progress map's origin, with identity rotation and unit scale,
        /// and records its page as the last accessed one even before any transition to it finishes.
        /// </summary>
        StageMap CreateStageMap(CampaignStageGroupData stageGroupData)
        {
            var map = UnityEngine.Object.Instantiate(stageMapPrefab, progressMap.transform);
            (map).transform.localPosition = Vector3.zero;
            (map).transform.localRotation = Quaternion.identity;
            (map).transform.localScale = Vector3.one;
            map.Initialize(stageGroupData);
            PlayerPrefs.SetInt(LAST_ACCESSED_CAMPAIGN_PAGE_NO_KEY, stageGroupData.Page);
            return map;
        }
        /// <summary>
        /// Per node: it spawns the node's region prefab with a grey dimmer and plays the move sound
        /// if the page is reachable. It then slides the progress map one screen width left at once
        /// and waits 0.7 s. Next it pans the camera linearly for 1.6 s to the region's x, keeping
        /// its y and z. It slides the map back over 0.5 s, destroys the spawned region and makes
        /// the node's own region current, then waits 1 s. onCompleteAction runs after the whole
        /// path, and also at once when path is null.
        /// </summary>
        IEnumerator SequentialMove(int nextPageNo, List<CampaignStageGroupData.Node> path = null, Action onCompleteAction = null)
        {
            if (path != null)
            {
                foreach (var node in path)
                {
                    yield return currentRegion;
                    currentRegion = UnityEngine.Object.Instantiate(node.RegionPrefab, mapContentsParent.transform);
                    var regionDimmer = currentRegion.GetOrAddComponent<RegionDimmer>();
                    regionDimmer.DimmerColor = new Color32(0x5A, 0x5A, 0x5A, 0x3C);
                    regionDimmer.StartRegionDimAction(() =>
                    {
                        UnityEngine.Object.Destroy(currentRegion);
                        currentRegion = null;
                    });

                    if (ZenviRen.Data.DB.CampaignStageDataManager.IsReachableStageGroupData(node.Region.StageGroupData.Page))
                    {
                        ZenviRen.Sound.SoundModule.PlaySoundGroup("UI_Move_City", 1f);
                    }

                    var nextPosition = node.Region.transform.position;
                    var currentPosition = camera.transform.position;
                    (progressMap.transform as RectTransform).DOAnchorPosX(-Screen.width, 0f);
                    yield return new WaitForSeconds(REGION_TRANSITION_DELAY);
                    yield return camera.transform.DOMove(new Vector3(nextPosition.x, currentPosition.y, currentPosition.z),
                                CAMERA_MOVE_DURATION,
                                false)
                                .SetEase(Ease.Linear)
                                .WaitForCompletion();
                    (progressMap.transform as RectTransform).DOAnchorPosX(0, 0.5f);
                    yield return new WaitForSeconds(0.5f);

                    UnityEngine.Object.Destroy(currentRegion);
                    currentRegion = node.Region.gameObject;


                    yield return new WaitForSeconds(1f);


                }
            }
            onCompleteAction?.Invoke();
        }
        /// <summary>
        /// Briefly raises prev to the top for one update, then sends it to the back. It captures
        /// the screen with next hidden into prevRT and with next shown into nextRT, then crossfades
        /// the two captures. The completion callback hides the overlay and runs onCompleteAction
        /// before dispatching continueMessage, which ends this coroutine's wait.
        /// </summary>
        IEnumerator Transit(GameObject prev, GameObject next, Action onCompleteAction)
        {
            prev.SetActive(true);
            prev.transform.SetAsLastSibling();

            yield return WaitFor.Update();
            prev.transform.SetAsFirstSibling();

            next.SetActive(false);
            CameraTool.CaptureSceneScreen(prevRT, camera);

            next.SetActive(true);
            CameraTool.CaptureSceneScreen(nextRT, camera);

            var transitionEffectData = Singleton<Transition>.Single.GetData(Transition.EffectType.SimpleCrossFade);
            prevRT.color = transitionEffectData.PrevImageInitColor;
            prevRT.material = transitionEffectData.PrevImageMaterial;
            nextRT.color = transitionEffectData.NextImageInitColor;
            nextRT.material = transitionEffectData.NextImageMaterial;
            transition.SetActive(true);
            transitionEffectData.BeginTransit(prevRT, nextRT, null, () =>
            {
                transition.SetActive(false);
                onCompleteAction();
                GameSystem.Dispatch(continueMessage);
            }, 0f);

            yield return WaitFor.Message<WorldmapContinueMessage>();
        }

        /// <summary>
        /// Asks the module for the scene object of a stage: the caller sets StageNumber and reads
        /// FoundGameObject when the handler returns true.
        /// </summary>
        public class FindStageObjectQuery : QueryBase
        {
            public int StageNumber;
            public GameObject FoundGameObject;
        }

        private class WorldmapContinueMessage : MessageBase { }
        #region Handler

        [Melvezo.Handler]
        void OnStartCampain(StageInfoScrollItem.StartCampain msg)
        {
            // If the availability query is answered and says the stage is locked, the start is
            // dropped; if no handler answers, the stage starts anyway.
            var stageID = msg.StageID;
            var query = new UnlockMessage.IsAvailableProgressQuery(stageID.ToString(), true);
            if (query.Query() && query.IsAvailable == false)
                return;
            StartStageInternal(stageID);
        }
        [Handler]
        void OnProgressMapBeginDragged(DragAssistant.BeginDragged msg)
        {
            // Anchor point for the swipe test in OnProgressMapDraged.
            beginDraggedPosition = msg.Data.position;
        }
        [Handler]
        void OnProgressMapDraged(DragAssistant.Dragged msg)
        {
            if (inputBlock.activeInHierarchy == true)
                return;

            // Swiping left (negative x) goes to the next page and swiping right to the previous
            // one. For example, with a 108-pixel tolerance, a drag from x=500 to x=350 gives -150,
            // so the sign is -1 and page 3 becomes page 4.
            var deltaToPos = (msg.Data.position - beginDraggedPosition);
            var sign = Mathf.Sign(deltaToPos.x);
            if ((sign * deltaToPos.x) > SWIPE_TOLERANCE)
            {
                int nextPageNo = currentStageMap.Data.Page;
                if (sign < 0)
                    ++nextPageNo;
                else
                    --nextPageNo;
                ChangeChapter(nextPageNo);

                // The page-turn sound plays only for pages ChangeChapter can actually move to.
                if (ZenviRen.Data.DB.CampaignStageDataManager.IsReachableStageGroupData(nextPageNo))
                {
                    ZenviRen.Sound.SoundModule.PlaySoundGroup("UI_Page_TurnOver");
                }
            }
        }
        [Handler]
        void OnChangeChapter(StageMap.ChangeChapter msg)
        {
            if (inputBlock.activeInHierarchy == true)
                return;
            ChangeChapter(msg.PageNo);
        }
        [Handler]
        bool OnQuery(FindStageObjectQuery query)
        {
            // Rebuilds the map at the succeeding stage's page before searching, so the result
            // always refers to that page rather than the one on screen.
            if (currentStageMap != null)
                UnityEngine.Object.Destroy(currentStageMap.gameObject);
            Initialize(null);

            var item = currentStageMap.FindStageItem(query.StageNumber);
            if (item == null)
                return false;

            query.FoundGameObject = item;
            return true;
        }

        /// <summary>
        /// Unreachable pages are ignored. Otherwise input stays blocked from now until the
        /// crossfade has swapped the new map in and destroyed the old one.
        /// </summary>
        void ChangeChapter(int pageNo)
        {
            if (CampaignStageDataManager.IsReachableStageGroupData(pageNo))
            {
                inputBlock.SetActive(true);

                var stageGroupData = CampaignStageDataManager.GetStageGroupData(pageNo);
                var stageMap = CreateStageMap(stageGroupData);
                chore = Chore.Execute(Transit(currentStageMap.gameObject, stageMap.gameObject, () =>
                {
                    UnityEngine.Object.Destroy(currentStageMap.gameObject);
                    currentStageMap = stageMap;
                    inputBlock.SetActive(false);
                }));
            }
        }
        #endregion
    }
}
