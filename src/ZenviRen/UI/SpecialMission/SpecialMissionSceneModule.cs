/*
 * Runs when the module is registered. It loads progress, groups every difficulty's chapters by
 * chapter number, picks the page and difficulty to show, dispatches them to the UI and pushes a
 * history entry. A stage ID given at construction decides the page and asks for that mission's add
 * icon. The handlers open a mission's start popup as a history step, build a mission's duel and
 * forward reward popup calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.SpecialMissionMessage;
using ZenviRen.UI.Modal;
using Melvezo;

namespace ZenviRen.UI.SpecialMission
{
    /// <summary>
    /// The special mission screen (state SpecialMission): the chapters of every difficulty, the
    /// start popup of a mission and its duel. A mission given on entering is shown, with its popup
    /// when asked.
    /// </summary>
    public class SpecialMissionSceneModule : Module
    {
        // The screen's parts and its popups, which open on their own messages.
        [SceneObject("SpecialMissionCanvas/SpecialMissionUI")]
        SpecialMissionUI specialMissionUI;
        [SceneObject("SpecialMissionCanvas/StageDifficultyPopup")]
        StageDifficultyPopup stageDifficultyPopup;
        [SceneObject("SpecialMissionCanvas/SpecialMissionRewardPopup")]
        SpecialMissionRewardPopup specialMissionRewardPopup;

        /// <summary>
        /// When null, the page comes from the next Normal mission to clear, and no add icon is
        /// asked for.
        /// </summary>
        readonly int? stageID;
        readonly bool isOpenPopup;

        public SpecialMissionSceneModule(int? stageID, bool isOpenPopup)
        {
            this.stageID = stageID;
            this.isOpenPopup = isOpenPopup;
        }

        public override void OnRegistered()
        {
            // Progress is loaded before any ClearData state is read below.
            SpecialMissionDataManager.LoadProgress();

            // Chapter number -> its chapter of each difficulty, in the difficulties' order.
            var chapterDataListTable = new Dictionary<int, List<SpecialMissionChapterData>>();
            // Each list holds one chapter per difficulty that has that chapter number, in the
            // enum's value order.
            foreach (StageDifficulty difficulty in Enum.GetValues(typeof(StageDifficulty)))
            {
                foreach (var chapter in SpecialMissionDataManager.GetChapterDataTable(difficulty).Values)
                {
                    if (!chapterDataListTable.ContainsKey(chapter.ChapterNumber))
                        chapterDataListTable[chapter.ChapterNumber] = new List<SpecialMissionChapterData>();
                    chapterDataListTable[chapter.ChapterNumber].Add(chapter);
                }
            }

            // The given mission's chapter, else that of the Normal mission to clear next.
            int page = 0;
            var difficultyShown = StageDifficulty.Normal;
            // With no stage given, the lowest Normal mission ID whose state is ToClear is taken;
            // if none matches, FirstOrDefault yields 0.
            var missionID = stageID ?? SpecialMissionDataManager.MissionDataTable.Keys.OrderBy(x => x)
                .FirstOrDefault(x => SpecialMissionDataManager.GetStageDifficultyByID(x) == StageDifficulty.Normal
                    && SpecialMissionDataManager.GetMissionDataByID(x).ClearData.State == StageState.ToClear);
            // When no mission data is found for the ID, page 0 and Normal stay. Otherwise the
            // 1-based chapter number becomes a 0-based page, so chapter 3 gives page 2.
            if (SpecialMissionDataManager.GetMissionDataByID(missionID) != null)
            {
                page = SpecialMissionDataManager.GetChapterNumberByID(missionID) - 1;
                difficultyShown = SpecialMissionDataManager.GetStageDifficultyByID(missionID);
            }

            new SpecialMissionUI.SpecialMissionUIInitialize
            {
                // The chapter numbers are sorted ascending before the table is handed to the UI.
                ChapterDataListTable = chapterDataListTable.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value),
                Page = page,
                Difficulty = difficultyShown,
            }.Dispatch();

            new UIHistoryModule.PushHistory
            {
                Name = "SpecialMission",
                NameKey = "Text/UIHistory/UIHistoryData/Name/SpecialMission",
            }.Dispatch();

            if (stageID.HasValue)
            {
                new ShowSpecialMissionAddIcon { StageID = stageID.Value, IsOpenPopup = isOpenPopup }.Dispatch();
            }
        }

        /// <summary>
        /// The popup is a step of the screen's history: closing it drops the step, starting the
        /// mission clears the history.
        /// </summary>
        [Handler]
        void OnHandle(ShowSpecialMissionPopUp msg)
        {
            int missionID = msg.StageID;
            // The lookup runs inside the action, so each run reads the mission data as it is at
            // that moment. PageNum uses the same chapter-to-page rule as above.
            Action open = () =>
            {
                var mission = SpecialMissionDataManager.GetMissionDataByID(missionID);
                new ModalModule.OpenMissionStartMessage
                {
                    TitleKey = mission.TitleKey,
                    DescKey = mission.CommentKey,
                    PageNum = SpecialMissionDataManager.GetChapterNumberByID(missionID) - 1,
                    StageID = missionID,
                    StageNum = mission.Number,
                    Leader = mission.OpponentLeader,
                    OnClose = () => new MVStateModule.PopHistory().Dispatch(),
                    OnConfirm = () => new MVStateModule.ClearHistory().Dispatch(),
                }.Dispatch();
            };

            // The same action goes into the history and is then run once here, which opens the
            // popup now.
            new MVStateModule.AddHistory { Name = "Popup", Action = open }.Dispatch();
            open();
        }

        [Handler]
        void OnHandle(RequestSpecialMissionStart msg)
        {
            // The duel is built from the mission data of the requested stage ID.
            DuelFactory.CreateDuel(SpecialMissionDataManager.GetMissionDataByID(msg.StageID));
        }

        [Handler]
        void OnHandle(SpecialMissionUI.SpecialMissionRewardPopupCall msg)
        {
            new SpecialMissionRewardPopup.Show { ChapterData = msg.ChapterData }.Dispatch();
        }
    }
}
