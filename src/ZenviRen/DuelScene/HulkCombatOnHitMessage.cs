/*
 * Three message types for the Hulk shot, each carrying the attacker's slot and the presentation
 * data: a start shake, a speedline and an on-hit message. The speedline and on-hit messages also
 * carry the defender's target position.
 */
namespace ZenviRen.DuelScene
{
    public class HulkCombatStartShakeMessage : Presentation.PresentationMessageBase
    {
        public Slot From;
        public Data.CombatPresentationData Data;
    }

    public class HulkCombatSpeedlineMessage : Presentation.PresentationMessageBase
    {
        public Slot From;
        public UnityEngine.Vector3 TargetPosition;
        public Data.CombatPresentationData Data;
    }

    public class HulkCombatOnHitMessage : Presentation.PresentationMessageBase
    {
        public Slot From;
        public UnityEngine.Vector3 TargetPosition;
        public Data.CombatPresentationData Data;
    }
}
