/*
 * One battle line's state: the slots it covers, the drawn line's transform and a status selector.
 */
using System.Collections.Generic;
using EvtaRel;
using UnityEngine;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public partial class MatchingLine
    {
        StatusSelector statusSelector;
        RectTransform actualLine;
        List<SlotEnum> slots = new List<SlotEnum>();
    }
}
