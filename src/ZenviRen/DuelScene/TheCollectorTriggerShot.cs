/*
 * Queues a start effect and a message carrying the outcome, player side, HUD board, shard count
 * and battle-line flag. Duration is then advanced by a timing entry chosen by the outcome.
 */
using EvtaRel.Duel;
using Newtonsoft.Json;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class TheCollectorTriggerShot : TriggerShotBase
    {
        public TheCollectorTriggerShot(TriggerPresentationData trigger, Slot from, bool isSuccess, bool isMyPlayer, BattlefieldBoard hud, int shardCount, int changeShardCount, bool isBattleLineAttack) : base(trigger)
        {
            var timing = trigger.TriggerTiming;

            messages.Add(duration, new TriggerStartEffect() { From = from, Trigger = trigger });

            messages.Add(duration, new TheCollectorTriggerMessage() { From = from, Trigger = trigger, IsSuccess = isSuccess, BattlefieldBoard = hud, IsMyPlayer = isMyPlayer, ShardCount = shardCount, IsBattleLineAttack = isBattleLineAttack });

            // Success and failure have separate total lengths in the timing table. Only the key
            // for the branch taken is read, so that key must exist.
            if(isSuccess)
            {
                duration += timing["TotalDurationSuccess"];
            }
            else
            {
                duration += timing["TotalDurationFailure"];
            }
        }


    }
}
