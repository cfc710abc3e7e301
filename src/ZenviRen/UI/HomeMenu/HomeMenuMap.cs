/*
 * Drives the home menu's scrollable map of entry buttons. Init wires each button to a dispatched
 * navigation message. InitChallenge and InitRankingArena turn server season data into the state
 * and date text shown on two of those buttons. Three scroll animations (the entry scroll, the
 * tutorial overview and the move to a named button) share one tween slot keyed by this component's
 * hash code and two flags, raise an input blocker while they run, and dispatch CompletedScroll
 * when they finish. SetHordeModeEvent switches the whole map into a mode where only the horde
 * button can be pressed.
 */
using static ZenviRen.Presentation.SceneTransition;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using Sirenix.OdinInspector;
using ZenviRen.CommonTools;
using DG.Tweening;
using System.Linq;
using ZenviRen.Sound;
using static MVStateModule;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using EvtaRel;
using static MVUIInputModule;
using IxmeZa;
using static ZenviRen.MainMenuModule;
using ZenviRen.ReddotIndicator;
using System;
using ZenviRen.Protocol;

namespace ZenviRen.UI.HomeMenu
{
    public class HomeMenuMap : MVUIPartBehaviour
    {
        #region Message Types
        /// <summary>
        /// Dispatched when the entry, overview or move-to-button scroll completes, so listeners can
        /// wait for the map to settle.
        /// </summary>
        public class CompletedScroll : MessageBase { }
        #endregion // Message Types

        ////////////////////////////////////////////////////////////////////////
        #region Message Handling
        [Handler]
        void Handler(CompletedTransition msg)
        {
            // The entry scroll starts whenever a scene transition completes. It does nothing
            // visible beyond clearing the cover if another scroll is already running.
            ShowEntryScroll();
        }
        #endregion // Message Handling

        #region Fields

        [SceneObject("./Content/Button_RankedPVP")]
        [HideInInspector] public readonly Button Button_RankedPvp = default;            //Ranked PVP 진입
        [SceneObject("./Content/Button_LoginReward")]
        [HideInInspector] public readonly Button button_LoginReward = default;          //출석체크 진입
        [SceneObject("./Content/Button_QuickPVP")]
        [HideInInspector] public readonly Button Button_QuickPvp = default;             //Quick PVP 진입
        [SceneObject("./Content/Button_Friends")]
        [HideInInspector] public readonly Button Button_Friends = default;              //친구 진입
        [SceneObject("./Content/Button_Trial")]
        [HideInInspector] public readonly Button Button_Trial = default;                //트라이얼 진입
        [SceneObject("./Content/Button_Challenge")]
        [HideInInspector] public readonly Button Button_Challenge = default;            //챌린지 진입
        [SceneObject("./Content/Button_SpecialMission")]
        [HideInInspector] public readonly Button Button_SpecialMission = default;       //특수전투 진입
        [SceneObject("./Content/Button_MailBox")]
        [HideInInspector] public readonly Button Button_MailBox = default;              //우편함 진입
        [SceneObject("./Content/Button_Notice")]
        [HideInInspector] public readonly Button Button_Notice = default;               //공지사항 진입
        [SceneObject("./Content/Button_Collection")]
        [HideInInspector] public readonly Button Button_Collection = default;           //카드도감 진입
        [SceneObject("./Content/Button_Shop")]
        [HideInInspector] public readonly Button Button_Shop = default;                 //상점 진입
        [SceneObject("./Content/Button_Campaign")]
        [HideInInspector] public readonly Button Button_Campaign = default;             //캠페인 진입
        [SceneObject("./Content/Button_DailyMission")]
        [HideInInspector] public readonly Button Button_DailyMission = default;         //미션 진입
        [SceneObject("./Content/Button_Campaign/DescriptionText")]
        [HideInInspector] public readonly Text Button_Campaign_DescriptionText = default;
        [SceneObject("./Content/Button_EventNews")]
        [HideInInspector] public readonly Button Button_EventNews = default;            //이벤트 뉴스 진입
        [SceneObject("./Content/Button_Portal")]
        [HideInInspector] public readonly Button Button_Portal = default;               //포탈 진입
        [SceneObject("./Content/Button_Video")]
        [HideInInspector] public readonly Button Button_Video = default;                //비디오 진입
        [SceneObject("./Content/Button_Laboratory")]
        [HideInInspector] public readonly Button Button_Laboratory = default;           //연구실 진입
        [SceneObject("./Content/Button_HordeMode")]
        [HideInInspector] public readonly Button Button_HordeMode = default;            // 호드 모드 진입
        [SceneObject("./Scroll View")]
        ScrollRect scrollRect;

