/*
 * Trigger message that adds a TargetTransform, null until assigned, to the base members.
 */
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class SpiderManWebShootTriggerMessage : TriggerPresentationMessageBase
    {
        public Transform TargetTransform = null;
    }
}
