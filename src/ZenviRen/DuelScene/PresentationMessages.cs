using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Duel;
using DG.Tweening;
using UnityEngine;

namespace  ZenviRen.DuelScene
{
    public class SimpleHitMessage         : TriggerPresentationMessageBase { }
    public class DarkElfSorcererTriggerMessage : TriggerPresentationMessageBase { }
    public class BreatheFireMessage       : TriggerPresentationMessageBase { }
    /// <summary>
    /// The arrow style comes from ProjectileData rather than from the message type.
    /// </summary>
    public class ShootArrowMessage        : TriggerPresentationMessageBase {
        public ProjectileBaseData ProjectileData; // For visually differentiated display of arrows in conditions
    }
    public class DiamondBackTriggerMessage : TriggerPresentationMessageBase {
        public float HitEffectStartDelay;
    }
    public class ThrowKnifeMessage        : TriggerPresentationMessageBase { }
    public class BeamToCharacterMessage   : TriggerPresentationMessageBase { 
        public PlayerNo MyPlayerNo; // Used in determining the direction of the effect. 
    }

    public class MissileToCharacterMessage : TriggerPresentationMessageBase {
        /// <summary>
        /// Defaults to 0, so no delay is added between missiles unless a producer sets it.
        /// </summary>
        public float EachMissileDelay = 0;
        public bool BounceUp = false;
    }

    public class HeliCarrierStrikeTriggerMessage : TriggerPresentationMessageBase { public Slot CenterTarget; }
    public class CarImpactTriggerMessage        : TriggerPresentationMessageBase { }

    public class DraxFranzyTriggerMessage : TriggerPresentationMessageBase { }

    /// <summary>
    /// ShardCount, ChangeShardCount and IsBattleLineAttack recur on several messages below. Each
    /// class declares its own copy, so changing one class does not change the others.
    /// </summary>
    public class SpiderGwenTriggerMessage : TriggerPresentationMessageBase
    {
        public BattlefieldBoard BattlefieldBoard;
        public int  ShardCount;       // Opponent player's Energy Manual Count
        public bool IsBattleLineAttack;       // Whether an attack on the battle line should occur
        public int  ChangeShardCount;
    }

    /// <summary>
    /// The four phase durations and their eases are separate fields, and this class does not sum
    /// them. Any overall length has to be worked out by whoever plays the message.
    /// </summary>
    public class GravityMineMessage : TriggerPresentationMessageBase
    {
        public float StartDelay;             // Effect start time
        public float FloatDuration;          // Fly-float time
        public float StayDuration;           // Stop on multiple characters time
        public float UpDuration;             // Fly-up time
        public float DownDuration;           // Fly-down time
        public Ease  FloatEasing;            // Fly-float easing
        public Ease  StayEasing;             // Stop on multiple characters easing
        public Ease  UpEasing;               // Fly-up easing
        public Ease  DownEasing;             // Fly-down easing
    }
    
    public class OneShotOneKillMessage : TriggerPresentationMessageBase { }

    /// <summary>
    /// These are three separate start times, not one chain of delays, so each can be tuned on its
    /// own.
    /// </summary>
    public class ThorThunderMessage : TriggerPresentationMessageBase {
        public float ThorEffectStartTime;     // Effect start time of Thor
        public float ThunderShootStartTime;     // Thunder directing start time
        public float HitEffectStartTime;     // Hit effect start time
    }

    public class CaptainAmericaTriggerMessage : TriggerPresentationMessageBase {
        // Time specific effects
        public float   EachTargetDuration;     // How long each target stands
        public Ease    ShieldEase;             // Shield easing
    }

    public class LokiTriggerMessage : TriggerPresentationMessageBase { }
    public class NovaRichardTriggerMessage : TriggerPresentationMessageBase { }
    public class NightmareTriggerMessage : TriggerPresentationMessageBase { }

    public class FrostGiantBerserkerTriggerMessage : TriggerPresentationMessageBase {
        // Time specific effects
        public float SlashStartDelay;     // Slash start time
        public float HitEffectStartDelay;     // Hit effect of enemy character start time
    }

    public class ShockerTriggerMessage : TriggerPresentationMessageBase { }
    public class ElectroTriggerMessage  : TriggerPresentationMessageBase { }

    /// <summary>
    /// The pre-presentation message and RhinoTriggerMessage are separate types, so the two stages
    /// can be queued at different times.
    /// </summary>
    public class RhinoPrePresentationTriggerMessage : TriggerPresentationMessageBase { public Slot FirstTarget; }

    public class RhinoTriggerMessage : TriggerPresentationMessageBase { public Slot FirstTarget; }
    
    public class BladeEricBrooksTriggerMessage     : TriggerPresentationMessageBase { }
    public class SkurgeExecutionerTriggerMessage : TriggerPresentationMessageBase { }

    public class SquirrelGirlTriggerMessage : TriggerPresentationMessageBase { }

    public class PublicEnemyTriggerMessage : TriggerPresentationMessageBase { public Slot CenterTarget; }

