/*
 * Weak references that also treat a destroyed Unity object as dead: UnityWeakReference adds an
 * IsDestroyed check to IsAlive, and the generic WeakReference<T> built on it exposes a typed
 * Target.
 */
using System;
using UnityEngine;

namespace IxmeZa
{
    [Serializable]
    public class UnityWeakReference: WeakReference
    {
        public UnityWeakReference(object obj) : base(obj)
        {
        }

        public UnityWeakReference(object obj, bool track) : base(obj, track)
        {
        }

        /// <summary>
        /// A Unity object can be destroyed while its managed wrapper is still reachable, so for
        /// UnityEngine.Object targets being alive also needs IsDestroyed() to be false.
        /// </summary>
        public override bool IsAlive
        {
            get
            {
                if(base.Target is UnityEngine.Object)
                {
                    var uobj = (UnityEngine.Object)base.Target;
                    return base.IsAlive && !uobj.IsDestroyed();
                }
                else
                {
                    return base.IsAlive;
                }
            }
        }
    }

    [Serializable]
    public class WeakReference<T>: UnityWeakReference where T : class
    {
        public WeakReference(T obj): base(obj)
        {
        }

        public WeakReference(T obj, bool track): base(obj, track)
        {
        }

        /// <summary>
        /// Declared with new, not override, so code holding the object as UnityWeakReference or
        /// WeakReference still sees the untyped Target; the as cast yields null when the target is
        /// collected or is not a T.
        /// </summary>
        public new T Target
        {
            get
            {
                return base.Target as T;
            }
            set
            {
                base.Target = value;
            }
        }
    }

}
