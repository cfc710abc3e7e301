/*
 * Owns a screen-space canvas that hosts the modal popups and answers the message classes nested
 * here; most open handlers load a prefab, parent it to the common or topmost layer and initialize
 * it. Two parallel stacks record each instantiated modal and whether it dims the background:
 * Instantiate pushes onto both, DestroyModalInstanceMessage pops them, and the fade helpers read
 * only the top flag, so a dim stays while a dimming modal is on top. A separate IPopup stack, fed
 * by PushPopup and PopPopup, drives CloseAllPopup and GetCurrentPopup. Mail reward popups pass
 * through a queue drained by a looping enumerator, which waits while any reward presentation is
 * flagged as playing. OnRegistered must run first, since the layers, background and input block
 * the handlers use are built there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ZenviRen.Cutscene;
using ZenviRen.DeckEditor;
using ZenviRen.Protocol;
using ZenviRen.Presentation;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI.Rank;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.SpecialMission;
using ZenviRen.UI.Friend;
using ZenviRen.UI.Shop;
using ZenviRen.UI.RankingArena;
using ZenviRen.UI.InfinityMode;
using ZenviRen.ReddotIndicator;
using EvtaRel;
using EvtaRel.Data;
using SELRINOR.Network;
using SilvervineServerEngine;

namespace ZenviRen.UI.Modal
{
    public partial class ModalModule : Module
    {
        /// <summary>
        /// Turns on the input block object built in OnRegistered; DisableInputBlock,
        /// FadeInBackground and CloseAllPopup are the paths that turn it off again.
        /// </summary>
        public class EnableInputBlock : MessageBase
        {
        }

        public class DisableInputBlock : MessageBase
        {
        }

        /// <summary>
        /// Entries pushed here form the popups stack that CloseAllPopup walks and GetCurrentPopup
        /// reads; nothing checks for duplicates, so the same popup can be pushed twice.
        /// </summary>
        public class PushPopup : MessageBase
        {
            public IPopup Popup;
        }

        /// <summary>
        /// Removes only the top entry, and only when it is null or this exact popup; a popup lying
        /// deeper in the stack stays where it is.
        /// </summary>
        public class PopPopup : MessageBase
        {
            public IPopup Popup;
        }

        public partial class DestroyModalInstanceMessage : MessageBase
        {
        }

        public class CloseAllPopup : MessageBase
        {
            /// <summary>
            /// When false, popups whose IsSytemPopup is set survive the close and are rebuilt under
            /// the common layer afterwards.
            /// </summary>
            public bool IncludeSystemPopup;
        }

        /// <summary>
        /// Which of Title, ConfirmText and CancelText are empty decides the ConfirmCancelPopup
        /// Initialize overload its handler calls.
        /// </summary>
        public class OpenDialogueMessage : MessageBase
        {
            public string Title;
            public string Description;
            public string ConfirmText = null;
            public string CancelText = null;
            public Action OnConfirmAction = null;
            public Action OnCancelAction = null;
            public FrameColor Color;
            /// <summary>
            /// Reaches the popup only when CancelText is non-empty, since just the two
            /// cancel-capable overloads take it; OnCancelAction follows the same rule.
            /// </summary>
            public bool UseBackgroundClose = false;
            /// <summary>
            /// Copied onto the popup one update after it is created; it lets the dialogue outlive
            /// CloseAllPopup when IncludeSystemPopup is false.
            /// </summary>
            public bool IsSystemPopup = false;
        }

        public class SetBlockQualityOptionControl : MessageBase
        {
            /// <summary>
            /// Stored by the handler and handed to each OptionPopup opened afterwards, so it must
            /// be sent before the option menu opens.
            /// </summary>
            public bool Value;
        }

        public class ShowErrorPopupMessage : MessageBase
        {
            /// <summary>
            /// Prefix joined straight onto FailReason to form the localization key, so it needs its
            /// own trailing separator, as in "Text/Coupon/".
            /// </summary>
            public string LocalizePath;
            /// <summary>
            /// Also the text shown when the joined key translates to an empty result.
            /// </summary>
            public string FailReason;
        }

        public class OpenCampaignStartMessage : MessageBase
        {
            public int StageID;
        }

        public class OpenMissionStartMessage : MessageBase
        {
            public string TitleKey;
            public string DescKey;
            public int PageNum;
            public int StageID;
            public int StageNum;
            public string Leader;
            public Action OnClose = null;
            public Action OnConfirm = null;
        }

        public class OpenOperationStartMessage : MessageBase
        {
            public int StageID;
            public Action OnClose = null;
            public Action OnConfirm = null;
            /// <summary>
            /// When false the StageStartPopup is still instantiated, initialized and recorded on
            /// the modal stacks, but Open is not called.
            /// </summary>
            public bool IsPresentationOn = true;
        }

        public class OpenEventModeStartMessage : MessageBase
        {
            public int StageID;
            public bool UseEntranceTicket;
            public Action OnClose = null;
            public Action OnConfirm = null;
        }

        public class OpenOptionMenu : MessageBase
        {
            public bool IsDuel;
        }

        public class OpenTestMenu : MessageBase
        {
        }

        public class OpenDeckDetailViewPopup : MessageBase
        {
            public DeckType DeckType;
            /// <summary>
            /// When null the handler takes the current deck of DeckType from the deck module, and
            /// only then may the deck be offered for selection.
            /// </summary>
            public DeckInfo DeckInfo = null;
            public bool DeckSelectable = true;
        }

        public class OpenAboutCharacter : MessageBase
        {
            public string CardName;
            public bool HideSpeechBubble;
            public UnityEngine.Events.UnityAction OnCloseAction;
            /// <summary>
            /// Lets a second AboutCharacter open while one is already shown; without it a repeat
            /// request is dropped.
            /// </summary>
            public bool IsRelativeCardPopup;
        }

        public class CloseAboutCharacter : MessageBase
        {
        }

        public class OpenRatingMessage : MessageBase
        {
        }

        public class OpenDetailCardPopup : MessageBase
        {
            public EvtaRel.Data.CardData CardData;
            /// <summary>
            /// Compared with the player's own card row: on a match that row initializes the popup,
            /// otherwise CardData with this level does.
            /// </summary>
            public int Level;
            public bool SetupUpgrade;
            /// <summary>
            /// Lets another DetailCardPopup stack on one that is already open.
            /// </summary>
            public bool IsRelativeCardPopup;
            public Vector3 StartPosition;
        }

        public class OpenCardLevelUpPopup : MessageBase
        {
            public CardElement CardElement;
        }

        public class OpenChallengeRewardsPopup : MessageBase
        {
            public ChallengeRewardsPopup.PopupData PopupData;
        }

        public class OpenRankingArenaRewardsPopup : MessageBase
        {
            public RankingArenaRewardsPopup.PopupData PopupData;
        }

        public class OpenLabArenaRewardsPopup : MessageBase
        {
            /// <summary>
            /// Reuses the ranking arena data type, and its handler instantiates the same popup
            /// class, so a lab and a ranking reward popup cannot be open together.
            /// </summary>
            public RankingArenaRewardsPopup.PopupData PopupData;
        }

        public class OpenDeckEditorDetailCardPopup : MessageBase
        {
            public CardElement CardElement;
            public Vector3 StartPosition;
        }

        public class OpenServerListPopupMessage : MessageBase
        {
            public class ServerData
            {
                public string ServerName;
                public string GameServer;
                public int Id;
            }

            public string SelectedServerName;
            public List<ServerData> ServerList;
        }

        public class OpenLeaderSelectPopup : MessageBase
        {
            public DeckType DeckType;
            public string CurrentLeaderName;
            public List<LeaderData> LeaderDataList;
        }

        public class OpenMailBoxPopup : MessageBase
        {
        }

        public class OpenMailRewardCall : MessageBase
        {
            public string RewardKey { get; set; }
            public List<MailRewardData> RewardDataList { get; set; }
            /// <summary>
            /// When true the call is queued without starting a reward presentation, so its popup
            /// can open on the next update where no presentation is flagged.
            /// </summary>
            public bool IsSkipPresentation { get; set; } = false;
        }

        public class OpenLevelUpPopupCall : MessageBase
        {
            public int Level;
            public LevelUnlockContentData UnlockContents = null;
            public Action OnClickClose = null;
            /// <summary>
            /// Parents the level-up popup to the topmost layer instead of the common one, which
            /// also makes SetBackgroundOrder place the dim there.
            /// </summary>
            public bool UseTopmostLayer = false;
        }

        public class OpenAcquirableStagePopupCall : MessageBase
        {
            public readonly string CardName;

            /// <summary>
            /// Set only through this constructor, so every call carries the card name given at
            /// creation.
            /// </summary>
            public OpenAcquirableStagePopupCall(string cardName)
            {
                CardName = cardName;
            }
        }

        public class OpenDecomposeNoticePopupCall : MessageBase
        {
            public Timestamp EndTime;
            public List<CardInfo> ChangedCardInfoList;
        }

        public class OpenCardChangeLogPopupCall : MessageBase
        {
            public CardData BeforeCardData;
            public CardData AfterCardData;
            public int Level;
            public int Count;
        }

        public class OpenDecomposePopupCall : MessageBase
        {
            public CardName CardName;
            public int Level;
            public string PowderType;
            public int PowderCount;
            public int Gold;
            public int GrindCount;
        }

        public class OpenSelectDecomposePopup : MessageBase
        {
            public CardName CardName;
            public int Level;
            public int CardCount;
        }

        public class OpenCardFilterPopup : MessageBase
        {
            public FilterData FilterData;
        }

        public class OpenAttendanceCheckPopup : MessageBase
        {
            public bool IsMonthRewardReceive = false;
            public bool IsWeekRewardReceive = false;
            public bool IsWeekPeriod = false;
        }

        public class OpenAttendanceRewardPopup : MessageBase
        {
            public int Index { get; set; }
            public List<MailRewardData> Rewards { get; set; }
        }

        // 친구
        public class OpenFriendPopup : MessageBase
        {
        }

        public class OpenFriendSearchPopup : MessageBase
        {
        }

        public class OpenFriendRequestPopup : MessageBase
        {
        }

        public class OpenPointsinHoldingPopup : MessageBase
        {
        }

        public class OpenSelectLanguagePopup : MessageBase
        {
        }

        public class OpenInputCouponPopup : MessageBase
        {
        }

        public class OpenDeckSelectPopup : MessageBase
        {
            public Action OnClickSelect = null;
            public Action OnClickCancel = null;
        }

        public class OpenRewardInfoPopup : MessageBase
        {
            public string RewardName;
            public Vector3 Position;
        }

        public class OpenLeaderInfoPopup : MessageBase
        {
            public LeaderData LeaderData;
            public Vector3 Position;
        }

        public class OpenAlertGoalPopup : MessageBase
        {
            public ClearGoalData ClearGoalData;
        }

        public class OpenCongraturationsPopup : MessageBase
        {
            public CongratulationsPopup.CongraturationType Type;
            public string Tier;
            public Action OnClickReward;
        }

        public class OpenWaitingLinePopup : MessageBase
        {
            public int Clients;
            public int RemainSecs;
        }

        public class OpenDuelRequestPopup : MessageBase
        {
            public long UserID;
        }

        public class OpenLiveNoticePopup : MessageBase
        {
            public string NoticeMessage;
        }

        public class OpenArenaTierUpRewardPopup : MessageBase
        {
            public string MyTier;
        }

        #region InfinityMode
        public class OpenInfinityRewardPopup : MessageBase
        {
            public int StageId;
            public Action Callback;
        }

        public class CloseInfinityRewardPopup : MessageBase
        {
        }

        public class OpenInfinityTotalRewardPopup : MessageBase
        {
            public int StageId;
            public List<ProductData> RewardList;
        }

        public class OpenInstantCompleteResultPopup : MessageBase
        {
            public int StageID;
            /// <summary>
            /// One inner sequence per reward group; the list goes to the popup unchanged, whether a
            /// new popup is made or an open one is re-initialized.
            /// </summary>
            public List<IEnumerable<MailRewardData>> RewardList;
        }

        public class OpenOpponentDeckDetailViewPopup : MessageBase
        {
            public string UserName;
            public int UserLevel;
            public DeckType DeckType;
            public DeckInfo DeckInfo = null;
        }
        #endregion

        public partial class OpenDeckSelectDropdownPopup : MessageBase
        {
            /// <summary>
            /// Passed, together with useButton and the message's Rect, to the dropdown, which opens
            /// without dimming the background.
            /// </summary>
            public Vector3 startPosition;
            public bool useButton;
        }

        public class OpenDeckSelectDetailPopup : MessageBase
        {
        }

        public class OpenChangeDeckNamePopup : MessageBase
        {
            public string DeckName;
            /// <summary>
            /// Defaults to -1 when no deck index is given and is forwarded unchanged to
            /// ChangeDeckNamePopup.Initialize.
            /// </summary>
            public int Index = -1;
        }

        public class OpenStageTicketPurchasePopup : MessageBase
        {
            public int StageID;
            public EvtaRel.MoneyType MoneyType;
            public int Price;
        }

        public class OpenCardPurchasePopup : MessageBase
        {
            public string CardName;
        }

        public class OpenYoutubePlayerPopup : MessageBase
        {
            public string Name;
            public bool UseFadeIn = true;
            public bool UseFadeOut = true;
            public Action OnPreComplete = null;
            public Action OnComplete = null;
        }

        public class CloseYoutubePlayerPopup : MessageBase
        {
        }

        public class OpenVideoHubPopup : MessageBase
        {
        }

        public class OpenCardSortPopup : MessageBase
        {
            public SortType Current;
            public List<SortType> List;
            public Vector3 Position;
        }

        public class OpenCardAddToDeckPopup : MessageBase
        {
            public CardElement CardElement;
        }

        public class OpenCautionEntryPopup : MessageBase
        {
            public string Description;
            public Action OnCancel;
            public Action OnStart;
        }

        public class OpenLabArenaRankPopup : MessageBase
        {
            /// <summary>
            /// Left null when no end time is set; forwarded unchanged to LabArenaRankPopup.
            /// </summary>
            public Timestamp? EndTime = null;
            public List<ArenaScrollData> MyRankList;
            public List<ArenaScrollData> Top100RankList;
        }

        // --------------------------------------------------------------

        private static readonly float DIM_ALPHA = 1f;
        /// <summary>
        /// Seconds taken by both background fades; DIM_ALPHA, the alpha faded in to, is 1, so a
        /// fully dimmed background is fully opaque in its own color.
        /// </summary>
        private static readonly float FADE_DURATION = 0.3f;
        private static readonly int SORTING_ORDER = 998;                    // 플로우팝업 Sorting Order(999) 아랬에 표시되어야 함.

        /// <summary>
        /// Parallel to modalInstances: entry i holds whether modal i was opened with
        /// hasFadeAnimation. The fade helpers read only the top flag, never the lower ones.
        /// </summary>
        private Stack<bool> instances = new Stack<bool>();                  // 모달 인스턴스들. Pop 할때마다 배경 포커싱 반영. (mostindex option)
        /// <summary>
        /// Entries expose IsAlive and Target; Instantiate and CloseAllPopup discard entries that
        /// are no longer alive, each together with its fade flag.
        /// </summary>
        private Stack<IxmeZa.WeakReference<GameObject>> modalInstances = new Stack<IxmeZa.WeakReference<GameObject>>();
        /// <summary>
        /// Filled only by PushPopup messages, not by Instantiate, so its contents can differ from
        /// the two modal stacks.
        /// </summary>
        private Stack<IPopup> popups = new Stack<IPopup>();
        /// <summary>
        /// Common-layer children hidden by ChangeCanvasMode for overlay mode; they are re-shown and
        /// forgotten on the switch back to camera mode.
        /// </summary>
        private List<GameObject> cachedPopups = new List<GameObject>();
        /// <summary>
        /// The NotchSupport object under the canvas; both layers, the background and the input
        /// block are created as its children.
        /// </summary>
        private Transform root;
        private Canvas canvas;
        /// <summary>
        /// Shared dim image; SetBackgroundOrder moves it between root and the layers so it sits
        /// just under the newest popup.
        /// </summary>
        private UnityEngine.UI.Image backgroundImage;
        private RaycastTarget inputBlockRaycast;                            // 팝업 겹침 방지 인풋 블락
        /// <summary>
        /// Set by SetBlockQualityOptionControl and passed to each OptionPopup when it opens.
        /// </summary>
        private bool blockQualityOptionControl;

        // 리와드 팝업 대기열
        private Queue<OpenMailRewardCall> rewardQueue = new Queue<OpenMailRewardCall>();
        // 연출이 끝나기 까지 대기
        private bool isPlayingPresentation = false;

        /// <summary>
        /// Scene objects are not built here; OnRegistered creates them.
        /// </summary>
        public ModalModule()
        {
        }

        #region Message Handler

        /// <summary>
        /// InputBlock is created after both layers under root, so while enabled it lies over every
        /// popup placed in them.
        /// </summary>
        [Handler]
        private void OnHandler(EnableInputBlock msg)
        {
            inputBlockRaycast.enabled = true;
        }

        /// <summary>
        /// FadeInBackground and CloseAllPopup also switch the block off, so a block enabled by
        /// message can end before this arrives.
        /// </summary>
        [Handler]
        private void OnHandler(DisableInputBlock msg)
        {
            inputBlockRaycast.enabled = false;
        }

        [Handler]
        private void OnHandler(PushPopup msg)
        {
            popups.Push(msg.Popup);
        }

        [Handler]
        private void OnHandler(PopPopup msg)
        {
            // An empty stack makes the message do nothing.
            if (popups.Count == 0)
                return;

            var top = popups.Peek();

            // A null top is removed too, clearing a stale entry even when it is not the popup
            // named in the message.
            if (top == null || (top == msg.Popup))
                popups.Pop();
        }

        [Handler]
        private void OnHandle(DestroyModalInstanceMessage msg)
        {
            // Only objects whose parent is one of the two layers are handled; anything else,
            // including a child nested inside a popup, is left alone.
            if (msg.Target == null)
                return;

            // ModalModule을 통해 Instantiate된 인스턴스만 Destroy!
            if (msg.Target.transform.parent == commonLayer.transform || msg.Target.transform.parent == topmostLayer.transform)
            {
                // Detaching first also takes the target out of its layer's child count, which
                // SetBackgroundOrder and the emptiness check below rely on.
                msg.Target.transform.SetParent(null); // Destroy 하기 전에 먼저 부모를 날려버리면 OnHierarchyChanged가 곧바로 호출됨으로 

                // Re-seats the background under the newest remaining popup; when both layers are
                // now empty it leaves the background under root, so it cannot keep a layer's child
                // count above zero.
                SetBackgroundOrder();

                // Entries are popped only when the target is the top modal; a target lower down
                // keeps its entries until CloseAllPopup clears them or Instantiate discards them
                // once they reach the top, dead or inactive.
                if (modalInstances.Count > 0 && modalInstances.Peek().Target == msg.Target)
                {
                    if (instances.Count > 0)
                        instances.Pop();

                    modalInstances.Pop();
                }

                // With both layers empty the stacks should be empty too; any leftover entries are
                // logged and cleared so later fades read an empty stack.
                if (commonLayer.transform.childCount == 0 && topmostLayer.transform.childCount == 0)
                {
                    if (modalInstances.Count > 0 || instances.Count > 0)
                    {
                        Debug.LogWarning("실제 모달과 로직 모달 수가 일치 하지 않습니다. 강제로 스택을 초기화합니다.");
                        modalInstances.Clear();
                        instances.Clear();
                    }
                }

                // Runs after the pops, so FadeOutBackground reads the flag of the modal now on
                // top: if that one was opened with a fade the dim stays, otherwise it fades out
                // over FADE_DURATION and then deactivates.
                FadeOutBackground();
                UnityEngine.Object.Destroy(msg.Target);
            }
        }

        [Handler]
        private void OnHandler(CloseAllPopup msg)
        {
            // Pulls the background out of the layers first, so clearing their children below does
            // not take it with them.
            backgroundImage.transform.SetParent(root);

            // Kept system popups are gathered here top-first, with their fade flags and objects,
            // then pushed back in reverse so their original stacking order returns.
            var tempPopups = new List<IPopup>();
            var tempInstances = new List<bool>();
            var tempModalInstances = new List<GameObject>();

            while (popups.Count > 0)
            {
                var popup = popups.Pop();

                if (popup == null)
                    continue;

                // Unity's overloaded equality treats a destroyed popup object as null, so entries
                // for destroyed popups are skipped as well.
                if ((popup is UnityEngine.Object) && (((UnityEngine.Object)popup) == null))
                    continue;

                // Example: stack top to bottom A (normal), S (system) with IncludeSystemPopup
                // false; A is quick-closed and S is kept, then rebuilt under the common layer.
                if (msg.IncludeSystemPopup || !popup.IsSytemPopup)
                {
                    popup.QuickClose();
                }
                else
                {
                    // Drops the modal entries above the kept popup's object, and dead ones,
                    // popping a fade flag with each so the two stacks stay aligned and the
                    // matching entry comes to the top.
                    while (modalInstances.Count > 0 && (popup.GameObject != modalInstances.Peek().Target || !modalInstances.Peek().IsAlive))
                    {
                        if (instances.Count > 0)
                            instances.Pop();

                        modalInstances.Pop();
                    }

                    // No matching modal entry is left, so this popup is not stashed and stays in
                    // its layer when the layers are cleared below.
                    if (modalInstances.Count == 0)
                        continue;

                    var modalObject = modalInstances.Pop();

                    if (!modalObject.IsAlive)
                        continue;

                    // Short-circuits when the flag stack is empty, taking false as the fade flag
                    // instead of popping.
                    var hasFade = instances.Count > 0 && instances.Pop();

                    tempPopups.Add(popup);
                    tempInstances.Add(hasFade);
                    // Detaching to the scene root while keeping world position takes the object
                    // out of the layers before they are cleared.
                    modalObject.Target.transform.SetParent(null, true);
                    tempModalInstances.Add(modalObject.Target);
                }
            }

            // Everything that was not stashed is dropped from all three stacks, including the
            // quick-closed popups.
            popups.Clear();
            instances.Clear();
            modalInstances.Clear();

            commonLayer.transform.ClearChildren();
            commonLayer.transform.DetachChildren(); // 꺼진 오브젝트가 커밋되지 않아 레이어에 남아있는 문제 해결
            topmostLayer.transform.ClearChildren();
            topmostLayer.transform.DetachChildren(); // 꺼진 오브젝트가 커밋되지 않아 레이어에 남아있는 문제 해결

            // Iterating from the end pushes the bottom-most kept popup first, restoring the
            // original order on the stack.
            for (int i = tempPopups.Count - 1; i >= 0; --i)
            {
                if (tempPopups[i] == null)
                    continue;

                popups.Push(tempPopups[i]);
            }

            // Kept modals all return under the common layer, including any that sat on the topmost
            // layer, and are reactivated with their stored fade flags.
            for (int i = tempModalInstances.Count - 1; i >= 0; --i)
            {
                if (tempModalInstances[i] == null)
                    continue;

                instances.Push(tempInstances[i]);
                tempModalInstances[i].transform.SetParent(commonLayer.transform, true);
                modalInstances.Push(new IxmeZa.WeakReference<GameObject>(tempModalInstances[i]));
                tempModalInstances[i].SetActive(true);
            }

            // Places the background under the last kept modal; input blocking is then switched
            // off, and the background is hidden when no popup remains on the stack.
            SetBackgroundOrder();
            inputBlockRaycast.enabled = false;

            if (popups.Count == 0)
                backgroundImage.SetActive(false);
        }

        #endregion

        /// <summary>
        /// Builds the canvas, the two layers, the background and the input block used by the open
        /// and close paths, then starts the mail reward loop.
        /// </summary>
        public override void OnRegistered()
        {
            GameObject go = new GameObject("ModalCanvas");
            go.layer = LayerMask.NameToLayer("UI");
            // The canvas survives scene loads, so open popups and the reward loop's layer stay in
            // place across scenes.
            UnityEngine.Object.DontDestroyOnLoad(go);

            canvas = go.AddComponent<Canvas>();
            // Camera mode needs a worldCamera, which UpdateCanvasCamera assigns right after;
            // ChangeCanvasMode can switch the mode later.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.sortingOrder = SORTING_ORDER;

            UpdateCanvasCamera();

            var canvasScaler = go.AddComponent<CanvasScaler>();
            // Scales against ScreenEx.DEFAULT_SCREEN_SIZE, and Expand grows the canvas so the
            // whole reference area stays visible at any aspect ratio.
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.referenceResolution = ScreenEx.DEFAULT_SCREEN_SIZE;
            canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

            go.AddComponent<GraphicRaycaster>();

            GameObject notchSupport = new GameObject("NotchSupport");
            notchSupport.transform.SetParent(go.transform, false);
            notchSupport.AddComponent<NotchSupport>();

            root = notchSupport.transform;

            // The common layer is stretched to full size before cloning, so the topmost layer,
            // background and input block copies share the same full-size RectTransform.
            commonLayer = new GameObject("CommonLayer");
            commonLayer.transform.SetParent(root);
            var rt = commonLayer.GetOrAddComponent<RectTransform>();
            rt.localPosition = Vector3.zero;
            rt.localRotation = Quaternion.identity;
            rt.localScale = Vector3.one;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;

            // Instantiated after the common layer, the topmost layer is a later sibling and so
            // draws above it.
            topmostLayer = UnityEngine.Object.Instantiate(commonLayer, root);
            topmostLayer.name = "TopmostLayer";

            GameObject backgroundObj = UnityEngine.Object.Instantiate(commonLayer, root);
            backgroundObj.name = "Background";
            backgroundImage = backgroundObj.AddComponent<UnityEngine.UI.Image>();
            backgroundImage.color = new UnityEngine.Color(0.19f, 0.3f, 0.35f);
            backgroundImage.material = BundleResources.Load<Material>("Materials/UI_Multiply");
            // The dim image takes no raycasts, so it does not stop clicks by itself; blocking is
            // left to the input block.
            backgroundImage.raycastTarget = false;
            backgroundImage.SetActive(false);
            // These offsets push the image 200 units past each side and 300 units past the top and
            // bottom of its parent's rect.
            backgroundImage.rectTransform.offsetMax = new Vector2(200, 300);
            backgroundImage.rectTransform.offsetMin = new Vector2(-200, -300);

            GameObject inputBlockObject = UnityEngine.Object.Instantiate(commonLayer, root);
            inputBlockObject.name = "InputBlock";
            inputBlockRaycast = inputBlockObject.AddComponent<RaycastTarget>();
            // Starts disabled; only EnableInputBlock turns it on.
            inputBlockRaycast.enabled = false;

            // 리와드 호출
            Chore.Execute(AwaitMailReward());
        }

        /// <summary>
        /// Moves the background to sit directly beneath the newest popup of the topmost layer, or
        /// of the common layer when the topmost one is empty; with both empty it stays under root.
        /// </summary>
        private void SetBackgroundOrder()
        {
            if (backgroundImage == null)
                return;

            // Re-parenting to root first keeps the background out of the child scan below, so the
            // last child found is a real popup.
            backgroundImage.transform.SetParent(root);

            Transform parentTransform;

            if (topmostLayer.transform.childCount > 0)
                parentTransform = topmostLayer.transform;
            else if (commonLayer.transform.childCount > 0)
                parentTransform = commonLayer.transform;
            else
                return;

            Transform latestPopupTransform = null;

            // The loop stops at the first non-null child from the end, which is the last child.
            for (int i = parentTransform.childCount - 1; i >= 0; --i)
            {
                latestPopupTransform = parentTransform.GetChild(i);

                if (latestPopupTransform != null)
                    break;
            }

            // SetParent appends the background as last sibling, and moving the newest popup after
            // it leaves the background exactly one place below that popup.
            backgroundImage.transform.SetParent(parentTransform);

            if (latestPopupTransform != null)
                latestPopupTransform.SetAsLastSibling();
        }

        /// <summary>
        /// Fades the dim in only when no modal is recorded or the top one was opened without a
        /// fade; Instantiate calls it before pushing the new entry. Example: opening fading A with
        /// empty stacks fades from 0 to DIM_ALPHA over 0.3 s; opening fading B over A finds true on
        /// top and leaves the dim as it is.
        /// </summary>
        private void FadeInBackground()
        {
            if (instances.Count == 0 || !instances.Peek())
            {
                if (backgroundImage != null)
                {
                    backgroundImage.SetActive(true);
                    backgroundImage.color.OverrideAlpha(0f);
                    Tweener tween = backgroundImage.DOFade(DIM_ALPHA, FADE_DURATION);
                    // The tween is registered in ActiveTweenPool under the image's hash code, the
                    // same key the fade out uses.
                    ActiveTweenPool.Instance.Add(backgroundImage.GetHashCode(), tween);
                }

                if (inputBlockRaycast != null)
                {
                    // Showing the dim also switches the input block off.
                    inputBlockRaycast.enabled = false;
                }
            }
        }

        /// <summary>
        /// Skipped when the background is already inactive; otherwise gated on the top fade flag
        /// just like the fade in, and the image is deactivated only once its tween completes.
        /// </summary>
        private void FadeOutBackground()
        {
            if (backgroundImage != null && backgroundImage.gameObject.activeInHierarchy)
            {
                if (instances.Count == 0 || !instances.Peek()) // 팝업이 남아있을 경우 페이드를 하면안됨.
                {
                    backgroundImage.color.OverrideAlpha(DIM_ALPHA);
                    Tweener tween = backgroundImage.DOFade(0, FADE_DURATION);
                    tween.OnComplete(() =>
                    {
                        // The null check covers the image being destroyed before the tween
                        // finishes.
                        if (backgroundImage != null)
                            backgroundImage.SetActive(false);
                    });
                    ActiveTweenPool.Instance.Add(backgroundImage.GetHashCode(), tween);
                }
            }
        }

        /// <summary>
        /// Looks only at direct children of the topmost and then the common layer, and at
        /// components on those children themselves, not on their descendants.
        /// </summary>
        private bool Contains<T>() where T : UnityEngine.Object
        {
            Transform[] layers = { topmostLayer.transform, commonLayer.transform };

            foreach (var layer in layers)
            {
                for (int i = 0; i < layer.childCount; i++)
                {
                    var child = layer.GetChild(i);
                    var popup = child.GetComponent<T>();

                    if (popup != null)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same search order as Contains; returns the first match by layer and then child index, or
        /// null when none is found.
        /// </summary>
        private T GetPopup<T>() where T : UnityEngine.Object
        {
            Transform[] layers = { topmostLayer.transform, commonLayer.transform };

            foreach (var layer in layers)
            {
                for (int i = 0; i < layer.childCount; i++)
                {
                    var child = layer.GetChild(i);
                    var popup = child.GetComponent<T>();

                    if (popup != null)
                        return popup;
                }
            }

            return null;
        }

        #region Instantiate Method
        /// <summary>
        /// Every handler that opens a modal goes through here. Order matters: the stacks are
        /// aligned and cleaned first, the fade reads the previous top flag before the new one is
        /// pushed, and SetBackgroundOrder runs after the new object exists so the background lands
        /// just under it.
        /// </summary>
        private T Instantiate<T>(string prefabName, Transform parent, bool hasFadeAnimation = true, bool fromBundle = true) where T : Component
        {
            // Trims whichever stack is longer so both have the same count, e.g. three modal
            // entries and two flags become two and two.
            while (modalInstances.Count > instances.Count)
                modalInstances.Pop();

            while (instances.Count > modalInstances.Count)
                instances.Pop();

            // Then drops top entries whose object is gone or inactive in the hierarchy, with their
            // flags, so the top flag belongs to a live, active modal.
            while (modalInstances.Count > 0 && (!modalInstances.Peek().IsAlive || !modalInstances.Peek().Target.activeInHierarchy))
            {
                modalInstances.Pop();
                instances.Pop();
            }

            if (hasFadeAnimation)
                FadeInBackground();

            // fromBundle false loads the prefab from Resources instead of BundleResources.
            var prefab = fromBundle ? BundleResources.Load<T>(prefabName) : Resources.Load<T>(prefabName);
            var modalObject = UnityEngine.Object.Instantiate(prefab, parent);

            instances.Push(hasFadeAnimation);
            modalInstances.Push(new IxmeZa.WeakReference<GameObject>(modalObject.gameObject));
            SetBackgroundOrder();
            return modalObject;
        }
        #endregion

        /// <summary>
        /// Overlay mode hides every common-layer child and remembers it; camera mode re-shows the
        /// remembered ones that still exist and forgets them. Other modes only change the render
        /// mode, and the topmost layer is never touched.
        /// </summary>
        public void ChangeCanvasMode(RenderMode renderMode)
        {
            canvas.renderMode = renderMode;

            switch (renderMode)
            {
                case RenderMode.ScreenSpaceOverlay:
                    cachedPopups.Clear();

                    for (int i = 0; i < commonLayer.transform.childCount; ++i)
                    {
                        Transform child = commonLayer.transform.GetChild(i);
                        child.SetActive(false);
                        cachedPopups.Add(child.gameObject);
                    }
                    break;

                case RenderMode.ScreenSpaceCamera:
                    foreach (GameObject cachedPopup in cachedPopups)
                    {
                        if (cachedPopup != null)
                            cachedPopup.SetActive(true);
                    }

                    cachedPopups.Clear();
                    break;
            }
        }

        /// <summary>
        /// Camera.main is the default, but any camera on the UI layer overrides it; with several,
        /// the last one in Camera.allCameras wins.
        /// </summary>
        public void UpdateCanvasCamera()
        {
            canvas.worldCamera = Camera.main;

            foreach (var camera in Camera.allCameras)
            {
                if (camera.gameObject.layer == LayerMask.NameToLayer("UI"))
                    canvas.worldCamera = camera;
            }
        }

        /// <summary>
        /// Discards null entries from the top until a non-null popup is found; an empty stack
        /// yields null.
        /// </summary>
        public IPopup GetCurrentPopup()
        {
            IPopup popup = null;

            while(popups.Count > 0)
            {
                popup = popups.Peek();

                if (popup != null)
                    return popup;

                popups.Pop();
            }

            return popup;
        }

        #region Open Popup

        /// <summary>
        /// Loaded from Resources with the default background fade. No confirm and no cancel text
        /// uses the description only; no cancel and no title adds the confirm text; no cancel adds
        /// title and confirm; no title adds both buttons, the cancel action and background close;
        /// otherwise everything is passed.
        /// </summary>
        [Handler]
        private IEnumerator OnHandle(OpenDialogueMessage msg)
        {
            var popup = Instantiate<ConfirmCancelPopup>("Prefabs/UI/ConfirmCancelPopup", commonLayer.transform, fromBundle: false);
            if (msg.ConfirmText.IsNullOrEmpty() && msg.CancelText.IsNullOrEmpty())
                popup.Initialize(msg.Description, msg.OnConfirmAction, msg.Color);
            else if (msg.CancelText.IsNullOrEmpty() && msg.Title.IsNullOrEmpty())
                popup.Initialize(msg.Description, msg.ConfirmText, msg.OnConfirmAction, msg.Color);
            else if (msg.CancelText.IsNullOrEmpty())
                popup.Initialize(msg.Title, msg.Description, msg.ConfirmText, msg.OnConfirmAction, msg.Color);
            else if (msg.Title.IsNullOrEmpty())
                popup.Initialize(msg.Description, msg.ConfirmText, msg.CancelText, msg.OnConfirmAction, msg.OnCancelAction, msg.Color, msg.UseBackgroundClose);
            else
                popup.Initialize(msg.Title, msg.Description, msg.ConfirmText, msg.CancelText, msg.OnConfirmAction, msg.OnCancelAction, msg.Color, msg.UseBackgroundClose);
            // One update passes before the system flag is set and Open is called; the null check
            // catches the popup being destroyed during that update.
            yield return WaitFor.Update();

            if (popup != null)
            {
                popup.IsSytemPopup = msg.IsSystemPopup;
                popup.Open();
            }
        }

        [Handler]
        private void OnHandle(SetBlockQualityOptionControl msg)
        {
            blockQualityOptionControl = msg.Value;
        }

        [Handler]
        private void OnHandle(ShowErrorPopupMessage msg)
        {
            // Example: LocalizePath "Text/Coupon/" and FailReason "X" look up "Text/Coupon/X"; an
            // empty translation falls back to showing "X" itself.
            var failReasonDescription = LocalizationDataRepository.TranslateText(msg.LocalizePath + msg.FailReason);
            // With no title and no cancel text, the dialogue takes the description-plus-confirm
            // layout.
            new OpenDialogueMessage()
            {
                Description = !failReasonDescription.IsNullOrEmpty() ? failReasonDescription : msg.FailReason,
                ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                Color = FrameColor.GrayBlue
            }.Dispatch();
        }

        [Handler]
        private void OnHandle(OpenCampaignStartMessage msg)
        {
            // All four stage start handlers share one popup class, so an open one from any mode
            // blocks them all; they open without dimming.
            if (Contains<StageStartPopup>())
                return;

            var popup = Instantiate<StageStartPopup>("Prefabs/UI/StageStartPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.InitForCampaign(msg.StageID);
            popup.Open();
        }

        [Handler]
        private void OnHandle(OpenMissionStartMessage msg)
        {
            if (Contains<StageStartPopup>())
                return;

            var popup = Instantiate<StageStartPopup>("Prefabs/UI/StageStartPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.InitForMission(msg.TitleKey, msg.DescKey, msg.PageNum, msg.StageID, msg.StageNum, msg.Leader, msg.OnClose, msg.OnConfirm);
            popup.Open();
        }

        [Handler]
        private void OnHandle(OpenOperationStartMessage msg)
        {
            if (Contains<StageStartPopup>())
                return;

            var popup = Instantiate<StageStartPopup>("Prefabs/UI/StageStartPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.InitForOperation(msg.StageID, msg.OnClose, msg.OnConfirm);

            // The popup stays instantiated and recorded on the modal stacks even when it is not
            // opened.
            if (msg.IsPresentationOn)
                popup.Open();
        }

        [Handler]
        private void OnHandle(OpenEventModeStartMessage msg)
        {
            if (Contains<StageStartPopup>())
                return;

            var popup = Instantiate<StageStartPopup>("Prefabs/UI/StageStartPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.InitForEventMode(msg.StageID,  msg.UseEntranceTicket, msg.OnClose, msg.OnConfirm);
            popup.Open();
        }

        [Handler]
        private void OnHandle(OpenOptionMenu msg)
        {
            if (Contains<OptionPopup>())
                return;

            var popup = Instantiate<OptionPopup>("Prefabs/UI/OptionPopup", commonLayer.transform);
            // The rename gives the instance the plain prefab name instead of the clone suffix
            // Unity appends.
            popup.name = "OptionPopup";
            popup.Initialize(msg.IsDuel, blockQualityOptionControl);
        }

        [Handler]
        private void OnHandle(OpenTestMenu msg)
        {
            if (Contains<TestMenuPopup>())
                return;

            var popup = Instantiate<TestMenuPopup>("Prefabs/UI/TestMenuPopup", commonLayer.transform);
            popup.name = "TestMenuPopup";
            popup.Initialize();
        }

        [Handler]
        private void OnHandle(OpenDeckDetailViewPopup msg)
        {
            if (Contains<DeckDetailViewPopup>())
                return;

            var deckModule = GameSystem.FindModule<DeckModule>();
            var mvstateModule = GameSystem.FindModule<MVStateModule>();
            // An explicit DeckInfo wins; otherwise the current deck of the requested type is used.
            var deckInfo = msg.DeckInfo ?? deckModule.GetDeckInfo(msg.DeckType);

            var popup = Instantiate<DeckDetailViewPopup>("Prefabs/UI/DeckDetailViewPopup", commonLayer.transform, false);
            // Selection is offered only for the module's own deck and outside the
            // ContentsDeckEditor state; the last argument flags the DeckEditor state. The
            // positional false opens it without a dim.
            popup.Initialize(deckInfo, msg.DeckSelectable && msg.DeckInfo == null && mvstateModule.CurrentState != MVStateModule.State.ContentsDeckEditor, mvstateModule.CurrentState == MVStateModule.State.DeckEditor);
        }

        [Handler]
        private void OnHandle(OpenAboutCharacter msg)
        {
            if (Contains<AboutCharacter>() && !msg.IsRelativeCardPopup)
                return;

            var popup = Instantiate<AboutCharacter>("Prefabs/Cutscene/AboutCharacter", commonLayer.transform);
            popup.Initialize(msg.CardName, msg.HideSpeechBubble, msg.IsRelativeCardPopup, msg.OnCloseAction);
        }

        [Handler]
        private void OnHandle(CloseAboutCharacter msg)
        {
            if (!Contains<AboutCharacter>())
                return;
            // Closes the first AboutCharacter found, topmost layer first, even when several are
            // stacked.
            var popup = GetPopup<AboutCharacter>();
            popup.Close();
        }

        [Handler]
        private void OnHandle(OpenRatingMessage msg)
        {
        }

        [Handler]
        private void OnHandle(OpenDetailCardPopup msg)
        {
            if (Contains<DetailCardPopup>() && !msg.IsRelativeCardPopup)
                return;

            // A DeckEditorDetailCardPopup already showing the same CardData suppresses the new
            // popup.
            if (Contains<DeckEditorDetailCardPopup>())
            {
                var deckPopup = GetPopup<DeckEditorDetailCardPopup>();
                if (deckPopup.CardData == msg.CardData)
                    return;
            }

            var detailCardPopup = Instantiate<DetailCardPopup>("Prefabs/UI/DetailCardPopup", commonLayer.transform);
            var cardModule = GameSystem.FindModule<CardModule>();
            var cardRow = cardModule.GetCard(msg.CardData.name);
            // Example: level 3 of a card owned at level 3 initializes from the owned row; owned at
            // level 2, or not owned, uses the static CardData with level 3.
            if (cardRow != null && cardRow.level == msg.Level)
                detailCardPopup.Initialize(cardRow, msg.SetupUpgrade, msg.IsRelativeCardPopup, msg.StartPosition);
            else
                detailCardPopup.Initialize(msg.CardData, msg.Level, msg.SetupUpgrade, msg.IsRelativeCardPopup, msg.StartPosition);
        }

        [Handler]
        private void OnHandle(OpenCardLevelUpPopup msg)
        {
            if (Contains<CardLevelUpPopup>())
                return;

            var popup = Instantiate<CardLevelUpPopup>("Prefabs/UI/CardLevelUpPopup", commonLayer.transform);
            popup.Initialize(msg.CardElement);
        }

        [Handler]
        private void OnHandle(OpenChallengeRewardsPopup msg)
        {
            if (Contains<ChallengeRewardsPopup>())
                return;

            // The flag holds back the mail reward loop until the presentation callback has created
            // the popup and cleared it.
            isPlayingPresentation = true;

            var challengeSeasonRewardKey = "CHALLENGE_SEASON_REWARD";
            MailModule mailModule = GameSystem.FindModule<MailModule>();
            // PopRewards takes the rewards stored under the season key; the same list feeds both
            // the presentation and the popup.
            List<MailRewardData> rewards = mailModule.PopRewards(challengeSeasonRewardKey);

            RewardPresentationHelper.Play(rewards, () =>
            {
                var popup = Instantiate<ChallengeRewardsPopup>("Prefabs/UI/ChallengeRewardsPopup", commonLayer.transform);
                popup.Init(msg.PopupData, rewards);
                isPlayingPresentation = false;
            });
        }

        [Handler]
        private void OnHandle(OpenRankingArenaRewardsPopup msg)
        {
            if (Contains<RankingArenaRewardsPopup>())
                return;

            isPlayingPresentation = true;

            var rankigPvpSeasonRewardKey = "RANKING_PVP_SEASON_REWARD";
            MailModule mailModule = GameSystem.FindModule<MailModule>();
            List<MailRewardData> rewards = mailModule.PopRewards(rankigPvpSeasonRewardKey);

            RewardPresentationHelper.Play(rewards, () =>
            {
                var popup = Instantiate<RankingArenaRewardsPopup>("Prefabs/UI/RankingArenaRewardsPopup", commonLayer.transform);
                popup.Init(msg.PopupData, rewards);
                isPlayingPresentation = false;
            });
        }

        [Handler]
        private void OnHandle(OpenLabArenaRewardsPopup msg)
        {
            // Checks for RankingArenaRewardsPopup because the lab arena reuses that popup class.
            if (Contains<RankingArenaRewardsPopup>())
                return;

            isPlayingPresentation = true;

            var labArenaRewardKey = "LAB_ARENA_SEASON_REWARD";
            MailModule mailModule = GameSystem.FindModule<MailModule>();
            List<MailRewardData> rewards = mailModule.PopRewards(labArenaRewardKey);

            RewardPresentationHelper.Play(rewards, () =>
            {
                var popup = Instantiate<RankingArenaRewardsPopup>("Prefabs/UI/RankingArenaRewardsPopup", commonLayer.transform);
                popup.Init(msg.PopupData, rewards);
                isPlayingPresentation = false;
            });
        }

        [Handler]
        private void OnHandle(OpenDeckEditorDetailCardPopup msg)
        {
            if (Contains<DeckEditorDetailCardPopup>())
                return;

            // Both the element and its card data are needed, since the red-dot lookups read the
            // card's name.
            if (msg.CardElement == null || msg.CardElement.CardData == null)
                return;

            var reddotIndicatorModule = GameSystem.FindModule<ReddotIndicatorModule>();
            var indicatorStatus = reddotIndicatorModule.GetCardEnhanceIndicatorStatus(msg.CardElement.CardData.name, msg.CardElement.NextLevelUpGold);
            var cardIndicatorStatus = reddotIndicatorModule.GetCardIndicatorStatus(msg.CardElement.CardData.name);

            var DetailCardPopup = Instantiate<DeckEditorDetailCardPopup>("Prefabs/UI/Modal/DeckEditorDetailCardPopup", commonLayer.transform);
            DetailCardPopup.Initialize(msg.CardElement, indicatorStatus, cardIndicatorStatus, msg.StartPosition);
        }

        [Handler]
        private void OnHandle(OpenServerListPopupMessage msg)
        {
            if (Contains<ServerListSelectPopup>())
                return;

            // Loaded from Resources and opened without a dim.
            var popup = Instantiate<ServerListSelectPopup>("Prefabs/UI/ServerSelectPopup", commonLayer.transform, hasFadeAnimation: false, fromBundle: false);
            popup.Init(msg.ServerList, msg.SelectedServerName);
        }

        [Handler]
        private void OnHandle(OpenLeaderSelectPopup msg)
        {
            if (Contains<LeaderSelectPopup>())
                return;

            var LeaderSelectPopup = Instantiate<LeaderSelectPopup>("Prefabs/UI/Modal/LeaderSelectPopup", commonLayer.transform);
            LeaderSelectPopup.Initialize(msg.DeckType, msg.CurrentLeaderName, msg.LeaderDataList);
        }

        [Handler]
        private void OnHandle(OpenMailBoxPopup msg)
        {
            if (Contains<MailBoxPopup>())
                return;

            var MailBoxPopup = Instantiate<MailBoxPopup>("Prefabs/UI/Modal/MailBoxPopup", commonLayer.transform);
            MailBoxPopup.Initialize();
        }

        [Handler]
        private void OnHandle(OpenMailRewardCall msg)
        {
            // An empty reward list is ignored outright.
            if (!msg.RewardDataList.Any())
                return;

            // The presentation starts at once, but the popup is left to AwaitMailReward, which
            // waits for the flag that the callback clears.
            if (!msg.IsSkipPresentation)
            {
                isPlayingPresentation = true;
                RewardPresentationHelper.Play(msg.RewardDataList, () =>
                {
                    isPlayingPresentation = false;
                });
            }

            // Queued whether or not the presentation was skipped.
            rewardQueue.Enqueue(msg);
        }

        /// <summary>
        /// Runs for the module's lifetime, started by OnRegistered. Each update it opens at most
        /// one queued reward popup, and none while any reward handler has isPlayingPresentation
        /// set. Example: two calls queued during a presentation open on two consecutive updates
        /// after it ends. It does not wait for a popup to close before opening the next.
        /// </summary>
        private IEnumerator AwaitMailReward()
        {
            while (true)
            {
                if (rewardQueue.Count != 0 && !isPlayingPresentation)
                {
                    var msg = rewardQueue.Dequeue();
                    Action level_up_action = null;
                    // Any reward of product type Exp hands the popup an action that dispatches
                    // LevelUpPopupMessage; without one the action stays null.
                    if (msg.RewardDataList.Exists(x => x.ProductType == "Exp"))
                        level_up_action = () => new LevelUpPopupMessage().Dispatch();

                    var popup = Instantiate<MailRewardPopup>("Prefabs/UI/MailRewardPopup", commonLayer.transform);
                    popup.Initialize(msg.RewardKey, msg.RewardDataList, level_up_action);
                    
                    // The tutorial module is told each time a mail reward popup opens.
                    new TutorialModule.MailRewardOpenCall().Dispatch();
                    yield return WaitFor.Update();
                    continue;
                }

                yield return WaitFor.Update();
            }
        }


        [Handler]
        private void OnHandle(OpenLevelUpPopupCall msg)
        {
            if (Contains<UserLevelUpPopup>())
                return;

            // UseTopmostLayer picks the parent, making this the one handler here that can open
            // onto the topmost layer.
            var popup = Instantiate<UserLevelUpPopup>("Prefabs/UI/Modal/UserLevelUpInfo", msg.UseTopmostLayer ? topmostLayer.transform : commonLayer.transform);
            popup.Initialize(msg.Level, msg.UnlockContents, msg.OnClickClose);
        }

        [Handler]
        private void OnHandle(OpenAcquirableStagePopupCall msg)
        {
            if (Contains<AcquirableStagePopup>())
                return;

            var popup = Instantiate<AcquirableStagePopup>("Prefabs/UI/Modal/AcquirableStagePopup", commonLayer.transform);
            popup.Show(msg.CardName);
        }

        [Handler]
        private void OnHandle(OpenDecomposeNoticePopupCall msg)
        {
            if (Contains<DecomposeNoticePopup>())
                return;

            var popup = Instantiate<DecomposeNoticePopup>("Prefabs/UI/Modal/DecomposeNoticePopup", commonLayer.transform);
            popup.Initialize(msg.EndTime, msg.ChangedCardInfoList);
        }

        [Handler]
        private void OnHandle(OpenCardChangeLogPopupCall msg)
        {
            if (Contains<CardChangeLogPopup>())
                return;

            var popup = Instantiate<CardChangeLogPopup>("Prefabs/UI/Modal/CardChangeLogPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize(msg.BeforeCardData, msg.AfterCardData, msg.Level, msg.Count);
        }

        [Handler]
        private void OnHandle(OpenDecomposePopupCall msg)
        {
            if (Contains<DecomposePopup>())
                return;

            var popup = Instantiate<DecomposePopup>("Prefabs/UI/Modal/DecomposePopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize(msg.CardName, msg.Level, msg.PowderType, msg.PowderCount, msg.Gold, msg.GrindCount);
        }

        [Handler]
        private void OnHandle(OpenSelectDecomposePopup msg)
        {
            if (Contains<SelectDecomposePopup>())
                return;

            var popup = Instantiate<SelectDecomposePopup>("Prefabs/UI/Modal/SelectDecomposePopup", commonLayer.transform);
            popup.Initialize(msg.CardName, msg.Level, msg.CardCount);
        }

        [Handler]
        private void OnHandle(OpenCardFilterPopup msg)
        {
            if (Contains<CardFilterPopup>())
                return;

            var popup = Instantiate<CardFilterPopup>("Prefabs/UI/Modal/CardFilterPopup", commonLayer.transform);
            popup.Initialize(msg.FilterData);
        }

        [Handler]
        private void OnHandle(OpenAttendanceCheckPopup msg)
        {
            if (Contains<AttendanceCheckPopup_new>())
                return;

            var popup = Instantiate<AttendanceCheckPopup_new>("Prefabs/UI/Modal/AttendanceCheckPopup_new", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize(msg.IsMonthRewardReceive, msg.IsWeekRewardReceive, msg.IsWeekPeriod);
        }

        [Handler]
        private void OnHandle(OpenAttendanceRewardPopup msg)
        {
            if (Contains<AttendanceRewardPopup>())
                return;

            // Same pattern as the season rewards: the popup is created only when the presentation
            // of msg.Rewards finishes, and the flag holds back the mail reward loop until then.
            isPlayingPresentation = true;

            RewardPresentationHelper.Play(msg.Rewards, () =>
            {
                var popup = Instantiate<AttendanceRewardPopup>("Prefabs/UI/Modal/AttendanceRewardPopup", commonLayer.transform, hasFadeAnimation: false);
                popup.Initialize(msg.Index, msg.Rewards);
                isPlayingPresentation = false;
            });
        }

        [Handler]
        private void OnHandle(OpenFriendPopup msg)
        {
            if (Contains<FriendPopup>())
                return;

            var popup = Instantiate<FriendPopup>("Prefabs/UI/Modal/FriendPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize();
        }

        [Handler]
        private void OnHandle(OpenFriendSearchPopup msg)
        {
            if (Contains<FriendSearchPopup>())
                return;

            var popup = Instantiate<FriendSearchPopup>("Prefabs/UI/Modal/FriendSearchPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize();
        }

        [Handler]
        private void OnHandle(OpenFriendRequestPopup msg)
        {
            if (Contains<FriendRequestPopup>())
                return;

            var popup = Instantiate<FriendRequestPopup>("Prefabs/UI/Modal/FriendRequestPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize();
        }

        [Handler]
        private void OnHandle(OpenPointsinHoldingPopup msg)
        {
            if (Contains<PointsinHoldingPopup>())
                return;

            var serverDataModule = GameSystem.FindModule<ServerDataModule>();
            // Reads the gem and gold money records and passes each one's cash and free amounts to
            // the popup.
            var gem = serverDataModule.User.Money.ReadByKey(EnumImpl<MoneyType>.FromRawValue(MoneyType.Gem.RawValue));
            var gold = serverDataModule.User.Money.ReadByKey(EnumImpl<MoneyType>.FromRawValue(MoneyType.Gold.RawValue));

            var popup = Instantiate<PointsinHoldingPopup>("Prefabs/UI/PointsinHoldingPopup", commonLayer.transform);
            popup.Initialize(gem.cash, gem.free, gold.cash, gold.free);
        }

        [Handler]
        private void OnHandle(OpenSelectLanguagePopup msg)
        {
            if (Contains<SelectLanguagePopup>())
                return;

            var popup = Instantiate<SelectLanguagePopup>("Prefabs/UI/SelectLanguagePopup", commonLayer.transform);
            popup.Initialize();
        }

        [Handler]
        private void OnHandle(OpenInputCouponPopup msg)
        {
            if (Contains<InputCouponPopup>())
                return;

            Instantiate<InputCouponPopup>("Prefabs/UI/InputCouponPopup", commonLayer.transform);
        }

        /// <summary>
        /// The coupon typed in: the server gives its items, the popup closes and they are shown. A
        /// coupon refused leaves the popup open under the reason.
        /// </summary>
        [Handler]
        private void OnHandle(InputCouponPopup.InputCoupon msg)
        {
            // Success pops the rewards stored under COUPON_REWARD and sends them as an
            // OpenMailRewardCall, so they get a presentation and join the reward queue; failure
            // looks its text up under Text/Coupon/ through ShowErrorPopupMessage.
            GameSystem.FindModule<RPCModule>().Account.ReceiveTenCouponItemAsync(msg.Coupon, ret =>
            {
                var popup = GetPopup<InputCouponPopup>();
                if (popup != null)
                    popup.Close();
                new OpenMailRewardCall
                {
                    RewardKey = MailTemplate.COUPON_REWARD,
                    RewardDataList = GameSystem.FindModule<MailModule>().PopRewards(MailTemplate.COUPON_REWARD),
                }.Dispatch();
            }, error => new ShowErrorPopupMessage { LocalizePath = "Text/Coupon/", FailReason = error.msg }.Dispatch());
        }

        [Handler]
        private void OnHandle(OpenDeckSelectPopup msg)
        {
            // An open DeckSelectPopup is sent for destruction before a new one is made, so a
            // repeat request replaces the popup instead of being ignored.
            if (Contains<DeckSelectPopup>())
            {
                new DestroyModalInstanceMessage() { Target = GetPopup<DeckSelectPopup>().gameObject }.Dispatch();
            }

            var deckModule = GameSystem.FindModule<DeckModule>();
            // The current deck is reset to the default type before its info is handed to the
            // popup.
            deckModule.InitCurrentDeck(DeckType.Default);

            var deckSelectPopup = Instantiate<DeckSelectPopup>("Prefabs/UI/Modal/DeckSelectPopup", commonLayer.transform);
            deckSelectPopup.Initialize(msg.OnClickSelect, msg.OnClickCancel, deckModule.CurrentDeckInfo);
        }

        [Handler]
        private void OnHandle(OpenRewardInfoPopup msg)
        {
            if (Contains<RewardInfoPopup>())
            {
                // Same replace-on-reopen rule as the deck select popup; the new one receives
                // msg.Position and opens without a dim.
                new DestroyModalInstanceMessage() { Target = GetPopup<RewardInfoPopup>().gameObject }.Dispatch();
            } 

            var popup = Instantiate<RewardInfoPopup>("Prefabs/UI/Modal/RewardsInfoPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize(msg.RewardName, msg.Position);
            popup.Show();
        }

        [Handler]
        private void OnHandle(OpenLeaderInfoPopup msg)
        {
            if (Contains<LeaderInfoPopup>())
            {
                new DestroyModalInstanceMessage() { Target = GetPopup<LeaderInfoPopup>().gameObject }.Dispatch();
            }

            var popup = Instantiate<LeaderInfoPopup>("Prefabs/UI/Modal/LeaderInfoPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize(msg.LeaderData, msg.Position);
            popup.Show();
        }

        [Handler]
        private void OnHandle(OpenAlertGoalPopup msg)
        {
            if (Contains<AlertGoalPopup>())
                return;

            var popup = Instantiate<AlertGoalPopup>("Prefabs/UI/AlertGoalPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize(msg.ClearGoalData);
        }

        [Handler]
        private void OnHandle(OpenCongraturationsPopup msg)
        {
            if (Contains<CongratulationsPopup>())
                return;

            var popup = Instantiate<CongratulationsPopup>("Prefabs/UI/CongratulationsPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize(msg.Type, msg.Tier, msg.OnClickReward);
        }

        [Handler]
        private void OnHandle(OpenWaitingLinePopup msg)
        {
            // Loaded from Resources, unlike most popups here, with the background fade on.
            WaitingLinePopup popup = null;
            if (Contains<WaitingLinePopup>())
                return;

            popup = Instantiate<WaitingLinePopup>("Prefabs/UI/WaitingLinePopup", commonLayer.transform, true, false);

            popup.Initialize(msg.Clients, msg.RemainSecs);
        }

        #region DuelRequest
        [Handler]
        private void OnHandle(OpenDuelRequestPopup msg)
        {
            if (Contains<DuelRequestPopup>())
                return;

            // The positional false opens it without dimming.
            var popup = Instantiate<DuelRequestPopup>("Prefabs/UI/Modal/DuelRequestPopup", commonLayer.transform, false);
            popup.Initialize();
        }
        #endregion

        [Handler]
        private void OnHandle(OpenLiveNoticePopup msg)
        {
            if (Contains<LiveNoticePopup>())
                return;

            var popup = Instantiate<LiveNoticePopup>("Prefabs/UI/RealTimeNotice", commonLayer.transform, false);
            popup.Initialize(msg.NoticeMessage);
        }

        [Handler]
        private void OnHandle(OpenArenaTierUpRewardPopup msg)
        {
            if (Contains<ArenaTierUpRewardPopup>())
                return;

            var popup = Instantiate<ArenaTierUpRewardPopup>("Prefabs/UI/Modal/ArenaTierUpRewardPopup", commonLayer.transform);
            popup.Initialize(msg.MyTier);
        }

        #region InfinityMode
        [Handler]
        private void OnHandle(OpenInfinityRewardPopup msg)
        {
            if (Contains<InfinityModeRewardPopup>())
                return;

            var mailModule = GameSystem.FindModule<MailModule>();
            var rewards = new List<ProductData>();
            // Each stage reward group is peeked, not popped, and flattened into ProductData.
            foreach (var data in mailModule.PeekStageRewards(msg.StageId))
            {
                rewards.AddRange(data.Select(x => new ProductData(x)));
            }

            // Ascending by GetSortOrder; List.Sort is not stable, so entries with equal order may
            // swap places.
            rewards.Sort((a, b) => a.GetSortOrder().CompareTo(b.GetSortOrder()));

            var popup = Instantiate<InfinityModeRewardPopup>("Prefabs/UI/Modal/InfinityModeRewardPopup", commonLayer.transform);
            popup.Initialize(msg.StageId, rewards, msg.Callback);
        }

        [Handler]
        private void OnHandle(CloseInfinityRewardPopup msg)
        {
            if (!Contains<InfinityModeRewardPopup>())
                return;

            var popup = GetPopup<InfinityModeRewardPopup>();
            popup.Close();
        }

        [Handler]
        private void OnHandle(OpenInfinityTotalRewardPopup msg)
        {
            if (Contains<InfinityModeTotalRewardPopup>())
                return;

            var popup = Instantiate<InfinityModeTotalRewardPopup>("Prefabs/UI/Modal/InfinityModeTotalRewardPopup", commonLayer.transform);
            popup.Initialize(msg.StageId, msg.RewardList);
        }

        [Handler]
        private void OnHandle(OpenInstantCompleteResultPopup msg)
        {
            // An open result popup is re-initialized with the new stage and rewards instead of a
            // second one being opened.
            if (Contains<InstantCompleteResultPopup_new>())
            {
                GetPopup<InstantCompleteResultPopup_new>().Initialize(msg.StageID, msg.RewardList);
            }
            else
            {
                var popup = Instantiate<InstantCompleteResultPopup_new>("Prefabs/UI/InstantCompleteResultPopup", commonLayer.transform);
                popup.Initialize(msg.StageID, msg.RewardList);
            }
        }

        [Handler]
        private void OnHandle(OpenOpponentDeckDetailViewPopup msg)
        {
            if (Contains<OpponentDeckDetailViewPopup>())
                return;

            var popup = Instantiate<OpponentDeckDetailViewPopup>("Prefabs/UI/OpponentDeckDetailViewPopup", commonLayer.transform);
            popup.Initialize(msg.UserName, msg.UserLevel, msg.DeckType, msg.DeckInfo);
        }
        #endregion

        [Handler]
        private void OnHandle(OpenDeckSelectDropdownPopup msg)
        {
            if (Contains<DeckSelectDropdownPopup>())
                return;

            var mvstateModule = GameSystem.FindModule<MVStateModule>();
            var deckModule = GameSystem.FindModule<DeckModule>();

            var popup = Instantiate<DeckSelectDropdownPopup>("Prefabs/UI/Modal/DeckSelectDropdownPopup", commonLayer.transform, hasFadeAnimation: false);
            // The final rect argument comes from the message's Rect member, and the DeckEditor
            // state check is passed as a flag.
            popup.Initialize(deckModule.GetDeckInfoList(), deckModule.CurrentDeckIndex, mvstateModule.CurrentState == MVStateModule.State.DeckEditor, msg.useButton, msg.startPosition, msg.Rect);
        }

        [Handler]
        private void OnHandle(OpenDeckSelectDetailPopup msg)
        {
            if (Contains<DeckSelectDetailPopup>())
                return;

            var deckModule = GameSystem.FindModule<DeckModule>();
            var popup = Instantiate<DeckSelectDetailPopup>("Prefabs/UI/Modal/DeckSelectDetailPopup", commonLayer.transform);
            popup.Initialize(deckModule.GetDeckInfoList(), deckModule.CurrentDeckIndex);
        }

        [Handler]
        private void OnHandle(OpenChangeDeckNamePopup msg)
        {
            if (Contains<ChangeDeckNamePopup>())
                return;

            var popup = Instantiate<ChangeDeckNamePopup>("Prefabs/UI/Modal/ChangeDeckNamePopup", commonLayer.transform);
            popup.Initialize(msg.Index, msg.DeckName);
        }

        [Handler]
        private void OnHandle(OpenStageTicketPurchasePopup msg)
        {
            if (Contains<StageTicketPurchasePopup>())
                return;

            var popup = Instantiate<StageTicketPurchasePopup>("Prefabs/UI/Modal/StageTicketPurchasePopup", commonLayer.transform);
            popup.Initialize(msg.StageID, msg.MoneyType, msg.Price);
        }

        [Handler]
        private void OnHandle(OpenCardPurchasePopup msg)
        {
            if (Contains<CardPurchasePopup>())
                return;

            // Only Common and Uncommon cards set a shop item id and bundle sizes; the sizes start
            // at 1 before the CommonConstants lookups.
            var shopItemId = string.Empty;
            int additional_bundle_1 = 1;
            int additional_bundle_2 = 1;

            var cardData = CardDataRepository.GetCardData(msg.CardName);
            if (cardData.rarity == CardRarity.Common)
            {
                shopItemId = "CardByGoldCommon";
                CommonConstants.TryGetValue("CardByGoldCommonBundle1", out additional_bundle_1);
                CommonConstants.TryGetValue("CardByGoldCommonBundle2", out additional_bundle_2);
            }
            else if (cardData.rarity == CardRarity.Uncommon)
            {
                shopItemId = "CardByGoldUncommon";
                CommonConstants.TryGetValue("CardByGoldUncommonBundle1", out additional_bundle_1);
                CommonConstants.TryGetValue("CardByGoldUncommonBundle2", out additional_bundle_2);
            }
            var shopModule = GameSystem.FindModule<ShopModule>();

            // A missing shop module, shop row or item data ends the handler before anything is
            // instantiated, so no modal entry is pushed.
            if (shopModule == null)
                return;

            var shopItemRow = shopModule.GetShopItem(shopItemId);

            if (shopItemRow == null)
                return;

            ShopItemData shopItemData;

            if (!ShopItemDataRepository.Data.TryGetValue(shopItemId, out shopItemData))
                return;

            var popup = Instantiate<ZenviRen.UI.Shop.CardPurchasePopup>("Prefabs/UI/CardPurchasePopup", commonLayer.transform);
            // Three offers of the same card at quantities 1, bundle one and bundle two, each
            // carrying the row's available count.
            popup.Initialize(
                msg.CardName,
                new List<ZenviRen.UI.Shop.CardPurchasePopup.SellData>()
                {
                    new ZenviRen.UI.Shop.CardPurchasePopup.SellData(msg.CardName, 1, shopItemData, shopItemRow.availableCount),
                    new ZenviRen.UI.Shop.CardPurchasePopup.SellData(msg.CardName, additional_bundle_1, shopItemData, shopItemRow.availableCount),
                    new ZenviRen.UI.Shop.CardPurchasePopup.SellData(msg.CardName, additional_bundle_2, shopItemData, shopItemRow.availableCount)
                },
                shopItemRow.availableCount,
                shopItemData.Count);
        }

        [Handler]
        private void OnHandle(OpenYoutubePlayerPopup msg)
        {
            // No duplicate check: every request instantiates a new player popup.
            var popup = Instantiate<YoutubePlayerPopup>("Prefabs/UI/YoutubePlayerPopup", commonLayer.transform);
            popup.Play(msg.Name, msg.UseFadeIn, msg.UseFadeOut, msg.OnPreComplete, msg.OnComplete);
        }

        [Handler]
        private void OnHandle(CloseYoutubePlayerPopup msg)
        {
            if (!Contains<YoutubePlayerPopup>())
                return;
            var popup = GetPopup<YoutubePlayerPopup>();
            popup.Close();
        }

        [Handler]
        private void OnHandle(OpenVideoHubPopup msg)
        {
            // Also opens without a duplicate check.
            var popup = Instantiate<VideoHubPopup>("Prefabs/UI/VideoHubPopup", commonLayer.transform);
            popup.Initialize();
        }

        [Handler]
        private void OnHandle(OpenCardSortPopup msg)
        {
            if (Contains<CardSortPopup>())
                return;

            var popup = Instantiate<CardSortPopup>("Prefabs/UI/Modal/CardSortPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize(msg.Current, msg.List, msg.Position);
        }

        [Handler]
        private void OnHandle(OpenCardAddToDeckPopup msg)
        {
            if (Contains<CardAddToDeckPopup>())
                return;

            var mvstateModule = GameSystem.FindModule<MVStateModule>();
            var popup = Instantiate<CardAddToDeckPopup>("Prefabs/UI/Modal/CardAddToDeckPopup", commonLayer.transform, hasFadeAnimation: false);
            // The popup is told whether the deck editor state is the current one.
            popup.Initialize(msg.CardElement, mvstateModule.CurrentState == MVStateModule.State.DeckEditor);
        }

        [Handler]
        private void OnHandle(OpenCautionEntryPopup msg)
        {
            if (Contains<CautionEntryPopup>())
                return;

            var popup = Instantiate<CautionEntryPopup>("Prefabs/UI/Modal/CautionEntryPopup", commonLayer.transform, hasFadeAnimation: false);
            popup.Initialize(msg.Description, msg.OnCancel, msg.OnStart);
        }

        [Handler]
        private void OnHandle(OpenLabArenaRankPopup msg)
        {
            if (Contains<LabArenaRankPopup>())
                return;

            var popup = Instantiate<LabArenaRankPopup>("Prefabs/UI/Modal/LabArenaRankingPopup", commonLayer.transform);
            // The optional end time and both rank lists are passed on unchanged.
            popup.Initialize(msg.EndTime, msg.MyRankList, msg.Top100RankList);
        }

        #endregion
    }
}
