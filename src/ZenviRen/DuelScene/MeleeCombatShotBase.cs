/*
 * Runs the standard melee timeline: an optional start blink, an optional start delay, the melee
 * attack message, then backstep and advance, the hit at GetHitTiming, and the return. The
 * constructor derives the phase times from the melee data, and AttackStartTime shifts them
 * afterwards.
 */
using UnityEngine;
using Melvezo;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class MeleeCombatShotBase : CombatShotBase
    {
        private float attackStartTime;
        protected MeleeAttack Melee;

        public MeleeCombatShotBase(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            Melee = data.MeleeAttackData;

            // With backstep 0.2, advance 0.3, return 0.4 and wait 0.1, this gives advance start
            // 0.2, hit 0.5 and return end 1.0.
            OnAdvanceStart = Melee.Backstep.BackstepDuration;
            OnHitStart = Melee.Backstep.BackstepDuration + Melee.Advance.AdvanceDuration;
            OnReturnEnd = OnHitStart + Melee.Return.ReturnDuration + Melee.Return.ReturnWaitDuration;
        }

        protected float AttackStartTime
        {
            get
            {
                return attackStartTime;
            }
            // Each assignment adds the assigned value to all three phase times, so assigning twice
            // shifts them twice.
            set
            {
                attackStartTime = value;

                OnHitStart += attackStartTime;
                OnReturnEnd += attackStartTime;
                OnAdvanceStart += attackStartTime;
            }
        }

        protected float OnAdvanceStart { get; private set; }

        /// <summary>
        /// Returns the total length: start delay plus backstep, advance, return and wait.
        /// </summary>
        public override float Build()
        {
            if (UseStartBlink)
            {
                CreateStartBlinkMessage();
            }
            duration += AttackStartTime; // 시작 지연

            CreateMeleeAttackMessage(duration); // 근접 공격 메시지 발생
            duration += Melee.Backstep.BackstepDuration; // 떨림시간
            duration += Melee.Advance.AdvanceDuration; // 전진시간

            CreateHitMessage(GetHitTiming()); // 맞는 로직 발생

            var returnData = Melee.Return;
            var returnDuration = returnData.ReturnDuration + returnData.ReturnWaitDuration;
            duration += returnDuration;

            return duration;
        }
    }
}
