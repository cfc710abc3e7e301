using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using SELRINOR.Network;
using SilvervineServerEngine;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ProductData = ZenviRen.UI.ProductData;

namespace ZenviRen
{
    /// <summary>
    /// The events the server announces (event news) and the event quests of those that link to a
    /// quest group: each quest's goals and progress, its reward claimed once all goals are
    /// reached, and the group's final reward claimed once every quest's is.
    /// </summary>
    public class EventNewsModule : Module
    {
        /// <summary>
        /// True when the event's quest group has a reward to claim.
        /// </summary>
        public class ReddotQuery : QueryBase
        {
            public string EventName;
        }

        [Injection]
        ServerDataModule serverData;
        [Injection]
        RPCModule rpc;

        List<EventNewsItem> eventNewsItems = new List<EventNewsItem>();

        /// <summary>
        /// The news from the server; callback runs once they are in.
        /// </summary>
        public void Sync(Action callback)
        {
            rpc.Account.ReadEventNewsAsync(result =>
            {
                eventNewsItems = result.eventNews;
                callback();
            }, error => Trace.Error("Account.ReadEventNewsAsync is Failed:" + error.msg));
        }

        /// <summary>
        /// The news open now: begun, and not ended.
        /// </summary>
        public List<EventNewsItem> GetEventNewsItems()
        {
            var now = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            return eventNewsItems.Where(x => x.StartTime <= now && (x.EndTime == null || now < x.EndTime.Value)).ToList();
        }

        public List<EventQuestScrollData> GetQuestScrollDataList(EventNewsItem eventNewsItem)
        {
            return EventQuestDataRepository.GetQuestDatas(eventNewsItem.LinkTarget).Select(quest =>
            {
                var progress = GetProgress(quest);
                return new EventQuestScrollData
                {
                    EventNewsItem = eventNewsItem,
                    QuestName = quest.Name,
                    EventQuestUIData = new EventQuestUIData
                    {
                        ID = quest.ID,
                        TitleKey = quest.TitleKey,
                        CommentKey = quest.CommentKey,
                        RewardList = RewardDataRepository.GetAvilableRewardList(quest.RewardName) ?? new List<ProductData>(),
                    },
                    ObjectiveDataList = quest.ObjectiveDatas.Select((objective, i) => new EventQuestObjectiveUIData
                    {
                        ID = i,
                        DescriptionKey = DB.MissionObjectiveDataRepository.GetObjectiveDescKey(objective.Type),
                        ProgressCount = progress[i],
                        MaxCount = objective.Count,
                    }).ToList(),
                    IsReceive = IsQuestRewarded(quest.Name),
                };
            }).ToList();
        }

        /// <summary>
        /// The group's final reward.
        /// </summary>
        public List<ProductData> GetGroupRewardList(string group)
        {
            EventQuestGroupData groupData;
            if (!EventQuestDataRepository.EventQuestGroupDatas.TryGetValue(group, out groupData))
                return new List<ProductData>();
            return RewardDataRepository.GetAvilableRewardList(groupData.RewardName) ?? new List<ProductData>();
        }

        public bool IsGroupRewarded(string group)
        {
            var row = serverData.User.QuestEvent.ReadByKey(group);
            return row != null && row.rewardedTime != null;
        }

        /// <summary>
        /// The goals' counts, each up to its goal.
        /// </summary>
        List<int> GetProgress(EventQuestData quest)
        {
            var row = serverData.User.Quest.ReadByKey(quest.Name);
            return quest.ObjectiveDatas.Select((objective, i) =>
                row == null || row.progress == null || i >= row.progress.Count ? 0 : Math.Min(row.progress[i], objective.Count)).ToList();
        }

        bool IsQuestRewarded(string questName)
        {
            var row = serverData.User.Quest.ReadByKey(questName);
            return row != null && row.rewardedTime != null;
        }

        bool IsQuestCompleted(EventQuestData quest)
        {
            var progress = GetProgress(quest);
            return quest.ObjectiveDatas.Select((objective, i) => progress[i] >= objective.Count).All(x => x);
        }

        [Handler]
        bool OnQuery(ReddotQuery query)
        {
            var quests = EventQuestDataRepository.GetQuestDatas(query.EventName);
            if (quests.Any(x => !IsQuestRewarded(x.Name) && IsQuestCompleted(x)))
                return true;
            return quests.Count > 0 && quests.All(x => IsQuestRewarded(x.Name)) && !IsGroupRewarded(query.EventName);
        }

        /// <summary>
        /// A quest's reward, given by the server; the quest list and the red dots follow.
        /// </summary>
        [Handler]
        void OnHandle(EventQuestScrollItem.ReceiveReward msg)
        {
            var eventNewsItem = msg.EventNewsItem;
            rpc.Quest.CompleteQuestAsync(msg.QuestName, result =>
            {
                new EventQuestUI.Update { ScrollDataList = GetQuestScrollDataList(eventNewsItem) }.Dispatch();
                new ReddotMessage.SetEventQuestReddotCall().Dispatch();
            }, error => Trace.Error("Quest.CompleteQuestAsync is Failed:" + error.msg));
        }

        /// <summary>
        /// The group's final reward, given by the server.
        /// </summary>
        [RequestHandler]
        void OnRequest(EventQuestUI.ReceiveReward req)
        {
            rpc.Quest.CompleteQuestEventAsync(req.EventNewsData.LinkTarget, result =>
            {
                req.Success = true;
                req.Reply();
                new ReddotMessage.SetEventQuestReddotCall().Dispatch();
            }, error =>
            {
                Trace.Error("Quest.CompleteQuestEventAsync is Failed:" + error.msg);
                req.Success = false;
                req.Reply();
            });
        }
    }
}
