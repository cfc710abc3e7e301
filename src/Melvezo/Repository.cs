/*
 * Keeps a name-to-object map of the assets in Resources and serves it through static methods that
 * read the Singleton instance. In FirstAwake each repository dedupes and sorts its list and
 * rebuilds the map; the non-combining one becomes Singleton. A combining repository, once
 * Singleton is set, merges its resources into it in Awake and destroys its own game object.
 * Objects inside ObjectList entries are registered under their own names as well. The static
 * lookups dereference Singleton directly, so they need the primary repository registered first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace Melvezo
{
    [ExecuteInEditMode]
    [AddComponentMenu("SUF/" + CLASS_NAME)]
    public partial class Repository : MonoBehaviour, IFirstAwake
    {
        /// <summary>
        /// Combining repositories report 3001, so the FirstAwake sort runs them after the primary
        /// one at 3000.
        /// </summary>
        int IFirstAwake.FirstAwakePriority { get { return 3000 +
                                                      (Combine ? 1 : 0); } }
        void IFirstAwake.FirstAwake()
        {
            Arrange();

            if (Combine)
                return;

            // A second non-combining repository is logged but still replaces the earlier
            // Singleton.
            if (Singleton != null)
                Debug.LogError(CLASS_NAME + ": Repository component duplicated!!");

            Singleton = this;
        }

        //----------------------------------------------------------
        //   Native Message Methods
        //----------------------------------------------------------
        void Awake()
        {
            if (Combine)
            {
                if (Singleton == null)
                {
                    // ExecuteInEditMode makes Awake run in the editor too, where a missing primary
                    // is only reported outside editing mode.
                    if (ApplicationEx.IsEditingMode == false)
                        Debug.LogWarning(CLASS_NAME + ".Awake(): Can't fine the " +
                                         CLASS_NAME + " to combine: " + name);
                    return;
                }

                Singleton.CombineFrom(this);
                // The whole game object is destroyed once its resources have been copied into the
                // Singleton.
                Destroy(gameObject);
            }
        }

        void Update()
        {
            // Flag set from outside, e.g. the inspector: it triggers one rebuild and clears
            // itself; ExecuteInEditMode lets this work in the editor.
            if (ArrangeNow)
            {
                ArrangeNow = false;
                Arrange();
            }
        }

        void OnDestroy()
        {
            // Only the primary clears Singleton; destroying a combining repository leaves it in
            // place.
            if (!Combine)
                Singleton = null;
        }

        //----------------------------------------------------------
        //   Interface methods
        //----------------------------------------------------------
        public static bool Contains(string name)
        {
            // A name counts as present only when its stored object is non-null; a destroyed Unity
            // object compares equal to null.
            return Singleton.NameMap.GetOrDefault(name) != null;
        }

        public static UnityObject Find(string name)
        {
            UnityObject obj = Singleton.NameMap.GetOrDefault(name);
            if (obj == null)
            {
                Debug.LogError(CLASS_NAME + ".Find(): FAIL: " + name);
            }

            return obj;
        }

        public static T Find<T>(string name)
            where T : class
        {
            UnityObject obj = Singleton.NameMap.GetOrDefault(name);
            if (obj == null)
            {
                Debug.LogError(CLASS_NAME + ".Find<T>(): FAIL: " + name);
            }

            // Failure is logged only when the name is absent; an object of a different type yields
            // null without a log.
            return obj as T;
        }

        public static T FindComponentOf<T>(string name)
            where T : Component
        {
            // Only entries stored as a GameObject qualify; an asset of another type under this
            // name is reported as a failure. A missing component returns null without a log.
            GameObject go = Singleton.NameMap.GetOrDefault(name) as GameObject;
            if (go == null)
            {
                Debug.LogError(CLASS_NAME + ".FindComponentOf<T>(): FAIL: " + name);
                return null;
            }

            return go.GetComponent<T>();
        }

        public static GameObject Instantiate(string name)
        {
            // A missing name logs twice, once inside Find<T> and once here.
            GameObject prefab = Find<GameObject>(name);
            if (prefab == null)
            {
                Debug.LogError(CLASS_NAME + ".Instantate(): Can't fine the name(" + name + ")");
                return null;
            }

            return UnityObject.Instantiate(prefab);
        }

        public static GameObject Instantiate(string name, Vector3 pos, Quaternion rot)
        {
            GameObject prefab = Find<GameObject>(name);
            if (prefab == null)
            {
                Debug.LogError(CLASS_NAME + ".Instantate(): Can't fine the name(" + name + ")");
                return null;
            }

            return UnityObject.Instantiate(prefab, pos, rot);
        }

        public static void ReplacePrefabToInstance(string name, UnityObject obj)
        {
            // Only existing names can be replaced, and the change lasts until the next Arrange
            // rebuilds the map from Resources.
            Dictionary<string, UnityObject> map = Singleton.NameMap;
            if (map.ContainsKey(name) == false)
            {
                Debug.LogError(CLASS_NAME + ".ReplacePrefabToInstance(): Can't fine the name(" + name + ")");
                return;
            }

            map[name] = obj;
        }

        //----------------------------------------------------------
        //   Private Methods
        //----------------------------------------------------------
        void Arrange()
        {
            // Nulls and duplicates are dropped, then entries are sorted by type name plus object
            // name; for example, a GameObject "Enemy" (key "GameObjectEnemy") comes before a
            // Texture2D "Enemy".
            Resources.RemoveAll(r => r == null);
            Resources = Resources.Distinct().ToList();
            Resources.Sort((l, r) => string.CompareOrdinal(l.GetType().Name + l.name,
                                                           r.GetType().Name + r.name));

            // The map is rebuilt from scratch, so entries added only through
            // ReplacePrefabToInstance are discarded.
            NameMap.Clear();

            for (int i = 0; i < Resources.Count; ++i)
            {
                UnityObject resource = Resources[i];
                AddName(resource);
            }
        }

        bool AddName(UnityObject resource)
        {
            // The first name wins; a later duplicate is logged and skipped, together with any
            // objects it lists.
            if (NameMap.ContainsKey(resource.name))
            {
                Debug.LogError(CLASS_NAME + ": Resource.name(" + resource.name + ") is duplicated");
                return false;
            }

            NameMap.Add(resource.name, resource);

            // Objects in an ObjectList are added recursively by their own names; null entries are
            // skipped.
            var objList = resource as ObjectList;
            if (objList != null)
            {
                for (int i = 0; i < objList.Objects.Count; ++i)
                {
                    UnityObject obj = objList.Objects[i];
                    if (obj != null)
                        AddName(obj);
                }
            }

            return true;
        }

        void CombineFrom(Repository rhs)
        {
            // The merged list is re-arranged, so duplicate names across repositories are logged
            // and the earlier entry in sort order is kept.
            Resources.AddRange(rhs.Resources);
            Arrange();
        }
    }
} // namespace Melvezo
