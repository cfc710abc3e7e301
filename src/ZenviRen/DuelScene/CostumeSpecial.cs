/*
 * Declares the presentation messages for costume and card trigger effects, mostly data holders
 * that carry a trigger plus a few extra targets or timings, and three shots that lay such messages
 * out on a timeline. Each shot constructor adds messages to its inherited messages collection
 * keyed by the current duration, then advances duration to place later steps. Merge folds other
 * shots or condition trigger executions in at a chosen time. DeathTriggerTargetInfo pairs a slot
 * with the executions that the death removal shot scans.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class RewindTimeTriggerMessage : TriggerPresentationMessageBase { }

    public class BackInCryostasisTriggerMessage : TriggerPresentationMessageBase
    {
        /// <summary>
        /// Starts as null, so a message built without setting it carries no list at all rather than
        /// an empty one.
        /// </summary>
        public List<SetPlayerResourceCount> SetResources = null;
    }

    public class StunningVisualEffectsTriggerMessage : TriggerPresentationMessageBase { }

    public class StunningVisualEffectsSlotBombMessage : TriggerPresentationMessageBase
    {
        public bool ShowBomb;
        public ConditionTriggerExecution ConditionTriggerExecution;
    }

    public class LostPowerSourceTriggerMessage_Start : TriggerPresentationMessageBase { public ConditionTriggerExecution ConditionTriggerExecution; }

    public class LostPowerSource_ChangeSlotUseCount : PresentationMessageBase
    {
        public int Change;
    }

    public class LostPowerSourceTriggerMessage_RemoveTrigger : TriggerPresentationMessageBase { }
    
    public class LostPowerSourceTriggerMessage_Buff : TriggerPresentationMessageBase
    { 
        public float FormerShotDuration;
    }

    public class QuakeTriggerMessage : TriggerPresentationMessageBase { }

    public class SpiderWomanTriggerMessage : TriggerPresentationMessageBase { }

    public class IronManBlackGoldTriggerMessage : TriggerPresentationMessageBase { }

    public class SpiderManPunkBlockAttackTriggerMessage : TriggerPresentationMessageBase { }

    public class HulkMaestroAttackAroundTriggerMessage : TriggerPresentationMessageBase { }

    public class CallHulkbusterArmorTriggerMessage : TriggerPresentationMessageBase
    {
        public string OriginName;
        public string TargetName;
    }

    public partial class DeathTriggerTargetInfo
    {
        public Slot Slot;   
        public List<IExecution> Executions;

        /// <summary>
        /// Keeps the given list reference rather than a copy, so later changes to the caller's list
        /// show through Executions.
        /// </summary>
        public DeathTriggerTargetInfo(Slot slot, List<IExecution> execs)
        {
            this.Slot = slot;
            this.Executions = execs;
        }
    }
    
    public class DeathShootProjectileTriggerMessage : PresentationMessageBase
    {
        public Slot From;
        public Slot Target;
        public List<Slot> Targets;
        public TriggerPresentationData Trigger;
    }
    
    public class DeathRemoveCharacterTriggerMessage : PresentationMessageBase
    {
        public Slot Target;
        public TriggerPresentationData Trigger;
    }
    
    /// <summary>
    /// Shows the death removal trigger on its target slot, then removes every character named by
    /// the target's RemoveCharacter executions once the disappear timing has passed.
    /// </summary>
    public class DeathRemoveCharacterTriggerShot : TriggerShotBase
    {
        public DeathRemoveCharacterTriggerShot(TriggerPresentationData trigger, DeathTriggerTargetInfo target)
            : base(trigger)
        {
            Dictionary<string, float> timing = trigger.TriggerTiming;
            
            // The trigger message goes in at whatever duration the base constructor left, before
            // duration is moved on.
            messages.Add(duration, new DeathRemoveCharacterTriggerMessage
            {
                Trigger = trigger,
                Target = target.Slot,
            });
            
            // Assigns rather than adds, so with DisappearDelay 0.3 and DisappearDuration 0.5 every
            // RemoveCharacterShot is merged at 0.8. Missing either key throws KeyNotFoundException
            // from the dictionary indexer.
            duration = timing["DisappearDelay"] + timing["DisappearDuration"];
            foreach (IExecution exec in target.Executions)
            {
                // Other execution types are ignored, so an empty or unrelated Executions list
                // yields only the trigger message.
                if (exec is RemoveCharacter removeCharacter)
                    Merge(new RemoveCharacterShot(removeCharacter.CardId, removeCharacter.SlotEnum, false), duration);
            }
        }
    }

    public class YourFriendlyNeighborTriggerMessage : PresentationMessageBase
    {
        public Slot Target;
        public TriggerPresentationData Trigger;
    }

    public class InfinityThanosTransformTriggerMessage : TriggerPresentationMessageBase
    {
        public string OriginName;
        public string TargetName;
    }

    public class ThanosWithInfinityGauntletTriggerMessage : TriggerPresentationMessageBase { }
    
    public class TransformCharacterTriggerMessage : PresentationMessageBase
    {
        public Slot From;
        public CardDesc CardDesc;
        public int      Attack;
        public int      Hp;
    }
    
    /// <summary>
    /// Puts a transform, the clearing of the exhausted gradient and a floating display of the
    /// modified values all at one start time.
    /// </summary>
    public class TransformCharacterTriggerShot : PresentationShotBase
    {
        public TransformCharacterTriggerShot(Slot from, CardDesc cardDesc, int attack, int modifiedAttack, int hp, int modifiedHp)
        {
            // Only this message gets the plain attack and hp; the modified values go only to the
            // floating message.
            messages.Add(duration, new TransformCharacterTriggerMessage() {
                From     = from,
                CardDesc = cardDesc,
                Attack   = attack,
                Hp       = hp
            });
            messages.Add(duration, new SetCharacterGradientMessage()
            {
                CardID       = cardDesc.CardId,
                GradientType = Character.GradientType.Exhausted,
                IsTurnOn     = false,
            });
            messages.Add(duration, new ShowCharacterFloatingMessage()
            {
                CardID     = cardDesc.CardId,
                LifeBonus  = modifiedHp,
                PowerBonus = modifiedAttack,
            });
            // Adds a fixed 0.1 to the shot's length after the three messages, which all sit at the
            // earlier time.
            duration += 0.1f;
        }
    }
    
    public class BlackPantherManWithoutFearTriggerMessage : TriggerPresentationMessageBase { }

    public class BlackPantherModernStartTriggerMessage : TriggerPresentationMessageBase { }
    
    public class BlackPantherModernTriggerMessage : TriggerPresentationMessageBase { public Slot FirstTarget; }

    public class KineticEnergyTriggerMessage : TriggerPresentationMessageBase { }

    public class AdorableDeadlinessTriggerMessage : TriggerPresentationMessageBase { public Slot CenterSlot; }

    /// <summary>
    /// Starts every condition trigger execution at the same time, SilenceStartTime from the trigger
    /// timing or 0 when that key is absent, so the silences play together.
    /// </summary>
    public class KneelSilenceTriggerShot : TriggerShotBase
    {
        public KneelSilenceTriggerShot(TriggerPresentationData trigger, Duel duel, List<ConditionTriggerExecution> ctes) : base(trigger)
        {
            float time = trigger.TryGetTriggerTiming("SilenceStartTime", 0f);
            foreach (ConditionTriggerExecution cte in ctes)
            {
                Merge(cte, duel, time);
            }

            // The trigger's Duration is added to the current duration regardless of the merge
            // time; an empty list only lengthens the shot by that amount.
            duration += trigger.Duration;
        }
    }

    public class OddBallThrowBallTriggerMessage : TriggerPresentationMessageBase { }


    public class GrandMasterTriggerMessage : TriggerPresentationMessageBase
    {
        public Slot To;
        /// <summary>
        /// How many of the first missiles land with no damage reaction.
        /// </summary>
        public int KillTimes;
    }

    public class BlackWidowsEspionageDiscardTriggerMessage : PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
        public List<Transform> CardTransforms;
        /// <summary>
        /// Nullable, so the message can be sent without any release point.
        /// </summary>
        public Vector2? ActionCardReleasedPoint;
    }
    
    public class KidLokiLockLibraryTriggerMessage : TriggerPresentationMessageBase
    {
        public PlayerNo OpponentPlayerNo;
    }

    public class StarLordAnnihilationConquestTriggerMessage : TriggerPresentationMessageBase { }
    
    public class NicoMinoruFireballTriggerMessage : TriggerPresentationMessageBase { }
    
    public class VishantisOmnipotenceTriggerMessage : TriggerPresentationMessageBase { }

    public class MassiveEarthquakeDamageTriggerMessage : TriggerPresentationMessageBase { }

    public class CosmicExplosionDestroyResourceTriggerMessage : TriggerPresentationMessageBase { }

    public class CosmicExplosionLeaderDamageTriggerMessage : PresentationMessageBase
    {
        public List<Leader> Targets;
        public TriggerPresentationData Trigger;
        public int StackCount;
    }
    
    public class JointAerialStrikeTriggerMessage : PresentationMessageBase
    {
        public List<Slot> Targets;
        public TriggerPresentationData Trigger;
        public ProjectileType Type;
    }
    
    public class LockjawMoveCharacterTriggerMessage : TriggerPresentationMessageBase { }

    public class RedHulkMoveCharacterTriggerMessage : TriggerPresentationMessageBase { public Slot MoveTarget; }
    
    public class BlasterSharpshootingEventTriggerMessage : TriggerPresentationMessageBase { }
}
