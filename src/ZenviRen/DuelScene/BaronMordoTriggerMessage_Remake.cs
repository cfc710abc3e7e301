/*
 * Non-trigger presentation message holding a source slot, leader targets, and timings and prefabs
 * keyed by name; PlayDamaged defaults to true.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class BaronMordoTriggerMessage_Remake : PresentationMessageBase
    {
        public Slot From;
        public List<Leader> LeaderTargets;
        public Dictionary<string, float> Timing;
        public Dictionary<string, TriggerPrefab> Prefab;
        public bool PlayDamaged = true;
    }
}
