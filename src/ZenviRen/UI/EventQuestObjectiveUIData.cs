/*
 * Holds one quest objective's description key and progress counts, which EventQuestObjectiveItem
 * displays.
 */
namespace ZenviRen.UI
{
    using Melvezo;
    using SilvervineServerEngine;
    using UnityEngine;

    public class EventQuestObjectiveUIData
    {
        public int ID { get; set; }
        public string DescriptionKey { get; set; }
        public int ProgressCount { get; set; }
        public int MaxCount { get; set; }
    }
}
