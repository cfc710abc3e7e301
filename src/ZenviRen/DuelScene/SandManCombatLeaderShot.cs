/*
 * Builds a melee leader attack that adds a message at EffectStartTime and a hit effect at the base
 * melee hit time.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;


namespace ZenviRen.DuelScene
{
    public class SandManCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public Vector3 TargetPosition;
        public CombatPresentationData Data;
    }

    public class SandManCombatLeaderShot : MeleeCombatShotBase
    {
        public SandManCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            messages.Add(data.Timing["EffectStartTime"], new SandManCombatMessage
            {
                From = attacker.GetSlot(),
                Data = data,
                TargetPosition = defender.GetTargetPosition(),
            });
            // OnHitStart is backstep plus advance from the melee data, since this class sets no
            // start delay.
            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);
        }
    }
}
