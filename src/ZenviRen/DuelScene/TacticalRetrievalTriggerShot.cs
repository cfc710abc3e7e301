/*
 * Queues a single message carrying the source slot, shard counts, battle-line flag and HUD board,
 * with no separate start effect. Duration is advanced by the trigger's overall Duration rather
 * than a timing-table entry.
 */
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class TacticalRetrievalTriggerShot : TriggerShotBase
    {
        public TacticalRetrievalTriggerShot(TriggerPresentationData trigger, Slot from, int shardCount, int changeShardCount, bool isBattleLineAttack, BattlefieldBoard hud) : base(trigger)
        {
            messages.Add(duration, new TacticalRetrievalTriggerMessage() { From = from, Trigger = trigger, ShardCount = shardCount, ChangeShardCount = changeShardCount, IsBattleLineAttack = isBattleLineAttack, BattlefieldBoard = hud });

            duration += trigger.Duration;
        }
    }
}
