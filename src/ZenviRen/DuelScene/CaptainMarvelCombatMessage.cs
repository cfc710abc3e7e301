/*
 * Message type carrying the attacker's slot, the presentation data and a Unity world-space target
 * position.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

/// <summary>
/// [캡틴마블]
/// </summary>
namespace ZenviRen.DuelScene
{
    public class CaptainMarvelCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
}