        [SceneObject("./Content/Button_Challenge/Button/ProgressState")]
        StateSelector_V3 button_Challenge_ProgressState;
        [SceneObject("./Content/Button_Challenge/Button/ProgressState/ReceiveRewardsButton")]
        Button button_Challenge_ProgressState_ReceiveRewardsButton;
        /// <summary>
        /// Holds the logical challenge state ("Empty", "Preparing" or "Unlock"). It is kept apart
        /// from the "Rewards" view so SetReceivedChallengeReward can restore it, and it is the
        /// value written to PlayerPrefs.
        /// </summary>
        string challengeState;

        [SceneObject("./Content/Button_RankedPVP/Button/ProgressState")]
        StateSelector_V3 button_RankedPVP_ProgressState;
        [SceneObject("./Content/Button_RankedPVP/Button/ProgressState/ReceiveRewardsButton")]
        Button button_RankedPVP_ProgressState_ReceiveRewardsButton;

        /// <summary>
        /// Same role as challengeState, for the ranked arena button. It also decides that button's
        /// interactable flag after a reward is received.
        /// </summary>
        string rankingArenaState;

        [SceneObject("./BlackCover")]
        Image blackCover;

        [SceneObject("./Content/Button_Challenge/Button/ProgressState/SeasonInfo/Preparing/DateText")]
        Localization.TextTranslator button_Challenge_ProgressState_SeasonInfo_Preparing_DateText;
        [SceneObject("./Content/Button_Challenge/Button/ProgressState/SeasonInfo/Progress/StatusText")]
        Localization.TextTranslator button_Challenge_ProgressState_SeasonInfo_Progress_StatusText;
        [SceneObject("./Content/Button_Challenge/Button/ProgressState/SeasonInfo/Progress/DateText")]
        Localization.TextTranslator button_Challenge_ProgressState_SeasonInfo_Progress_DateText;
        [SceneObject("./Content/Button_RankedPVP/Button/ProgressState/SeasonInfo/Preparing/DateText")]
        Localization.TextTranslator button_RankedPVP_ProgressState_SeasonInfo_Preparing_DateText;
        [SceneObject("./Content/Button_RankedPVP/Button/ProgressState/SeasonInfo/Progress/StatusText")]
        Localization.TextTranslator button_RankedPVP_ProgressState_SeasonInfo_Progress_StatusText;
        [SceneObject("./Content/Button_RankedPVP/Button/ProgressState/SeasonInfo/Progress/DateText")]
        Localization.TextTranslator button_RankedPVP_ProgressState_SeasonInfo_Progress_DateText;
        [SceneObject("./Content/EventBanner")]
        GameObject eventBanner;
        [SceneObject("./InputBlock")]
        GameObject inputBlock;

        /// <summary>
        /// Normalized vertical position the entry scroll jumps to before animating down to 0. A
        /// value of 1 starts the scroll from the top.
        /// </summary>
        [SerializeField, BoxGroup("EntryScroll"), Range(0f, 1f)] float entryNormalizedPosition = 0f;
        [SerializeField, BoxGroup("EntryScroll")] float entryDuration;
        [SerializeField, BoxGroup("EntryScroll")] Ease entryEasing;

