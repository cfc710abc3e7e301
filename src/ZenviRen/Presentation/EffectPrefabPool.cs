using System.Collections.Generic;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Effect prefabs by resource path, and copies of them to use again. Spawn takes a copy that
    /// was despawned before, or makes one; Despawn puts a copy back, inactive, for the next Spawn
    /// of its path. An object the pool did not make is destroyed by Despawn instead.
    /// </summary>
    public static class EffectPrefabPool
    {
        private static readonly Dictionary<string, GameObject> originals = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Stack<GameObject>> waiting = new Dictionary<string, Stack<GameObject>>();
        private static readonly HashSet<GameObject> waitingSet = new HashSet<GameObject>();
        // Every copy the pool made, out or waiting, with the path it came from.
        private static readonly Dictionary<GameObject, string> paths = new Dictionary<GameObject, string>();
        // Copies spawned between Register and Unregister that have not come back yet.
        private static readonly HashSet<GameObject> spawnedWhileRegistered = new HashSet<GameObject>();
        private static bool registered;
        private static GameObject root;

        /// <summary>
        /// The inactive object that holds despawned copies. It belongs to the scene that was
        /// active when it was made and goes with it; the copies under it go too.
        /// </summary>
        private static Transform Root
        {
            get
            {
                if (root == null)
                {
                    root = new GameObject("EffectPrefabPool");
                    root.SetActive(false);
                }
                return root.transform;
            }
        }

        /// <summary>
        /// From Register to Unregister, the pool keeps account of what it spawns: Unregister takes
        /// back every copy still out, before the scene that holds them goes.
        /// </summary>
        public static void Register()
        {
            registered = true;
        }

        public static void Unregister()
        {
            registered = false;
            var copies = new List<GameObject>(spawnedWhileRegistered);
            spawnedWhileRegistered.Clear();
            foreach (var copy in copies)
            {
                Despawn(copy, true);
            }
        }

        /// <summary>
        /// Destroys the waiting copies and forgets the prefabs, so nothing of the pool holds their
        /// assets any more; the pool starts over, unregistered. Copies still out stay with whoever
        /// holds them; despawned later, they are destroyed.
        /// </summary>
        public static void Cleanup()
        {
            foreach (var copy in waitingSet)
            {
                if (copy != null)
                {
                    Object.Destroy(copy);
                }
            }

            if (root != null)
            {
                Object.Destroy(root);
            }

            root = null;
            registered = false;
            waiting.Clear();
            waitingSet.Clear();
            paths.Clear();
            spawnedWhileRegistered.Clear();
            originals.Clear();
        }

        /// <summary>
        /// The prefab at the path, loaded once; null when there is none.
        /// </summary>
        public static GameObject GetOriginal(string path)
        {
            GameObject original;
            if (!originals.TryGetValue(path, out original) || original == null)
            {
                original = BundleResources.Load<GameObject>(path);
                if (original == null)
                {
                    Debug.LogError("EffectPrefabPool: no prefab at " + path);
                    return null;
                }
                originals[path] = original;
            }
            return original;
        }

        /// <summary>
        /// A copy of the prefab of its own, which the pool neither reuses nor takes back.
        /// </summary>
        public static GameObject Instantiate(string path, Transform parent = null)
        {
            var original = GetOriginal(path);
            return original != null ? Object.Instantiate(original, parent) : null;
        }

        /// <summary>
        /// Makes copies until count of them wait for the path.
        /// </summary>
        public static void PreparePool(string path, int count)
        {
            var original = GetOriginal(path);
            if (original == null)
            {
                return;
            }

            var stack = GetWaiting(path);
            while (stack.Count < count)
            {
                var copy = Object.Instantiate(original, Root, false);
                paths.Add(copy, path);
                stack.Push(copy);
                waitingSet.Add(copy);
            }
        }

        /// <summary>
        /// A copy of the prefab, active, under the parent with the prefab's own local position,
        /// rotation and scale; a position or rotation given is set in world space on top.
        /// </summary>
        public static GameObject Spawn(string path, Transform parent = null, Vector3? position = null, Quaternion? rotation = null)
        {
            var original = GetOriginal(path);
            if (original == null)
            {
                return null;
            }

            var copy = TakeWaiting(path);
            if (copy == null)
            {
                copy = Object.Instantiate(original, parent, false);
                paths.Add(copy, path);
            }
            else
            {
                copy.transform.SetParent(parent, false);
            }

            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                copy.transform.rotation = rotation.Value;
            }

            if (registered)
            {
                spawnedWhileRegistered.Add(copy);
            }

            copy.SetActive(true);
            return copy;
        }

        public static void Despawn(Component component, bool detach = false)
        {
            if (component != null)
            {
                Despawn(component.gameObject, detach);
            }
        }

        /// <summary>
        /// Sends OnDespawn to the copy and its children, then puts it away inactive. It stays
        /// under its parent unless detach moves it under the pool's own object, out of reach of
        /// what happens to that parent.
        /// </summary>
        public static void Despawn(GameObject copy, bool detach = false)
        {
            if (copy == null || waitingSet.Contains(copy))
            {
                return;
            }

            string path;
            if (!paths.TryGetValue(copy, out path))
            {
                Object.Destroy(copy);
                return;
            }

            spawnedWhileRegistered.Remove(copy);
            copy.BroadcastMessage("OnDespawn", SendMessageOptions.DontRequireReceiver);
            copy.SetActive(false);
            if (detach)
            {
                copy.transform.SetParent(Root, false);
            }

            GetWaiting(path).Push(copy);
            waitingSet.Add(copy);
        }

        private static Stack<GameObject> GetWaiting(string path)
        {
            Stack<GameObject> stack;
            if (!waiting.TryGetValue(path, out stack))
            {
                stack = new Stack<GameObject>();
                waiting.Add(path, stack);
            }
            return stack;
        }

        /// <summary>
        /// A waiting copy of the path; copies destroyed with their parent meanwhile are dropped.
        /// </summary>
        private static GameObject TakeWaiting(string path)
        {
            var stack = GetWaiting(path);
            while (stack.Count > 0)
            {
                var copy = stack.Pop();
                waitingSet.Remove(copy);
                if (copy != null)
                {
                    return copy;
                }
                paths.Remove(copy);
            }
            return null;
        }
    }
}
