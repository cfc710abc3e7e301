/*
 * Message payloads for combat presentation: a base that carries the source slot, leader and combat
 * data, and a prefab message that names the prefab, its pivot and target, an init callback and a
 * force flag.
 */
using System;
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public abstract class CombatLeaderMessageBase : PresentationMessageBase
    {
        public Slot From;
        public Leader Leader;
        public CombatPresentationData Data;
    }

    public class PlayPrefabCombatMessage : PresentationMessageBase
    {
        public Action<GameObject> InitAction;
        public CombatTargetData Target;
        public TriggerPrefab Prefab;
        public TriggerPrefab Pivot;
        public bool ForcePlay = false;
    }
}
