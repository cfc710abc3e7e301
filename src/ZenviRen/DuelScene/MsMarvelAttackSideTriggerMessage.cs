/*
 * Non-trigger presentation message with its own source slot, prefabs and timings keyed by name,
 * and a Vector3 target position.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class MsMarvelAttackSideTriggerMessage : PresentationMessageBase
    {
        public Slot From;
        public Dictionary<string, TriggerPrefab> Prefab;
        public Dictionary<string, float> Timing;
        public Vector3 TargetPosition;
    }
}