    public class ShroudTriggerMessage : TriggerPresentationMessageBase { }

    public class CloakTriggerMessage : TriggerPresentationMessageBase { }
    
    public class CloakSetCharacterPosition : TriggerPresentationMessageBase { }

    public class PurpleManTriggerMessage : TriggerPresentationMessageBase { }

    public class TyphoidMaryTriggerMessage : TriggerPresentationMessageBase { }
    public class SandmanTriggerMessage : TriggerPresentationMessageBase { }

    /// <summary>
    /// This has the same field set as JessicaJonesTriggerMessage. Because they are distinct types,
    /// a field added to one is not added to the other.
    /// </summary>
    public class BlackWidowTriggerMessage : TriggerPresentationMessageBase
    {
        public BattlefieldBoard BattlefieldBoard;
        public bool IsMyPlayer;       // Whether the hand belongs to me.
        public int  ShardCount;       // Opponent player's Energy Manual Count
        public int  ChangeShardCount;
        public bool IsBattleLineAttack;       // Whether an attack on the battle line should occur
        public ProjectileBaseData ProjectileData;
    }
    
    public class JessicaJonesTriggerMessage : TriggerPresentationMessageBase
    {
        public BattlefieldBoard BattlefieldBoard;
        public bool IsMyPlayer;       // Whether the hand belongs to me.
        public int  ShardCount;       // Opponent player's Energy Manual Count
        public int  ChangeShardCount;
        public bool IsBattleLineAttack;       // Whether an attack on the battle line should occur
        public ProjectileBaseData ProjectileData;
    }

    public class ThanosTriggerMessage : TriggerPresentationMessageBase { }

    public class YmirTriggerMessage : TriggerPresentationMessageBase { }

    public class DoctorOctopusTriggerMessage : TriggerPresentationMessageBase { }

    public class DormammuTriggerMessage : TriggerPresentationMessageBase { }

    public class VenomEdwardBrockTriggerMessage : TriggerPresentationMessageBase { }

    public class PunisherTriggerMessage : TriggerPresentationMessageBase { public Vector3 BaseMoveDirection; }

    public class KickedOutTriggeMessage : TriggerPresentationMessageBase { }
    public class PumpkinBombDeliveryTriggerMessage : TriggerPresentationMessageBase { }

    /// <summary>
    /// IsSpikeBroken also appears on HeimdallTriggerMessage as an unrelated field of the same name.
    /// </summary>
    public class RaidandCaptureTriggerMessage : TriggerPresentationMessageBase {
        public bool IsSpikeBroken;
    }
    public class SharpshootersArrowTriggerMessage : TriggerPresentationMessageBase {
        public string SourceCardName; // Who fires the arrow (source)
        public Slot SharpshootersArrow;
    }
    /// <summary>
    /// This has the same fields as SharpshootersArrowTriggerMessage but is a separate type.
    /// </summary>
    public class TargetLockedTriggerMessage : TriggerPresentationMessageBase {
        public string SourceCardName; // Who fires the arrow (source)
        public Slot SharpshootersArrow;
    }
    public class FirstAidTriggerMessage : TriggerPresentationMessageBase { }
    public class CleaTriggerMessage : TriggerPresentationMessageBase { }

    public class CombinedWillpowerTriggerMessage : TriggerPresentationMessageBase { }

    public class AsgardianHerbsTriggerMessage : TriggerPresentationMessageBase { }

    public class AncientOneTriggerMessage : TriggerPresentationMessageBase { }

    public class DestroyerTriggerMessage : TriggerPresentationMessageBase { }

    public class PhalanxVirusTriggerMessage : TriggerPresentationMessageBase { }

    public class SimpleRandomAttackWithIntervalMessage : TriggerPresentationMessageBase { }

    public class GuideToTheAfterlifeTriggerMessage : TriggerPresentationMessageBase { }

    public class StormSummoningTriggerMessage : TriggerPresentationMessageBase { }

    public class SonicScreamMessage : TriggerPresentationMessageBase { }

    public class MeteorStrikeTriggerMessage : TriggerPresentationMessageBase { }

    public class HydrasElectromagneticExplosiveTriggerMessage : TriggerPresentationMessageBase { }

    /// <summary>
    /// SortedTargets: the targets by their step along the chain (0: the first one struck).
    /// </summary>
    public class ChainLightningTriggerMessage : TriggerPresentationMessageBase { public SortedDictionary<int, Slot> SortedTargets = new SortedDictionary<int, Slot>(); }

    /// <summary>
    /// SortedTargets: the targets by their step along the chain (0: the first one struck).
    /// </summary>
    public class LightningStormTriggerMessage : TriggerPresentationMessageBase { public SortedDictionary<int, Slot> SortedTargets = new SortedDictionary<int, Slot>(); }

    public class FalconTriggerMessage : TriggerPresentationMessageBase { }

    public class WaspTriggerMessage : TriggerPresentationMessageBase { }

    public class MoonDragonTriggerMessage : TriggerPresentationMessageBase { public Vector3 TargetPosition; }

