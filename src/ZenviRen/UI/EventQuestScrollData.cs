namespace ZenviRen.UI
{
    using ZenviRen.Protocol;
    using Melvezo;
    using System.Collections.Generic;

    /// <summary>
    /// 이벤트퀘스트 스크롤리스트의 데이터
    /// </summary>
    public class EventQuestScrollData : IScrollItemData
    {
        /// <summary>
        /// 이벤트퀘스트 그룹네임 (구 이벤트뉴스아이템)
        /// </summary>
        public EventNewsItem EventNewsItem;

        /// <summary>
        /// 이벤트퀘스트 개별네임
        /// </summary>
        public string QuestName;

        /// <summary>
        /// 이벤트퀘스트의 UI 데이터
        /// </summary>
        public EventQuestUIData EventQuestUIData;

        /// <summary>
        /// 이벤트퀘스트의 목표들
        /// </summary>
        public List<EventQuestObjectiveUIData> ObjectiveDataList = new List<EventQuestObjectiveUIData>();

        /// <summary>
        /// 보상이 들어오면 true
        /// </summary>
        public bool IsReceive;
    }
}
