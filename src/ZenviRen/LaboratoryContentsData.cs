/*
 * Plain data holder for one laboratory entry: its duel type, start time and optional end time, two
 * reward flags, and the start and reward-claim callbacks.
 */
using System;
using ZenviRen.UI;

namespace ZenviRen
{
    public class LaboratoryContentsData
    {
        public EvtaRel.Duel.DuelType DuelType;
        public SilvervineServerEngine.Timestamp StartTime;
        public SilvervineServerEngine.Timestamp? EndTime;
        public bool IsReward;
        public bool IsReceiveReward;
        public Action OnClickStart;
        public Action OnClickReceiveReward;
    }
}
