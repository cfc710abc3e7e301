/*
 * Queues a start effect and a message carrying shard counts, the battle-line flag, the HUD board
 * and the targets. Duration is then advanced only to GetResourceStartTime.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using Newtonsoft.Json;
using Melvezo;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class HeimdallTriggerShot : TriggerShotBase
    {
        public HeimdallTriggerShot(TriggerPresentationData trigger, Slot from, List<Slot> targets, int shardCount, int changeShardCount, bool isBattleLineAttack, BattlefieldBoard hud) : base(trigger)
        {
            BattlefieldModule battlefieldModule = Melvezo.GameSystem.FindModule<BattlefieldModule>();

            messages.Add(duration, new TriggerStartEffect() { From = from , Trigger = trigger});

            // IsSpikeBroken is read from BattlefieldModule while the shot is built, so the message
            // carries the state as of construction, not as of playback.
            messages.Add(duration, new HeimdallTriggerMessage() { From = from , Trigger = trigger, ShardCount = shardCount, ChangeShardCount = changeShardCount, IsBattleLineAttack = isBattleLineAttack , BattlefieldBoard = hud, Targets = targets, IsSpikeBroken = battlefieldModule.IsSpikeBroken});

            duration += trigger.TriggerTiming["GetResourceStartTime"];
        }
    }
}
