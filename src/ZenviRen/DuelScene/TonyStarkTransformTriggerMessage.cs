/*
 * Trigger message with a transform flag, origin and target names, and an EnumDictionary mapping
 * SlotEnum values to integers.
 */
using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public class TonyStarkTransformTriggerMessage : TriggerPresentationMessageBase
    {
        public bool IsTransform;
        public EnumDictionary<SlotEnum, int> SlotShardCount;
        public string OriginName;
        public string TargetName;
    }
}
