/*
 * Trigger message that adds TargetCards, a list of card Transforms, to the base.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class BlackWidowDiscardTriggerMessage : TriggerPresentationMessageBase
    {
        public List<Transform> TargetCards;
    }
}
