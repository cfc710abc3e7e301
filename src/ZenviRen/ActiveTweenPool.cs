using System.Collections.Generic;
using DG.Tweening;

namespace ZenviRen
{
    /// <summary>
    /// The running tweens by a key the caller picks (mostly the hash code of the object they
    /// move), so a new animation of that object can first stop the one before it. Killed tweens
    /// leave the pool.
    /// </summary>
    public class ActiveTweenPool
    {
        static ActiveTweenPool instance;

        public static ActiveTweenPool Instance
        {
            get { return instance ?? (instance = new ActiveTweenPool()); }
        }

        readonly Dictionary<int, List<Tween>> tweens = new Dictionary<int, List<Tween>>();

        public void Add(int key, Tween tween)
        {
            if (tween == null)
                return;

            List<Tween> list;
            if (!tweens.TryGetValue(key, out list))
            {
                list = new List<Tween>();
                tweens.Add(key, list);
            }
            list.RemoveAll(t => !t.IsActive());
            list.Add(tween);
        }

        /// <summary>
        /// Kills every tween under the key; complete first sends them to their end.
        /// </summary>
        public void Kill(int key, bool complete = false)
        {
            List<Tween> list;
            if (!tweens.TryGetValue(key, out list))
                return;

            tweens.Remove(key);
            foreach (var tween in list)
            {
                if (tween.IsActive())
                    tween.Kill(complete);
            }
        }

        /// <summary>
        /// The last tween added under the key that is still alive; null when none.
        /// </summary>
        public Tween FindTween(int key)
        {
            List<Tween> list;
            if (!tweens.TryGetValue(key, out list))
                return null;

            list.RemoveAll(t => !t.IsActive());
            if (list.Count == 0)
            {
                tweens.Remove(key);
                return null;
            }
            return list[list.Count - 1];
        }
    }
}
