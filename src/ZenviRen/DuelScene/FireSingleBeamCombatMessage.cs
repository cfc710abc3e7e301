/*
 * Message carrying the attacker's slot, the presentation data and a target position.
 * NightmareCombatLeaderShot and SpiderWomanCombatLeaderShot fill the position with the defender's
 * center.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class FireSingleBeamCombatMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;

        public FireSingleBeamCombatMessage()
        {
        }
    }
}
