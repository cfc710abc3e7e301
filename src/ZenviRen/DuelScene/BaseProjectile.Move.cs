using System.Collections.Generic;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public abstract partial class BaseProjectile
    {
        /// <summary>
        /// The spawned object, as the handlers that move it on name it.
        /// </summary>
        public GameObject ProjectilPrefab => GameObject;

        /// <summary>
        /// The scale that the spawned object is shown at.
        /// </summary>
        public float InitialScale { get; set; } = 1f;

        /// <summary>
        /// The sound group that plays when it is fired (empty: only the prefab's own sound).
        /// </summary>
        public string SoundID { get; set; }

        /// <summary>
        /// Fire at where the transform stands as it is fired.
        /// </summary>
        public void Fire(Vector3 fromPosition, Transform to, System.Action onArrive)
        {
            Fire(fromPosition, to.position, onArrive);
        }

        /// <summary>
        /// Carries the spawned object on from where it is by direction over duration, after delay,
        /// eased by the "MoveEasing" entry of easing (linear without one), then returns it to the
        /// pool. The target has already taken its hit (hitData); the move only leaves the board.
        /// </summary>
        public void MoveToDirection(Vector3 direction, float duration, float delay, Dictionary<string, Ease> easing, CharacterHitData hitData)
        {
            var obj = GameObject;
            var toPosition = obj.transform.position + direction;
            obj.transform.LookAt(toPosition);
            var tween = obj.transform.DOMove(toPosition, duration)
                .SetDelay(delay)
                .SetEase(easing.GetOrDefault("MoveEasing", Ease.Linear))
                .OnComplete(Despawn);
            Holder.Add(tween);
        }
    }
}
