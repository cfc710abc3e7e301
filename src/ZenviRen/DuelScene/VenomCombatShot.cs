/*
 * Venom melee shot. It queues a message at EffectStartTime, then extends AttackStartTime from the
 * data before queueing the hit prefab at the base's OnHitStart.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region Venom
    /// <summary>
    /// [Venom] 패턴
    /// <see cref="VenomCombatMessageTrigger"/>
    /// <see cref="VenomCombatMessageTriggerExtensions"/>
    /// </summary>
    public class VenomCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;        
    }
    public class VenomCombatShot : MeleeCombatShotBase
    {
        public VenomCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : 
            base(data, attacker, defender)
        {
            messages.Add(data.Timing["EffectStartTime"], new VenomCombatMessage()
            {
                From = attacker.GetSlot(),
                Data = data
            });
            // This stays before the PlayPrefab call so that OnHitStart is read after the addition.
            AttackStartTime += data.Timing["AttackStartTime"];
            TriggerMessage.PlayPrefab(messages, OnHitStart, defender, data.Prefab["Hit"]);           
        }
    }
    #endregion
}
