using System.Collections.Generic;
using EvtaRel;

namespace ZenviRen.Data
{
    /// <summary>
    /// One goal of an event quest: Count times the objective of Type on Target (with Condition),
    /// as the mission tables describe it.
    /// </summary>
    public class QuestObjectiveData
    {
        public ObjectiveType Type;
        public string Target;
        public string Condition;
        public int Count;
    }

    /// <summary>
    /// A quest of an event quest group: its goals, all to reach, and its reward (RewardName, a
    /// row of the reward table), claimed once.
    /// </summary>
    public class EventQuestData
    {
        public string Name;
        public string Group;
        public int ID;
        public string TitleKey;
        public string CommentKey;
        public string RewardName;
        public List<QuestObjectiveData> ObjectiveDatas = new List<QuestObjectiveData>();
    }

    /// <summary>
    /// An event quest group, the event of a news item with its name as link target: its quests,
    /// and the reward (RewardName, a row of the reward table) claimed once every quest's is.
    /// </summary>
    public class EventQuestGroupData
    {
        public string Name;
        public string TitleKey;
        public string RewardName;
    }
}
