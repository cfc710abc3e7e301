/*
 * Declares per-character messages for stat and condition changes, targeted attack motions,
 * healing, condition removal, floating bonuses, recruit options and synergy. All of them except
 * HitCharacterMessage derive from CardIdMessageBase. HitCharacterMessage derives from
 * PresentationMessageBase and identifies its target by SlotEnum instead. The melee and back-step
 * messages also carry an OnHitAction delegate alongside their presentation data.
 */
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.Presentation
{
    // 타겟 캐릭터, 캐릭터의 생사에 영향을 주거나 캐릭터의 상태변화 등
    #region 상태변경

    public class SetCharacterHpMessage : CardIdMessageBase
    {
        public int Hp;
    }

    /// <summary>
    /// 캐릭터의 MaxHP값과 관련된 메시지
    /// </summary>
    public class SetCharacterHpMaxMessage : CardIdMessageBase
    {
        /// <summary>
        /// Uses the same field name as SetCharacterHpMessage, so only the message type tells a
        /// maximum-HP value apart from a current one.
        /// </summary>
        public int Hp;
    }

    public class SetCharacterAttackMessage : CardIdMessageBase
    {
        public int Attack;
    }
    
    public class SetCharacterConditionMessage : CardIdMessageBase
    {
        public Condition Condition;
    }
    
    public class SetCharacterGradientMessage : CardIdMessageBase
    {
        public ZenviRen.DuelScene.Character.GradientType GradientType;
        public bool IsTurnOn;
    }

    public class PlayExhaustedPresentationMessage : CardIdMessageBase
    {
        public bool IsTurnOn;
        public TriggerPresentationData Trigger;
    }
    
    #endregion

    #region 캐릭터 대상으로 하는 공격 모션

    /// <summary>
    /// 타겟에 대한 근접 공격
    /// </summary>
    public class CharacterMeleeAttackMessage : CardIdMessageBase
    {
        public MeleeAttack PresentationData;
        public System.Action OnHitAction;
        /// <summary>
        /// The target slot is held as an int rather than a SlotEnum, so senders must cast an enum
        /// value into it.
        /// </summary>
        public int TargetSlotEnum;
        /// <summary>
        /// Defaults to true, so a sender that does not set it gets the red blink flag switched on.
        /// </summary>
        public bool ShowRedBlink = true;
    }

    public class CharacterBackStepMessage : CardIdMessageBase
    {
        public MeleeAttack PresentationData;
        public System.Action OnHitAction;
        public int TargetSlotEnum;
    }

    /// <summary>
    /// 타겟에 대한 원거리 공격
    /// </summary>
    public class CharacterRangeAttackMessage : CardIdMessageBase
    {
        public RangeAttack PresentationData;
        public int TargetSlotEnum;
    }

    /// <summary>
    /// 공격의 대상이 되는 Message
    /// </summary>
    public class HitCharacterMessage : PresentationMessageBase
    {
        /// <summary>
        /// The target is named by slot rather than by card id, because this type does not derive
        /// from CardIdMessageBase.
        /// </summary>
        public SlotEnum SlotEnum;
        public CharacterHitData PresentationData;
        public int Damage;
    }

    #endregion

    #region 회복 모션

    public class HealCharacterMessage : CardIdMessageBase
    {
        public int HealPoints;
    }

    #endregion

    #region Action

    public class RemoveCharacterConditionMessage : CardIdMessageBase
    {
        public int ConditionId;
    }

    public class ShowCharacterFloatingMessage : CardIdMessageBase
    {
        public int PowerBonus;
        public int LifeBonus;
    }

    #endregion

    #region RecruitOption
    
    public class SetRecruitOptionMessage : CardIdMessageBase
    {
        public SlotEnum EnumSlot;
        public RecruitOption Option;
        public bool isCharacter;
    }

    #endregion

    #region Synergy

    public class SetSynergyMessage : CardIdMessageBase
    {
        public bool IsOn;
        public bool IsIncrease;
        /// <summary>
        /// The synergy message carries its own PlayerNo on top of the card id it inherits.
        /// </summary>
        public PlayerNo PlayerNo;
        public string CollectionTeam;
    }

    #endregion
}
