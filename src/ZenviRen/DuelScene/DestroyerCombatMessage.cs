/*
 * Message carrying the attacker's slot, the presentation data and a world target position for the
 * Destroyer beam.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

/// <summary>
/// [데스트로이어]
/// </summary>
namespace ZenviRen.DuelScene
{
    public class DestroyerCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
}
