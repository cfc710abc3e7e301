using System.Collections.Generic;
using DG.Tweening;
using EvtaRel.Data;
using Melvezo;
using ZenviRen.DuelScene;

namespace ZenviRen.Data
{
    /// <summary>
    /// How one card is presented in the duel: its character's common looks, its attacks on a
    /// character and on a leader, and the presentation of each of its triggers.
    /// </summary>
    public class CardPresentationData
    {
        public CharacterCommon Common = new CharacterCommon();
        public Dictionary<CombatDataType, CombatPresentationData> Combat = new Dictionary<CombatDataType, CombatPresentationData>();
        public Dictionary<TriggerType, Trigger> Triggers = new Dictionary<TriggerType, Trigger>();
        /// <summary>
        /// A leader card's own looks; null for other cards.
        /// </summary>
        public LeaderPresentationData LeaderPresentationData;

        /// <summary>
        /// Null for a trigger type that the card doesn't present.
        /// </summary>
        public Trigger GetTriggerData(TriggerType triggerType)
        {
            return Triggers.GetOrDefault(triggerType);
        }

        /// <summary>
        /// Null for a target that the card's data leaves out.
        /// </summary>
        public CombatPresentationData GetCombatData(CombatDataType combatDataType)
        {
            return Combat.GetOrDefault(combatDataType);
        }

        /// <summary>
        /// The time the character takes to appear on its slot.
        /// </summary>
        public float GetRecruitDuration()
        {
            return Common.Appear.Delay + Common.Appear.Duration;
        }
    }

    /// <summary>
    /// One trigger of a card: the name of its TriggerPresentationData.
    /// </summary>
    public class Trigger
    {
        public string PresentationName;

        public string GetPresentationName()
        {
            return PresentationName;
        }
    }

    /// <summary>
    /// A leader's looks: the effects that loop in front of and behind its figure, and its named
    /// effects and their timings (scales, delays) in the leader's presentations.
    /// </summary>
    public class LeaderPresentationData
    {
        public string FrontEffect = string.Empty;
        public string RearEffect = string.Empty;
        public Dictionary<string, TriggerPrefab> EffectPrefab = new Dictionary<string, TriggerPrefab>();
        public Dictionary<string, float> EffectTiming = new Dictionary<string, float>();

        public string GetFrontEffectPath()
        {
            return FrontEffect;
        }

        public string GetRearEffectPath()
        {
            return RearEffect;
        }

        public float TryGetEffectTiming(string key, float defaultValue = 0f)
        {
            return EffectTiming.GetOrDefault(key, defaultValue);
        }
    }

    public class CharacterCommon
    {
        public CharacterAppear Appear = new CharacterAppear();
        public MeleeAttackTable MeleeData = new MeleeAttackTable();
        public CharacterHitData Hit = new CharacterHitData();
    }

    /// <summary>
    /// A card's melee moves, one per kind of melee attack.
    /// </summary>
    public class MeleeAttackTable
    {
        public Dictionary<MeleeAttackType, MeleeAttack> Attacks = new Dictionary<MeleeAttackType, MeleeAttack>();

        /// <summary>
        /// A copy the caller may change, unless copy is false. A kind with no row falls back on
        /// the Default kind, then on a move that takes no time.
        /// </summary>
        public MeleeAttack GetData(MeleeAttackType type, bool copy = true)
        {
            MeleeAttack attack;
            if (!Attacks.TryGetValue(type, out attack) && !Attacks.TryGetValue(MeleeAttackType.Default, out attack))
                attack = new MeleeAttack();
            return copy ? attack.Copy() : attack;
        }
    }

    /// <summary>
    /// How a character appears on its slot: after Delay, over Duration, with the sweep of its
    /// material and an effect (empty: none).
    /// </summary>
    public class CharacterAppear
    {
        public float Duration;
        public float Delay;
        public Ease SweepEase = Ease.Linear;
        public string Effect { get; set; } = string.Empty;
        public string Material = string.Empty;

        public bool HasEffect()
        {
            return !Effect.IsNullOrEmpty();
        }

        public bool HasMaterial()
        {
            return !Material.IsNullOrEmpty();
        }

        public CharacterAppear GetClone()
        {
            return (CharacterAppear)MemberwiseClone();
        }
    }

    /// <summary>
    /// How a hit character reacts: it shakes and blinks for Duration.
    /// </summary>
    public class CharacterHitData
    {
        public static readonly CharacterHitData DefaultHitData = new CharacterHitData();

        public float Duration = 0.4f;
        public float ShakeStrength = 0.1f;
        public int ShakeVibrato = 60;
    }

    /// <summary>
    /// The attacker's steps in a melee attack: a step back, the advance to the target, the way
    /// back.
    /// </summary>
    public class MeleeAttack
    {
        public AttackBackstep Backstep = new AttackBackstep();
        public MeleeAdvance Advance = new MeleeAdvance();
        public AttackReturn Return = new AttackReturn();

        public MeleeAttack Copy()
        {
            return new MeleeAttack { Backstep = Backstep.Copy(), Advance = Advance.Copy(), Return = Return.Copy() };
        }
    }

    /// <summary>
    /// The attacker's steps in a ranged attack: a step back, the shot (FireTiming: whether its
    /// action plays as the projectile leaves or as it lands), the way back.
    /// </summary>
    public class RangeAttack
    {
        public AttackBackstep Backstep = new AttackBackstep();
        public RangeAdvance Advance = new RangeAdvance();
        public AttackReturn Return = new AttackReturn();
    }

    public class AttackBackstep
    {
        public BackstepType BackstepType;
        public float BackstepDuration;
        public float BackstepDistance;
        public Ease BackstepEase = Ease.Linear;

        public AttackBackstep Copy()
        {
            return (AttackBackstep)MemberwiseClone();
        }
    }

    public class MeleeAdvance
    {
        public float AdvanceDuration;
        public Ease AdvanceEase = Ease.Linear;

        public MeleeAdvance Copy()
        {
            return (MeleeAdvance)MemberwiseClone();
        }
    }

    public class RangeAdvance
    {
        public FireTiming FireTiming;
        public FireAction FireAction;
        public float FireActionDuration;
    }

    public class AttackReturn
    {
        public float ReturnDuration;
        public float ReturnWaitDuration;
        public Ease ReturnEase = Ease.Linear;

        public AttackReturn Copy()
        {
            return (AttackReturn)MemberwiseClone();
        }
    }
}
