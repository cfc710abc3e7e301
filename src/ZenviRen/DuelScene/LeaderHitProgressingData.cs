/*
 * Builds the hit reactions merged into combat shots, one for leaders and one for board characters.
 * Each queues a hit message and, only when damage is nonzero, an hp update at its current
 * duration, then extends duration by the longer of the hit presentation and the hp update so the
 * shot lasts until both finish.
 */
using UnityEngine;
using EvtaRel;
using EvtaRel.Duel;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
        public class DefaultLeaderHitCombatShot : PresentationShotBase
    {
        public DefaultLeaderHitCombatShot(CombatTargetData defender, bool isFinalAttack)
        {
            messages.Add(duration, new HitLeaderMessage
            {
                Player = defender.PlayerNo,
                FinalAttack = isFinalAttack,
            });

            // Zero damage queues no hp update, yet the duration below is still added.
            if (defender.Damage != 0)
            {
                messages.Add(duration, new SetLeaderHpMessage
                {
                    Player = defender.PlayerNo,
                    Hp = defender.Hp,
                    Damage = defender.Damage,
                });
            }
            var presentationDuration = PresentationDataRepository.Data.Leader.LeaderHitDuration;
            var setHpDuration = PresentationDataRepository.Data.Leader.LeaderSetHPDuration;

            // With a hit duration of 0.6 and a set-hp duration of 0.8, duration grows by 0.8.
            duration += Mathf.Max(presentationDuration, setHpDuration);
        }
    }

    public class DefaultCharacterHitCombatShot : PresentationShotBase
    {
        public DefaultCharacterHitCombatShot(CombatPresentationData data, CombatTargetData defender)
        {
            messages.Add(duration, new HitCharacterMessage
            {
                SlotEnum = defender.GetSlot().SlotEnum,
                Damage = defender.Damage,
                PresentationData = data.HitData,
            });

            if (defender.Damage != 0)
            {
                messages.Add(duration, new SetCharacterHpMessage
                {
                    CardID = defender.CardID,
                    Hp = defender.Hp,
                });
            }

            // Unlike the leader case, the hit length comes from the per-attack HitData rather than
            // the shared repository.
            var presentationDuration = data.HitData.Duration;
            var SetHPDuration = PresentationDataRepository.Data.Character.CharacterSetHPDuration;
            
            duration += Mathf.Max(presentationDuration, SetHPDuration);
        }
    }
}
