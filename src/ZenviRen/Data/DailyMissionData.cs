using EvtaRel;
using ZenviRen.UI;

namespace ZenviRen.Data
{
    /// <summary>
    /// A daily mission of Data/DailyMissionData, by Name: ObjectiveCount times the objective of
    /// ObjectiveType on ObjectiveTarget (with ObjectiveCondition), from MinLevel on, under the
    /// feature Feature; its reward is RewardName, a row of the reward table. MoveTo is the screen
    /// where it is played (None: no move button). A unique mission is given once, not every day.
    /// </summary>
    public class DailyMissionData
    {
        public string Name;
        public string TitleKey;
        public string Feature;
        public bool IsUnique;
        public int MinLevel;
        public MVStateModule.State MoveTo;
        public ObjectiveType ObjectiveType;
        public string ObjectiveTarget;
        public string ObjectiveCondition;
        public int ObjectiveCount;
        public string RewardName;
    }

    /// <summary>
    /// A daily mission as the user has it today: its progress (CurrentCount), whether its reward
    /// was taken (IsDone) and whether it is offered (IsDisable); a row of the mission popup.
    /// </summary>
    public class DailyMissionItem : IScrollItemData
    {
        public DailyMissionData Data { get; private set; }
        public int CurrentCount;
        public bool IsDone;
        public bool IsDisable;

        public DailyMissionItem(DailyMissionData data)
        {
            Data = data;
        }

        /// <summary>
        /// The goal is reached and the reward waits to be taken.
        /// </summary>
        public bool IsCompleted()
        {
            return IsDone == false && CurrentCount >= Data.ObjectiveCount;
        }

        /// <summary>
        /// Nothing is left to play: the goal is reached (its reward taken or not).
        /// </summary>
        public bool IsCleared()
        {
            return IsDone || CurrentCount >= Data.ObjectiveCount;
        }
    }
}
