/*
 * Drives a chapter screen through dispatched messages. An initialize message supplies a table from
 * chapter number to per-difficulty chapter data, and those chapters fill a paged scroll view. Each
 * index change either loads that chapter into the header texts, buttons and red dots through
 * SetData, or snaps back when the chapter is locked at the current difficulty. Difficulty changes
 * go through OnChangeDifficulty, which updates the labels and broadcasts the new difficulty to the
 * chapter items. Locks are resolved by unlock-progress queries whose keys combine difficulty and
 * chapter number, and a query that nobody answers counts as unlocked.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.ReddotIndicator;
using ZenviRen.SpecialMissionMessage;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using EvtaRel.Duel;
using DG.Tweening;
using Melvezo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
    public class SpecialMissionUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Carries the chapter table, a zero-based page to open and the difficulty to open it at;
        /// if that page is locked at that difficulty, page 0 at Normal is used instead.
        /// </summary>
        public class SpecialMissionUIInitialize : MessageBase
        {
            public Dictionary<int, List<SpecialMissionChapterData>> ChapterDataListTable { get; set; }

            public int Page { get; set; }
            public StageDifficulty Difficulty { get; set; }
        }

        public class SpecialMissionRewardPopupCall : MessageBase
        {
            public SpecialMissionChapterData ChapterData;
        }

        /// <summary>
        /// Asks this panel to scroll to a zero-based chapter index over 0.5 s; history entries
        /// dispatch it to restore a scroll position.
        /// </summary>
        public class MoveToItem : MessageBase
        {
            public int Index;
        }

        #region Module
        [Injection] StoryHistoryModule storyModule;
        #endregion

        #region State
        [SceneObject("./TitleGroup")] StateSelector_V3 TitleGroupState;
        #endregion

        #region Component
        [SceneObject("./ChapterNumberText")] Text chapterNumberText;
        [SceneObject("./ChapterTitleText")] Text chapterTitleText;
        [SceneObject("./StageArrowButton_L")] Button leftButton;
        [SceneObject("./StageArrowButton_R")] Button rightButton;
        [SceneObject("./ScrollRect")] MVScrollRect scrollRect;
        [SceneObject("./ScrollRect/Content")] HorizontalLayoutGroup layoutGroup;
        [SceneObject("./ScrollRect/SlotSample")] RectTransform slotSample;

        [SceneObject("./CollectionButton")] Button collectionButton;
        [SceneObject("./CollectionButton")] StatusSelector collectionStatus;
        [SceneObject("./CollectionButton/Text")] Text collectionButtonText;

        [SceneObject("./DifficultyGroup")] StatusSelector dfficultyGroup;
        [SceneObject("./DifficultyButton")] Button dfficultyButton;
        [SceneObject("./DifficultyButton/Button/Text")] Text dfficultyButtonText;

        [SceneObject("./AccomplishmentText")] Text submissionText;
        [SceneObject("./BlackCover")] Image blackCover;
        #endregion

        #region Member

        /// <summary>
        /// isMuted silences the page-turn sound while the initial data is set; isInitedScrollRect
        /// keeps index changes raised before initialization finishes out of the history.
        /// </summary>
        bool isMuted;
        bool isInitedScrollRect;
        #endregion

        #region Member
        // 대분류에 해당하는 챕터들의 정보.
        Dictionary<int, List<SpecialMissionChapterData>> chapterDataListTable;

        // 현재 선택된 챕터의 정보.
        List<SpecialMissionChapterData> chapterDataList;

        StageDifficulty difficulty;
        /// <summary>
        /// Null until SetData has run. The list position equal to the numeric value of difficulty
        /// holds the data for that difficulty.
        /// </summary>
        SpecialMissionChapterData currentChapterData
        {
            get
            {
                if (chapterDataList == null)
                    return null;

                return chapterDataList[(int)difficulty];
            }
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();

            leftButton.onClick.AddListener(() =>
            {
                scrollRect.MoveToPrevItem();
                SoundModule.PlayUISound(UISound.Click, leftButton.gameObject);
            });

            rightButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, rightButton.gameObject);

                // Chapter numbers start at 1, so the next chapter is current + 1; if that chapter
                // is locked, the unlock message is shown and the scroll does not move.
                var isState = IsUnlockMode(currentChapterData.ChapterNumber + 1, true, difficulty);
                if (isState == false)
                    return;

                scrollRect.MoveToNextItem();
            });

            collectionButton.onClick.AddListener(() =>
            {
                SpecialMissionRewardPopupCall call = new SpecialMissionRewardPopupCall();
                call.ChapterData = currentChapterData;
                call.Dispatch();
                SoundModule.PlayUISound(UISound.Click, collectionButton.gameObject);
            });

            dfficultyButton.onClick.AddListener(() =>
            {
                StageDifficultyPopup.Show call = new StageDifficultyPopup.Show();
                call.Difficulty = difficulty;
                // The popup receives the highest difficulty unlocked for the current chapter.
                call.UnlockMode = GetUnlockMode(currentChapterData.ChapterNumber);
                call.Dispatch();
                SoundModule.PlayUISound(UISound.Click, dfficultyButton);
            });
        }

        protected override void Start()
        {
            base.Start();

            int space;
            // Padding of half the leftover width on each side centres one slot in the viewport,
            // and spacing of the whole leftover keeps neighbours outside it; for example, a
            // viewport of 720 and a slot of 600 give padding 60 and spacing 120. On screens wider
            // than 9:16 (aspect 0.5625), the spacing also grows by the screen width beyond 720.
            space = (int)scrollRect.viewport.rect.width - (int)slotSample.rect.width;
            layoutGroup.padding.left = space / 2;
            layoutGroup.padding.right = space / 2;
            if (Camera.main.aspect > 0.5625f)
                space += Screen.width - 720;
            layoutGroup.spacing = space;

            scrollRect.Init();
        }

        [Handler]
        void OnInitialize(SpecialMissionUIInitialize msg)
        {
            // 1. 챕터 데이터 준비.
            chapterDataListTable = msg.ChapterDataListTable;

            // Page is zero-based and chapters are one-based, hence the +1; this check shows no
            // message.
            var isUnlocked = IsUnlockMode(msg.Page + 1, false, msg.Difficulty);
            if (isUnlocked == false)
            {
                msg.Difficulty = StageDifficulty.Normal;
                msg.Page = 0;
            }

            difficulty = msg.Difficulty;

            isMuted = true;

            // 2. 스크롤 뷰에 그리기 위한 데이터를 준비.
            scrollRect.onIndexChanged.RemoveAllListeners();
            // Listeners are cleared just above so repeated initializes do not stack them. Index i
            // is chapter i + 1; the page-turn sound is skipped while isMuted is set or when the
            // index still points at the current chapter.
            scrollRect.onIndexChanged.AddListener((index) =>
            {
                if (isMuted == false)
                {
                    if (currentChapterData.ChapterNumber != index + 1)
                        SoundModule.PlaySoundGroup("UI_Page_TurnOver");
                }

                bool state = IsUnlockMode(index + 1, true, difficulty);

                int scrollItemIndex;
                if (state == false)
                {
                    // state 를 false 로 바꿀 수 있는건, 
                    // 1. 우측 버튼으로 차단됐을 때. scrollRect.AutoMove 로 이미 이동중일텐데 무시됨.
                    // 2. 난이도 버튼으로 특정 챕터에 난이도가 잠겼을 때.

                    int newIndex = currentChapterData.ChapterNumber - 1;
                    // Jumps back without animation to the chapter still held in chapterDataList,
                    // so the header keeps showing the last unlocked chapter.
                    scrollRect.MoveToItem(newIndex, 0);
                    scrollItemIndex = newIndex;
                }
                else
                {
                    SetData(chapterDataListTable[index + 1]);
                    scrollItemIndex = index;
                }

                if (isInitedScrollRect == false)
                    return;

                // After initialization, each index change pushes a history entry whose action
                // re-dispatches MoveToItem with the index actually shown, so going back restores
                // that chapter.
                MVStateModule.AddHistory history = new MVStateModule.AddHistory();
                history.Name = "Scroll";
                history.Action = () =>
                {
                    MoveToItem moveMsg = new MoveToItem();
                    moveMsg.Index = scrollItemIndex;
                    moveMsg.Dispatch();
                };
                history.Dispatch();
            });
            List<IScrollItemData> scrollItemDataList = new List<IScrollItemData>();
            // One scroll item per table entry, in enumeration order, each holding every difficulty
            // of that chapter.
            foreach (var item in chapterDataListTable)
                scrollItemDataList.Add(new ChapterScrollData() { ChapterDataList = item.Value });
            scrollRect.SetData(scrollItemDataList, 0.01f, msg.Page);

            isMuted = false;
            isInitedScrollRect = true;
        }

        [Handler]
        void Handler(MoveToItem msg)
        {
            scrollRect.MoveToItem(msg.Index, 0.5f);
        }

        [Handler]
        void Handler(SceneTransition.CompletedTransition msg)
        {
            // Fades the black cover out after a scene transition and only then stops it catching
            // raycasts, so input stays blocked during the fade.
            var tweener = blackCover.DOFade(0.0f, 0.5f);
            tweener.OnComplete(() =>
            {
                blackCover.raycastTarget = false;
            });
        }

        #region Function

        [Handler]
        IEnumerator OnShowAddIcon(ShowSpecialMissionAddIcon msg)
        {
            int stageID = msg.StageID;
            var data = SpecialMissionDataManager.GetMissionDataByID(stageID);
            int chapterNumber = SpecialMissionDataManager.GetChapterNumberByID(data.ID) - 1; //DB 시작이 1부터라 -1
            // Switches difficulty and jumps to the chapter instantly, then waits one update before
            // searching the scroll items for the stage object.
            OnChangeDifficulty(SpecialMissionDataManager.GetStageDifficultyByID(stageID));
            scrollRect.MoveToItem(chapterNumber, 0.0f);

            yield return WaitFor.Update();

            //연출 시작
            FindStageObjectQuery query = new FindStageObjectQuery();
            query.StageNumber = data.Number;
            // Stops without a popup if no stage item with that number is found in the chapter.
            if (query.Query() == false)
                yield break;

            if (msg.IsOpenPopup)
            {
                bool isNewStage = false;
                this.difficulty = SpecialMissionDataManager.GetStageDifficultyByID(stageID);

                // The stage counts as new only if it directly follows the highest finished stage
                // at this difficulty; if that query goes unanswered, it is not new.
                var getMaxFinishedStageIDQuery = new StoryHistoryModule.GetMaxFinishedQuery(DuelType.SpecialMission, this.difficulty);
                if (getMaxFinishedStageIDQuery.Query() == true)
                {
                    isNewStage = stageID == getMaxFinishedStageIDQuery.LastID + 1;
                }

                string presentationKey = "SP_UnLock_Presentation";
                var module = GameSystem.FindModule<PlayerPrefsModule>();
                // The saved key holds the stage id whose unlock presentation last played, so the
                // same stage does not replay it while it is still the saved one.
                bool isSave = module.GetInt(presentationKey) == stageID;

                if (isNewStage && isSave == false)
                {
                    module.SaveIntIfChanged(presentationKey, stageID);

                    GameObject go = query.FoundGameObject;
                    var presentation = go.GetComponent<StageInfoItemPresentation>();
                    presentation.Init_NotCleared();

                    yield return WaitFor.OnDisplaying();

                    var stageButton = go.FindDownward<Button>();
                    // The stage button stays disabled while the presentation plays and is
                    // re-enabled in its callback, after the popup is requested.
                    stageButton.enabled = false;
                    presentation.Play_Presentation(this.difficulty, () =>
                    {
                        ShowSpecialMissionPopUp popup = new ShowSpecialMissionPopUp();
                        popup.StageID = stageID;
                        popup.Dispatch();

                        stageButton.enabled = true;
                    });
                    yield break;
                }
            }
            // When no new-stage presentation plays, the popup opens one second after the screen is
            // displayed.
            yield return WaitFor.OnDisplaying();

            yield return WaitFor.Seconds(1.0f);

            ShowSpecialMissionPopUp call = new ShowSpecialMissionPopUp();
            call.StageID = stageID;
            call.Dispatch();
        }

        [Handler]
        void OnHandle(ChangePage msg)
        {
            // Ten stages per chapter, numbered from 1: stage 23 gives 23 / 10 - 0 = index 2, while
            // stage 20, a multiple of ten, gives 20 / 10 - 1 = index 1, so stages 1 to 10 fall on
            // index 0.
            var number = msg.StageNumber % 10 != 0 ? 0 : 1;
            var chapterNumber = (msg.StageNumber / 10) - number;
            scrollRect.MoveToItem(chapterNumber, msg.IsImmediate ? 0.0f : 0.5f);
        }

        [Handler]
        bool OnFindStageObject(FindStageObjectQuery query)
        {
            var number = query.StageNumber % 10 != 0 ? 0 : 1;
            var chapterNumber = (query.StageNumber / 10) - number;

            // Finds the chapter item as a child named with its zero-based index.
            var tr = scrollRect.transform.FindChildByName(chapterNumber.ToString());

            var stageInfoItems = new List<StageInfoItem>(tr.GetComponentsInChildren<StageInfoItem>());
            var foundItem = stageInfoItems.Find(item => item.StageNumber == query.StageNumber);
            if (foundItem == null)
                return false;

            query.FoundGameObject = foundItem.gameObject;
            return true;
        }
        #endregion

        #region Function
        [Handler]
        void OnHandler(ChapterScrollItem.SetDataComplete msg)
        {
            // Reapplies the current difficulty once a chapter item has filled in its data, so
            // newly built items match the selection.
            OnChangeDifficulty(difficulty);
        }

        [Handler]
        void OnHandle(SpecialMissionRewardPopup.Hide msg)
        {
            UpdateReddot();
        }

        void SetData(List<SpecialMissionChapterData> chapterDataList)
        {
            this.chapterDataList = chapterDataList;

            chapterNumberText.SetTextTranslator("Text/SpecialMission/ChapterTitle", currentChapterData.ChapterNumber);
            chapterTitleText.SetTextTranslator(currentChapterData.NameKey);

            SetSubmissionCountText(submissionText, chapterDataList[(int)difficulty].Missions);

            leftButton.interactable = currentChapterData.ChapterNumber > 1;
            // Left is enabled from chapter 2 on, and right up to the last chapter, counted by the
            // size of the table.
            rightButton.interactable = currentChapterData.ChapterNumber < chapterDataListTable.Count;

            // 완료도 텍스트
            collectionButtonText.SetTextTranslator("Text/Button/SpecialMissionReward", currentChapterData.ChapterNumber);

            OnChangeDifficulty(difficulty);
            UpdateReddot();
        }

        void UpdateReddot()
        {
            // The collection red dot is keyed by the chapter data's Index, and the difficulty
            // button's red dot by the current difficulty alone.
            var num = currentChapterData.Index;
            var module = GameSystem.FindModule<CollectionModule>();
            if (module.HasNotReceivedCardReward(num) || module.HasNotReceivedStarReward(num))
                collectionStatus.Set(ReddotIndicatorModule.NEW_MARK_ON);
            else
                collectionStatus.Set(ReddotIndicatorModule.NEW_MARK_OFF);

            var result = module.HasNotReceivedSpecialMissionReward(difficulty);
            var difficultyButtonReddot = dfficultyButton.GetComponent<StatusSelector>();
            difficultyButtonReddot.Set(result ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }

        void SetSubmissionCountText(Text text, List<SpecialMissionData> missions)
        {
            // 서브미션 성공 카운트
            int clearCount = 0;
            int subMissionMaxCount = 0;

            foreach (var item in missions)
            {
                clearCount += storyModule.GetSubQuestClearCount(item.ID);
                // Every mission adds three to the maximum; for example, four missions with 3, 2, 0
                // and 1 clears show 6 / 12.
                subMissionMaxCount += 3;
            }

            text.CheckDefaultFont().text = $"{clearCount} / {subMissionMaxCount}";
        }

        [Handler]
        void OnLanguageChanged(ChangeLanguageMessage msg)
        {
            // Reloading the same chapter list re-translates every text for the new language.
            SetData(chapterDataList);
        }

        [Handler]
        void OnHandle(ChangeDifficulty msg)
        {
            // Rejects the change, with an unlock message, if the current chapter is locked at the
            // requested difficulty.
            bool state = IsUnlockMode(currentChapterData.ChapterNumber, true, msg.Difficulty);
            if (state == false)
                return;

            OnChangeDifficulty(msg.Difficulty);
        }

        void OnChangeDifficulty(StageDifficulty difficulty)
        {
            this.difficulty = difficulty;

            dfficultyButtonText.SetTextTranslator(string.Format("Text/SpecialMissionUI/Button/Difficulty/{0}", difficulty));
            chapterNumberText.SetTextTranslator("Text/SpecialMission/ChapterTitle", currentChapterData.ChapterNumber);
            chapterTitleText.SetTextTranslator(currentChapterData.NameKey);

            SetSubmissionCountText(submissionText, chapterDataList[(int)difficulty].Missions);
            // Uses one per-chapter key that does not depend on difficulty; while it is locked, the
            // group and title fall back to a Normal-only look, whatever difficulty is stored.
            bool isHardButtonUnlocked = IsUnlockModeButton(currentChapterData.ChapterNumber, false, difficulty);

            if (isHardButtonUnlocked)
            {
                switch (difficulty)
                {
                    case StageDifficulty.Normal:
                        dfficultyGroup.Set("SelectedNormal");
                        TitleGroupState.Set("Normal");
                        break;
                    case StageDifficulty.Hard:
                        dfficultyGroup.Set("SelectedHard");
                        TitleGroupState.Set("Hard");
                        break;
                    case StageDifficulty.VeryHard:
                        dfficultyGroup.Set("SelectedVeryHard");
                        TitleGroupState.Set("VeryHard");
                        break;
                    // An unlisted difficulty leaves both selectors as they were.
                    default:
                        break;
                }
            }
            else
            {
                dfficultyGroup.Set("NormalStarOnly");
                TitleGroupState.Set("Normal");
            }

            // Broadcasts the difficulty so the chapter scroll items receive it.
            ChapterScrollItem.ChangeDifficulty call = new ChapterScrollItem.ChangeDifficulty();
            call.StageDifficulty = difficulty;
            call.Dispatch();

            UpdateReddot();
        }

        #endregion

        #region lock / unlock mode
        StageDifficulty GetUnlockMode(int chapterNumber)
        {
            // Checked from hardest down, with no messages, so the first unlocked difficulty is
            // returned and Normal is the fallback.
            if (IsUnlockMode(chapterNumber, false, StageDifficulty.VeryHard))
            {
                return StageDifficulty.VeryHard;
            }
            if (IsUnlockMode(chapterNumber, false, StageDifficulty.Hard))
            {
                return StageDifficulty.Hard;
            }
            return StageDifficulty.Normal;
        }

        bool IsUnlockMode(int chapterNumber, bool isShowMsg, StageDifficulty _difficulty)
        {
            // 키 값은 DB + Number로 구성됨.
            string unlockContentsKeyFormat = "SpecialMission{0}";
            // Keys look like SpecialMissionHard3 for chapter 3 at Hard; an unlisted difficulty
            // keeps the Normal format.
            switch (_difficulty)
            {
                case StageDifficulty.Normal:
                    unlockContentsKeyFormat = "SpecialMission{0}";
                    break;
                case StageDifficulty.Hard:
                    unlockContentsKeyFormat = "SpecialMissionHard{0}";
                    break;
                case StageDifficulty.VeryHard:
                    unlockContentsKeyFormat = "SpecialMissionVeryHard{0}";
                    break;
                default:
                    break;
            }

            return IsUnlockChapterContents(unlockContentsKeyFormat, chapterNumber, isShowMsg);
        }

        bool IsUnlockModeButton(int chapterNumber, bool isShowMsg, StageDifficulty _difficulty)
        {
            string unlockContentsKeyFormat = "SpecialMissionHardButton{0}";
            return IsUnlockChapterContents(unlockContentsKeyFormat, chapterNumber, isShowMsg);
        }

        bool IsUnlockChapterContents(string keyFormat, int chapterNumber, bool isShowMsg)
        {
            // Chapter 1 or lower gets no number appended, so its key is the bare prefix, such as
            // SpecialMission.
            string key = string.Format(keyFormat, chapterNumber > 1 ? chapterNumber.ToString() : string.Empty);

            // IsAvailableProgressQuery의 값이 true 라면 가능, false 면 불가능.
            var query = new UnlockMessage.IsAvailableProgressQuery(key, isShowMsg);
            // If no handler answers the query, the content counts as unlocked; if one does answer,
            // its IsAvailable decides.
            bool result = false;
            if (query.Query())
            {
                if (query.IsAvailable)
                    result = true;
            }
            else
            {
                result = true;
            }
            return result;
        }
        #endregion
    }
}