        /// <summary>
        /// These two flags are set only while the overview or move-to-button tween runs. They make
        /// ShowEntryScroll back off instead of cutting those tweens short.
        /// </summary>
        bool isOverviewScrolling = false;
        bool isTargetScrolling = false;

        /// <summary>
        /// The overview scroll covers the full 0 to 1 range over this many seconds.
        /// </summary>
        readonly float OVERVIEW_DURATION = 5f;
        readonly float MOVE_TO_DURATION = 0.5f;

        #endregion // Fields        

        #region Module Implements
        // 모듈 구현 영역
        protected override void Awake()
        {
            base.Awake();

            // Reading scrollRect.content here means the scroll view reference must already be
            // resolved after base.Awake. The content is passed as the log's context object.
            Debug.Log(">>>>>>>>>>>>>>> HomeMenuMap <<<<<<<<<<<<<<<", scrollRect.content);
            // Restores the challenge state saved by the last InitChallenge, so the button shows a
            // state before InitChallenge runs again. Only "Unlock" makes it pressable.
            string ChallengeState = PlayerPrefs.GetString("HomeMenuMap_ChallengeState");

            Button_Challenge.interactable = ChallengeState == "Unlock" ? true : false;
            button_Challenge_ProgressState.Set(ChallengeState);
        }

