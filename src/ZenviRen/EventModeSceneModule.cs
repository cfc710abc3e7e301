using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using SilvervineServerEngine;
using UnityEngine;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ZenviRen.UI.Modal;

namespace ZenviRen
{
    /// <summary>
    /// The event screen (state EventMode): the events open now, daily ones or the others, as
    /// cards; an event's stages, the start popup of a stage and its duel. An event given on
    /// entering is shown at once.
    /// </summary>
    public class EventModeSceneModule : Module
    {
        /// <summary>
        /// The confirm button of a stage's start popup: the stage's duel starts, bought with the
        /// stage's entrance ticket when asked.
        /// </summary>
        public class StartStage : MessageBase
        {
            public int StageId;
            public bool isUsingEntranceTicket;
        }

        /// <summary>
        /// True when the card's event is over for the user: no play of its stages is left.
        /// </summary>
        public class GetComplete : QueryBase
        {
            public EventScrollData EventScrollData;
        }

        // The screen's parts.
        [SceneObject("Root/EventModeCanvas/NotchSupport/EventModeUI")]
        EventModeUI eventModeUI;
        [SceneObject("Root/EventModeCanvas/NotchSupport/EventStageUI")]
        EventStageUI eventStageUI;

        readonly string stageGroupId;
        readonly bool isDailyEvent;

        public EventModeSceneModule(string stageGroupId, bool isDailyEvent)
        {
            this.stageGroupId = stageGroupId;
            this.isDailyEvent = isDailyEvent;
        }

        public override void OnRegistered()
        {
            EventModeDataRepository.LoadProgress();

            var now = DateTime.UtcNow;
            var scrollDataList = EventModeDataRepository.GetStageGroupDatas()
                .Where(x => x.IsDaily == isDailyEvent && x.IsAvailable(now))
                .Select(x => (IScrollItemData)CreateScrollData(x))
                .ToList();
            new EventModeUI.Initialize
            {
                IsDailyEvent = isDailyEvent,
                EventModeScrollDataList = scrollDataList,
            }.Dispatch();

            new UIHistoryModule.PushHistory
            {
                Name = "EventMode",
                NameKey = "Text/UIHistory/UIHistoryData/Name/EventMode",
            }.Dispatch();

            var stageGroupData = EventModeDataRepository.GetStageGroupData(stageGroupId);
            if (stageGroupData != null)
            {
                new EventModeUI.MoveToItem { StageGroupId = stageGroupId }.Dispatch();
                ShowStages(stageGroupData, null, stageGroupData.IsDaily);
            }
        }

        static EventModeScrollData CreateScrollData(EventModeStageGroupData stageGroupData)
        {
            return new EventModeScrollData
            {
                StageGroupData = stageGroupData,
                EventNewsItem = new EventNewsItem
                {
                    Title = LocalizationDataRepository.TranslateText(stageGroupData.TitleKey),
                    Content = LocalizationDataRepository.TranslateText(stageGroupData.CommentKey),
                    LinkTarget = stageGroupData.Id,
                    StartTime = stageGroupData.StartTime == null ? Timestamp.MinValue : Timestamp.FromDateTime(stageGroupData.StartTime.Value, Timezone.UTC),
                    EndTime = stageGroupData.EndTime == null ? (Timestamp?)null : Timestamp.FromDateTime(stageGroupData.EndTime.Value, Timezone.UTC),
                },
                DefaultCoverImagePath = stageGroupData.CoverImagePath,
                IsDailyStage = stageGroupData.IsDaily,
                // New while a stage open to the user has plays left.
                IsNewMark = EventModeDataRepository.GetStageDatas(stageGroupData.Id)
                    .Any(x => x.ClearData.State != StageState.NotCleared && x.IsAvailable(x.ClearData.ClearCount)),
            };
        }

        void ShowStages(EventModeStageGroupData stageGroupData, Texture2D coverImage, bool isDailyStage)
        {
            new EventStageUI.Initialize
            {
                EventModeData = stageGroupData,
                StageScrollDataList = EventModeDataRepository.GetStageDatas(stageGroupData.Id)
                    .Select(x => new EventStageScrollData
                    {
                        StageData = x,
                        CardName = x.OpponentLeader,
                        ClearCount = x.ClearData.ClearCount,
                        IsDailyStage = isDailyStage,
                    })
                    .ToList(),
                CoverImage = coverImage,
            }.Dispatch();
        }

        /// <summary>
        /// The popup is a step of the screen's history: closing it drops the step, starting the
        /// stage clears the history.
        /// </summary>
        void OpenStartPopup(int stageId, bool useEntranceTicket)
        {
            new ModalModule.OpenEventModeStartMessage
            {
                StageID = stageId,
                UseEntranceTicket = useEntranceTicket,
                OnClose = () => new MVStateModule.PopHistory().Dispatch(),
                OnConfirm = () => new MVStateModule.ClearHistory().Dispatch(),
            }.Dispatch();
        }

        [Handler]
        void OnHandle(EventModeScrollItem.SelectEventMode msg)
        {
            ShowStages(EventModeDataRepository.GetStageGroupData(msg.StageGroupId), msg.CoverImageTexture, msg.IsDailyStage);
        }

        [Handler]
        void OnHandle(EventStageScrollItem.SelectEventStage msg)
        {
            OpenStartPopup(msg.StageDataID, msg.UseEntranceTicket);
        }

        /// <summary>
        /// A stage with no play left: the ticket bought pays the play the popup starts.
        /// </summary>
        [Handler]
        void OnHandle(StageTicketPurchasePopup.PuhrchaseTicket msg)
        {
            int stageId = msg.StageID;
            Action open = () => OpenStartPopup(stageId, true);
            new MVStateModule.AddHistory { Name = "Popup2", Action = open }.Dispatch();
            open();
        }

        [Handler]
        void OnHandle(StartStage msg)
        {
            DuelFactory.CreateDuel(EventModeDataRepository.GetStageData(msg.StageId), msg.isUsingEntranceTicket);
        }

        [Handler]
        bool OnQuery(GetComplete query)
        {
            var eventModeScrollData = query.EventScrollData as EventModeScrollData;
            if (eventModeScrollData == null)
                return false;

            return EventModeDataRepository.GetStageDatas(eventModeScrollData.StageGroupData.Id)
                .All(x => !x.IsAvailable(x.ClearData.ClearCount));
        }
    }
}
