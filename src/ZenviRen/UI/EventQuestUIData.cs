/*
 * Holds a quest's id, its title and comment text keys, and its reward list.
 */
namespace ZenviRen.UI
{
    using System.Collections.Generic;
    using UnityEngine;

    public class EventQuestUIData
    {
        public int ID { get; set; }
        public string TitleKey { get; set; }
        public string CommentKey { get; set; }
        public List<ProductData> RewardList { get; set; }
    }
}
