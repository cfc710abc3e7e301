/*
 * Holds only the message data for the Venom tentacle leader attack: the attacker slot, the
 * presentation data and a target position.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    #region VenomTentacle
    public class VenomTentacleCombatLeaderMessage : PresentationMessageBase
    {
        public Slot From;
        public CombatPresentationData Data;
        public Vector3 TargetPosition;
    }
    #endregion
}
