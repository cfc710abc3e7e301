/*
 * Builds a melee attack that adds a slash message at SlashStartTime and a hit effect at
 * HitStartTime on top of the standard melee sequence.
 */
using UnityEngine;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;
using ZenviRen.Data;


namespace ZenviRen.DuelScene
{
    public class KillMongerCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }

    public class KillMongerCombatShot : MeleeCombatShotBase
    {
        public KillMongerCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            var timing = data.Timing;

            // TargetPosition is a Vector3 copy taken at construction, not a live reference to the
            // defender.
            messages.Add(timing["SlashStartTime"], new KillMongerCombatMessage
            {
                From = attacker.GetSlot(),
                TargetPosition = defender.GetTargetPosition(),
                Data = data,
            });

            TriggerMessage.PlayPrefab(messages, timing["HitStartTime"], defender, data.Prefab["Hit"]);
        }
    }
}
