using System;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public abstract partial class BaseProjectile
    {
        /// <summary>
        /// The spawned object; null until CreateObject.
        /// </summary>
        private GameObject gameObject;

        /// <summary>
        /// Moves the object from one point to the other over the duration, then calls onArrive.
        /// </summary>
        protected abstract void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration);
    }
}