    /// <summary>
    /// ReverseEffect here and Reverse on GhostRiderTriggerMessage are different fields, and they do
    /// not share a base.
    /// </summary>
    public class SimpleSlashTriggerMessage : TriggerPresentationMessageBase
    {
        public bool ReverseEffect;
    }

    public class GwenPoolTriggerMessage : TriggerPresentationMessageBase
    {
        public BattlefieldBoard BattlefieldBoard;
        public bool IsMyPlayer; // Whether the hand belongs to me.
    }

    public class AbsorbingManTriggerMessage : TriggerPresentationMessageBase { }

    public class DoctorVoodooJerichoDrummTriggerMessage : TriggerPresentationMessageBase { }

    public class GreenGoblinNormanOsbornTriggerMessage : TriggerPresentationMessageBase { }

    public class DevilDinosaurTriggerMessage : TriggerPresentationMessageBase { }

    public class BlackBoltTriggerMessage : TriggerPresentationMessageBase { }

    public class UmarTriggerMessage : TriggerPresentationMessageBase { }

    public class FandralTriggerMessage : TriggerPresentationMessageBase { }

    public class SimpleMeleeAttackTriggerMessage : TriggerPresentationMessageBase { }

    public class TacticalRetrievalTriggerMessage : TriggerPresentationMessageBase
    {
        public BattlefieldBoard BattlefieldBoard;
        public int  ShardCount;       // Opponent player's Energy Manual Count
        public int  ChangeShardCount;
        public bool IsBattleLineAttack;       // Whether an attack on the battle line should occur
    }

    public class HeimdallTriggerMessage : TriggerPresentationMessageBase
    {
        public BattlefieldBoard BattlefieldBoard;
        public bool IsMyPlayer;       // Whether the hand belongs to me.
        public int  ShardCount;       // Opponent player's Energy Manual Count
        public int  ChangeShardCount;
        public bool IsBattleLineAttack;       // Whether an attack on the battle line should occur
        public bool IsSpikeBroken;
    }

    public class SifTriggerMessage : TriggerPresentationMessageBase { }

    /// <summary>
    /// IsSuccess is the only field that sets this apart from the shard-carrying messages above.
    /// </summary>
    public class TheCollectorTriggerMessage : TriggerPresentationMessageBase {
        public BattlefieldBoard BattlefieldBoard;
        public bool IsSuccess;
        public bool IsMyPlayer;       // Whether the hand belongs to me.
        public int  ShardCount;       // Opponent player's Energy Manual Count
        public int  ChangeShardCount;
        public bool IsBattleLineAttack;       // Whether an attack on the battle line should occur
    }

    public class SurturTriggerMessage : TriggerPresentationMessageBase { }

    public class HellstormTriggerMessage : TriggerPresentationMessageBase { }
    /// <summary>
    /// This holds live scene Transforms rather than card data, so the list is only meaningful while
    /// those objects exist.
    /// </summary>
    public class EnchantressAmoraTriggerMessage : TriggerPresentationMessageBase {
        public List<Transform> TargetCards;
    }

    public class HelaTriggerMessage : TriggerPresentationMessageBase { }
    public class OdinTriggerMessage : TriggerPresentationMessageBase { }
    public class DoctorStrangeTriggerMessage : TriggerPresentationMessageBase {
        public HashSet<Slot> InTargets;
        public Dictionary<Slot, int> OutTargets;
    }
    public class GhostRiderTriggerMessage : TriggerPresentationMessageBase {
        public Slot OriginSlot;
        public bool Reverse;
    }

    public class FlamesOfTheFaltineTriggerMessage : TriggerPresentationMessageBase { }

    public class RegenerativeSporeTriggerMessage : TriggerPresentationMessageBase { }

    public class AntManTriggerMessage : TriggerPresentationMessageBase { }

    public class StickTriggerMessage : TriggerPresentationMessageBase { }

    /// <summary>
    /// Pre and post are distinct types, so the two halves of the effect can be placed at different
    /// times.
    /// </summary>
    public class ElecktraPreTriggerMessage: TriggerPresentationMessageBase {}
    public class ElecktraPostTriggerMessage : TriggerPresentationMessageBase {}
    
    public class LeaderDamageWhenCharacterLeaveMessage_Start : PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
    }

    /// <summary>
    /// Queues only the start message. The matching OnDamage message is built elsewhere.
    /// </summary>
    public class LeaderDamageWhenCharacterLeaveShot_Start : TriggerShotBase
    {
        public LeaderDamageWhenCharacterLeaveShot_Start(TriggerPresentationData trigger) : base(trigger)
        {
            messages.Add(duration, new LeaderDamageWhenCharacterLeaveMessage_Start()
            {
                Trigger = trigger,
            });
            // Gives the shot a length of 0.1 past its start.
            duration += 0.1f;
        }
    }

    public class LeaderDamageWhenCharacterLeaveMessage_OnDamage : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public TriggerPresentationData Trigger;
    }
}
