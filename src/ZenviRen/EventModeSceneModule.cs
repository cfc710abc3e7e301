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
    /// The event screen (state EventMode): as cards, the daily events open now, or the events the
    /// server announces; an event's stages, the start popup of a stage and its duel, or its
    /// quests. An event given on entering is shown at once.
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
        [SceneObject("Root/EventModeCanvas/NotchSupport/EventQuestUI")]
        EventQuestUI eventQuestUI;

        [Injection]
        EventNewsModule eventNewsModule;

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

            new UIHistoryModule.PushHistory
            {
                Name = "EventMode",
                NameKey = "Text/UIHistory/UIHistoryData/Name/EventMode",
            }.Dispatch();

            if (isDailyEvent)
            {
                var now = DateTime.UtcNow;
                Initialize(EventModeDataRepository.GetStageGroupDatas()
                    .Where(x => x.IsDaily && x.IsAvailable(now))
                    .Select(x => (IScrollItemData)CreateScrollData(x, CreateEventNewsItem(x)))
                    .ToList());
            }
            else
            {
                eventNewsModule.Sync(() => Initialize(eventNewsModule.GetEventNewsItems()
                    .Select(CreateScrollData)
                    .Where(x => x != null)
                    .ToList()));
            }
        }

        void Initialize(List<IScrollItemData> scrollDataList)
        {
            new EventModeUI.Initialize
            {
                IsDailyEvent = isDailyEvent,
                EventModeScrollDataList = scrollDataList,
            }.Dispatch();

            var stageGroupData = EventModeDataRepository.GetStageGroupData(stageGroupId);
            if (stageGroupData != null)
            {
                new EventModeUI.MoveToItem { StageGroupId = stageGroupId }.Dispatch();
                ShowStages(stageGroupData, null, stageGroupData.IsDaily);
            }
        }

        /// <summary>
        /// A daily event is not announced: its card shows the event's own texts.
        /// </summary>
        static EventNewsItem CreateEventNewsItem(EventModeStageGroupData stageGroupData)
        {
            return new EventNewsItem
            {
                Title = LocalizationDataRepository.TranslateText(stageGroupData.TitleKey),
                Content = LocalizationDataRepository.TranslateText(stageGroupData.CommentKey),
                LinkTarget = stageGroupData.Id,
                StartTime = stageGroupData.StartTime == null ? Timestamp.MinValue : Timestamp.FromDateTime(stageGroupData.StartTime.Value, Timezone.UTC),
                EndTime = stageGroupData.EndTime == null ? (Timestamp?)null : Timestamp.FromDateTime(stageGroupData.EndTime.Value, Timezone.UTC),
            };
        }

        static EventModeScrollData CreateScrollData(EventModeStageGroupData stageGroupData, EventNewsItem eventNewsItem)
        {
            return new EventModeScrollData
            {
                StageGroupData = stageGroupData,
                EventNewsItem = eventNewsItem,
                DefaultCoverImagePath = stageGroupData.CoverImagePath,
                IsDailyStage = stageGroupData.IsDaily,
                // New while a stage open to the user has plays left.
                IsNewMark = EventModeDataRepository.GetStageDatas(stageGroupData.Id)
                    .Any(x => x.ClearData.State != StageState.NotCleared && x.IsAvailable(x.ClearData.ClearCount)),
            };
        }

        /// <summary>
        /// The card of an announced event: its stages when it links to an event open now, its
        /// quests when it links to a quest group; null for any other.
        /// </summary>
        IScrollItemData CreateScrollData(EventNewsItem eventNewsItem)
        {
            var stageGroupData = EventModeDataRepository.GetStageGroupData(eventNewsItem.LinkTarget);
            if (stageGroupData != null)
                return stageGroupData.IsAvailable(DateTime.UtcNow) ? CreateScrollData(stageGroupData, eventNewsItem) : null;

            if (!EventQuestDataRepository.EventQuestGroupDatas.ContainsKey(eventNewsItem.LinkTarget))
                return null;

            var quests = eventNewsModule.GetQuestScrollDataList(eventNewsItem);
            return new EventNewsScrollData
            {
                EventNewsItem = eventNewsItem,
                ClearCount = quests.Count(x => x.IsReceive),
                MaxCount = quests.Count,
                IsNewMark = new EventNewsModule.ReddotQuery { EventName = eventNewsItem.LinkTarget }.Query(),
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
        void OnHandle(EventModeScrollItem.SelectEventNews msg)
        {
            var group = msg.EventNewsItem.LinkTarget;
            new EventQuestUI.Initialize
            {
                EventNewsData = msg.EventNewsItem,
                RewardData = eventNewsModule.GetGroupRewardList(group),
                ScrollDataList = eventNewsModule.GetQuestScrollDataList(msg.EventNewsItem),
                IsReceive = eventNewsModule.IsGroupRewarded(group),
                CoverImage = msg.CoverImageTexture,
            }.Dispatch();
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
                return eventNewsModule.IsGroupRewarded(query.EventScrollData.EventNewsItem.LinkTarget);

            return EventModeDataRepository.GetStageDatas(eventModeScrollData.StageGroupData.Id)
                .All(x => !x.IsAvailable(x.ClearData.ClearCount));
        }
    }
}
