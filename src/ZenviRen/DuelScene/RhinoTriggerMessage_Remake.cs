/*
 * Non-trigger presentation message with a source slot, a Vector3 move target position, and timings
 * and prefabs keyed by name.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class RhinoTriggerMessage_Remake : PresentationMessageBase
    {
        public Slot From;
        public Vector3 MoveTargetPosition;
        public Dictionary<string, float> Timing;
        public Dictionary<string, TriggerPrefab> Prefab;
    }
}