        public void Init()
        {
            // Re-enables scrolling before any listener is attached.
            scrollRect.enabled = true;


            // Most buttons only dispatch an MVUIClick with a route string and leave the sound and
            // navigation to whatever handles that message. Each call to Init adds another listener
            // per button.
            Button_Challenge.onClick.AddListener(() => { new MVUIClick().Dispatch("GoChallenge"); });
            Button_QuickPvp.onClick.AddListener(() => { new MVUIClick().Dispatch("GoRandomPvp"); });
            Button_Trial.onClick.AddListener(() => { new MVUIClick().Dispatch("GoTrial"); });
            Button_SpecialMission.onClick.AddListener(() => { new MVUIClick().Dispatch("GoSpecialMission"); });
            Button_RankedPvp.onClick.AddListener(() => { new MVUIClick().Dispatch("GoRankedPvp"); });
            Button_Laboratory.onClick.AddListener(() => { new MVUIClick().Dispatch("GoLaboratory"); });

            Button_Campaign.onClick.AddListener(() => { new MVUIClick().Dispatch("Mission/Play Campaign"); });
            button_LoginReward.onClick.AddListener(() => { new MVUIClick().Dispatch("AttendanceCheck/Show"); });
            Button_Friends.onClick.AddListener(() => { new MVUIClick().Dispatch("Friends/Show"); });
            Button_MailBox.onClick.AddListener(() => { new MVUIClick().Dispatch("MailBox/Show"); });
            Button_Notice.onClick.AddListener(() => { new MVUIClick().Dispatch("Notice/Show"); });
            Button_Shop.onClick.AddListener(() => { new MVUIClick().Dispatch("MainMenu/Shop"); });
            Button_DailyMission.onClick.AddListener(() => { new MVUIClick().Dispatch("DailyMission/Show"); });
            Button_EventNews.onClick.AddListener(() => { new MVUIClick().Dispatch("EventNews/Show"); });
            Button_Portal.onClick.AddListener(() => { new MVUIClick().Dispatch("EventMode/Show"); });

            // Collection and Video do not go through MVUIClick, so they play the click sound
            // themselves before dispatching their own messages.
            Button_Collection.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click);
                new SwitchToState(MVStateModule.State.CardBook).Dispatch();
            });

            Button_Video.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click);
                new ModalModule.OpenVideoHubPopup().Dispatch();
            });
            Button_HordeMode.onClick.AddListener(() => { new MVUIClick().Dispatch("GoInfinityMode"); });

            // The banner is loaded last, after all buttons are wired.
            SetMainMenuBanner();
        }

        public void InitChallenge(PVPSeason season, ScheduleRow schedule, bool isSeasonReward)
        {
            // If any of these scene references is missing, the method returns before changing
            // state and before saving to PlayerPrefs.
            if (Button_Challenge == null || button_Challenge_ProgressState == null || button_Challenge_ProgressState_SeasonInfo_Preparing_DateText == null || button_Challenge_ProgressState_SeasonInfo_Progress_DateText == null || button_Challenge_ProgressState_ReceiveRewardsButton == null)
            {
                return;
            }

            // A missing schedule, season or end time, or any phase other than Running, Preparing
            // or Finishing, leaves the button locked in the "Empty" state. Running and Finishing
            // both fall through to the final branch.
            if (schedule == null || season == null || season.endTime == null || ((season.phase != SeasonPhase.Running) && (season.phase != SeasonPhase.Preparing) && (season.phase != SeasonPhase.Finishing)))
            {
                challengeState = "Empty";

                Button_Challenge.interactable = false;
                button_Challenge_ProgressState.Set(challengeState);
            }
            else if (season.phase == SeasonPhase.Preparing)
            {
                // A Preparing season shows its start time. The season's own start time wins over
                // the schedule's when it is set.
                SilvervineServerEngine.Timestamp time = schedule.startTime;

                if (season.startTime != null)
                {
                    time = season.startTime.Value;
                }

                // Server timestamps are read as UTC and shifted to the device's local zone before
                // the month, day and hour are formatted.
                var dateTime = TimeZone.CurrentTimeZone.ToLocalTime(time.ToDateTime(SilvervineServerEngine.Timezone.UTC));

                var hour = dateTime.Hour;
                var meridiem = "AM";

                // Converts to a 12-hour display. For example, a local hour of 15 becomes 3 with
                // "PM".
                if (hour > 12)
                {
                    hour -= 12;
                    meridiem = "PM";
                }

                challengeState = "Preparing";

                Button_Challenge.interactable = false;
                button_Challenge_ProgressState.Set(challengeState);
                button_Challenge_ProgressState_SeasonInfo_Preparing_DateText.SetStringFormatArgs(dateTime.Month, dateTime.Day, hour, meridiem);
                button_Challenge_ProgressState_SeasonInfo_Preparing_DateText.ApplyTranslate();
            }
            else
            {
                var dateTime = TimeZone.CurrentTimeZone.ToLocalTime(season.endTime.Value.ToDateTime(SilvervineServerEngine.Timezone.UTC));
                var hour = dateTime.Hour;
                var meridiem = "AM";

                if (hour > 12)
                {
                    hour -= 12;
                    meridiem = "PM";
                }

                // The season number is the integer after the last ':' in the key. For example, a
                // key ending in ":10" gives 10. With ChallengeSeasonView disabled it becomes 10 -
                // 8 = 2, while 8 or lower is left as it is.
                var seasonNumber = season.seasonKey.Split(':').Last().ToInt();
                if (FeatureMatrix.Get("ChallengeSeasonView") == FeatureOption.Disable && seasonNumber >= 9)
                {
                    seasonNumber -= 8;
                }

                challengeState = "Unlock";

                Button_Challenge.interactable = true;
                button_Challenge_ProgressState.Set(challengeState);
                button_Challenge_ProgressState_SeasonInfo_Progress_StatusText.SetStringFormatArgs(seasonNumber);
                button_Challenge_ProgressState_SeasonInfo_Progress_StatusText.ApplyTranslate();
                button_Challenge_ProgressState_SeasonInfo_Progress_DateText.SetStringFormatArgs(dateTime.Month, dateTime.Day, hour, meridiem);
                button_Challenge_ProgressState_SeasonInfo_Progress_DateText.ApplyTranslate();
            }

            // A pending reward only changes what the selector shows. challengeState keeps its
            // value for the later restore. The listener removes itself before dispatching, so one
            // click sends ReceiveChallengeReward once.
            if (isSeasonReward)
            {
                button_Challenge_ProgressState.Set("Rewards");
                button_Challenge_ProgressState_ReceiveRewardsButton.onClick.AddListener(() =>
                {
                    button_Challenge_ProgressState_ReceiveRewardsButton.onClick.RemoveAllListeners();
                    new ReceiveChallengeReward().Dispatch();
                });
            }

            // The logical state is persisted, never "Rewards", so the next Awake starts from the
            // season state.
            PlayerPrefs.SetString("HomeMenuMap_ChallengeState", challengeState);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Called after the reward is claimed. It swaps the "Rewards" view back to the saved season
        /// state but leaves interactable as InitChallenge set it.
        /// </summary>
        public void SetReceivedChallengeReward()
        {
            button_Challenge_ProgressState.Set(challengeState);
        }

        /// <summary>
        /// Uses the same phase and date rules as InitChallenge, but without its null guard on scene
        /// references and without PlayerPrefs. It also never changes interactable inside the phase
        /// branches.
        /// </summary>
        public void InitRankingArena(PVPSeason season, ScheduleRow schedule, bool isSeasonReward, bool isRankingArena)
        {
            if (schedule == null || season == null || season.endTime == null || ((season.phase != SeasonPhase.Running) && (season.phase != SeasonPhase.Preparing) && (season.phase != SeasonPhase.Finishing)))
            {
                rankingArenaState = "Empty";
                button_RankedPVP_ProgressState.Set(rankingArenaState);
            }
            else if (season.phase == SeasonPhase.Preparing)
            {
                SilvervineServerEngine.Timestamp time = schedule.startTime;

                if (season.startTime != null)
                {
                    time = season.startTime.Value;
                }

                var dateTime = TimeZone.CurrentTimeZone.ToLocalTime(time.ToDateTime(SilvervineServerEngine.Timezone.UTC));

                var hour = dateTime.Hour;
                var meridiem = "AM";

                if (hour > 12)
                {
                    hour -= 12;
                    meridiem = "PM";
                }

                rankingArenaState = "Preparing";
                button_RankedPVP_ProgressState.Set(rankingArenaState);
                button_RankedPVP_ProgressState_SeasonInfo_Preparing_DateText.SetStringFormatArgs(dateTime.Month, dateTime.Day, hour, meridiem);
                button_RankedPVP_ProgressState_SeasonInfo_Preparing_DateText.ApplyTranslate();
            }
            else
            {
                var dateTime = TimeZone.CurrentTimeZone.ToLocalTime(season.endTime.Value.ToDateTime(SilvervineServerEngine.Timezone.UTC));
                var hour = dateTime.Hour;
                var meridiem = "AM";

                if (hour > 12)
                {
                    hour -= 12;
                    meridiem = "PM";
                }

                var seasonNumber = season.seasonKey.Split(':').Last().ToInt();

                rankingArenaState = "Unlock";
                button_RankedPVP_ProgressState.Set(rankingArenaState);
                button_RankedPVP_ProgressState_SeasonInfo_Progress_StatusText.SetStringFormatArgs(seasonNumber);
                button_RankedPVP_ProgressState_SeasonInfo_Progress_StatusText.ApplyTranslate();
                button_RankedPVP_ProgressState_SeasonInfo_Progress_DateText.SetStringFormatArgs(dateTime.Month, dateTime.Day, hour, meridiem);
                button_RankedPVP_ProgressState_SeasonInfo_Progress_DateText.ApplyTranslate();
            }

            // With isRankingArena set, the button can be pressed only in "Unlock". Otherwise it
            // stays pressable whatever the season state is.
            if (isRankingArena)
            {
                Button_RankedPvp.interactable = rankingArenaState == "Unlock";
            }
            else
            {
                Button_RankedPvp.interactable = true;
            }

            // A pending reward overrides the view and disables the main button until the reward is
            // claimed. The claim listener removes itself after one click.
            if (isSeasonReward)
            {
                button_RankedPVP_ProgressState.Set("Rewards");
                button_RankedPVP_ProgressState_ReceiveRewardsButton.onClick.AddListener(() =>
                {
                    button_RankedPVP_ProgressState_ReceiveRewardsButton.onClick.RemoveAllListeners();
                    new ReceiveRankingArenaReward().Dispatch();
                });

                Button_RankedPvp.interactable = false;
            }
        }

        /// <summary>
        /// Restores the season view and makes the button pressable only in "Unlock". This holds
        /// even when isRankingArena was false in InitRankingArena.
        /// </summary>
        public void SetReceivedRankingArenaReward()
        {
            button_RankedPVP_ProgressState.Set(rankingArenaState);

            Button_RankedPvp.interactable = rankingArenaState == "Unlock";
        }

        [Button(ButtonSizes.Large)]
        public void ShowEntryScroll()
        {
            // When an overview or targeted scroll is running, the entry scroll is skipped so it
            // does not kill that tween. Only the black cover is cleared so the map is visible.
            if (isOverviewScrolling)
            {
                blackCover.color = blackCover.color.OverrideAlpha(0f);
                return;
            }

            if (isTargetScrolling)
            {
                blackCover.color = blackCover.color.OverrideAlpha(0f);
                return;
            }

            // Clears any tween registered under this component before registering the new
            // sequence, so the three scroll methods never hold two entries at once.
            ActiveTweenPool.Instance.Kill(GetHashCode());

            // Jumps to the configured start and animates to 0. Join runs the scroll and the 0.5 s
            // cover fade in parallel, so the sequence lasts max(entryDuration, 0.5) seconds.
            scrollRect.verticalNormalizedPosition = entryNormalizedPosition;

            Sequence seq = DOTween.Sequence();

            seq.OnStart(() =>
                {
                    // The input blocker stays active from start to completion, so taps cannot land
                    // while the map is still moving.
                    inputBlock.SetActive(true);
                })
                .OnComplete(() =>
                {
                    inputBlock.SetActive(false);

                    new CompletedScroll().Dispatch();
                })
                .Join(DOTween.To(() => { return scrollRect.verticalNormalizedPosition; }, x => { scrollRect.verticalNormalizedPosition = x; }, 0f, entryDuration).SetEase(entryEasing))
                .Join(blackCover.DOFade(0f, 0.5f));

            seq.Play();

            ActiveTweenPool.Instance.Add(GetHashCode(), seq);
        }

        [Button(ButtonSizes.Large)]
        public void TutorialOverviewMapScroll()
        {
            ActiveTweenPool.Instance.Kill(GetHashCode());

            // Clears the targeted flag because killing that tween stops its OnComplete from
            // resetting the flag.
            isTargetScrolling = false;

            isOverviewScrolling = true;
            // Starts at the bottom (0) and eases out to the top (1) over OVERVIEW_DURATION.
            scrollRect.verticalNormalizedPosition = 0;

            var tween = DOTween.To(() => { return scrollRect.verticalNormalizedPosition; }, x => { scrollRect.verticalNormalizedPosition = x; }, 1f, OVERVIEW_DURATION).SetEase(Ease.OutCubic);

            tween.OnStart(() =>
            {
                inputBlock.SetActive(true);
            }).OnComplete(() =>
            {
                isOverviewScrolling = false;
                inputBlock.SetActive(false);

                new CompletedScroll().Dispatch();
            });

            ActiveTweenPool.Instance.Add(GetHashCode(), tween);
        }

        public void MoveToButton(string name)
        {
            // An unknown name does nothing: no tween is killed, no flag changes and no
            // CompletedScroll is sent.
            Transform target = scrollRect.content.FindChildByName(name);

            if (target != null)
            {
                ActiveTweenPool.Instance.Kill(GetHashCode());

                // Set here for the same reason as in the overview method: a killed overview tween
                // will not clear its own flag.
                isOverviewScrolling = false;

                isTargetScrolling = true;

                float targetY = target.localPosition.y;
                // minY is the lowest anchored Y the content may reach, and 0 is the highest. For
                // example, content 3000 tall in a 1000 viewport gives minY -2000. A target at y
                // 1800 gives -1800 + 500 = -1300, which is within range, so the content moves to
                // -1300.
                float minY = (scrollRect.content.rect.height - scrollRect.viewport.rect.height) * -1;
                float verticalY = targetY * -1 + scrollRect.viewport.rect.height * 0.5f;

                // The 0.5 s delay comes before the 0.5 s move. Input is blocked only once the
                // tween starts.
                var tween = scrollRect.content.DOAnchorPosY(Mathf.Clamp(verticalY, minY, 0), MOVE_TO_DURATION).SetEase(Ease.InOutCubic).SetDelay(0.5f);

                tween.OnStart(() =>
                {
                    inputBlock.SetActive(true);
                }).OnComplete(() =>
                {
                    isTargetScrolling = false;
                    inputBlock.SetActive(false);

                    new CompletedScroll().Dispatch();
                });

                ActiveTweenPool.Instance.Add(GetHashCode(), tween);
            }
        }

        public void SetHordeModeEvent()
        {
            // The ranked arena state view is cleared only when its button is active.
            if (Button_RankedPvp.IsActive())
                button_RankedPVP_ProgressState.Set("Empty");

            // GetComponentsInChildren skips inactive objects by default, so hidden buttons are
            // left untouched. Every visible button is disabled and its state selector set to the
            // new-mark-off state.
            var buttons = scrollRect.content.GetComponentsInChildren<Button>();
            foreach (var button in buttons)
            {
                var buttonProgressState = button.gameObject.GetComponent<StateSelector_V3>();
                if (buttonProgressState != null)
                    buttonProgressState.Set(ReddotIndicatorModule.NEW_MARK_OFF);

                button.interactable = false;
            }

            eventBanner.SetActive(false);
            Button_Trial.SetActive(false);
            Button_Challenge.SetActive(false);

            // The horde button is re-enabled after the loop because the loop disabled it along
            // with every other button.
            Button_HordeMode.SetActive(true);
            Button_HordeMode.interactable = true;
            SoundModule.StopPlaylist();
            // The looping effect is parented to the scroll rect. A Canvas with overrideSorting and
            // order 10 lets it draw above the map's normal canvas order.
            var hordeModeIcon = EffectTool.PlayLoop("Prefabs/FX/Fx_Story_Siren", scrollRect.transform);
            var canvas = hordeModeIcon.gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 10;
        }

        private void SetMainMenuBanner()
        {
            var tutorialModule = GameSystem.FindModule<TutorialModule>();
            // When a tutorial module exists and attendance check is not enabled, no banner is
            // loaded. With no tutorial module at all, loading continues.
            bool isEvntSystemLocked = tutorialModule != null && tutorialModule.AttendanceCheckEnabled == false;
            if (isEvntSystemLocked)
                return;

            var seasonalControlModule = GameSystem.FindModule<SeasonalControlModule>();
            if (seasonalControlModule == null)
                return;

            var path = seasonalControlModule.GetPrefabPath("MainMenuBanner");
            if (path.IsNullOrEmpty())
                return;

            // The prefab is spawned as a child of eventBanner, so SetHordeModeEvent hides it along
            // with that object.
            var prefab = BundleResources.Load<GameObject>(path);
            if (prefab != null && eventBanner != null)
                Instantiate(prefab, eventBanner.transform);
        }
    }
        #endregion
}
