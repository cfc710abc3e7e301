// Stand-in for Unity's UnityEngine.GameObject: components, activation, layers, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal int m_Layer;
        // Set for root objects only: the scene that holds them.
        [NonSerialized] internal SceneManagement.SceneData m_Scene;
        [NonSerialized] string m_Tag = "Untagged";
        // A blank stand-in for an object that no written scene or prefab holds: it makes the children and
        // components asked of it (see Placeholders). Copies of it are placeholders too.
        [NonSerialized] internal bool m_Placeholder;
        // A prefab asset: in no scene, never active; its copies are.
        [NonSerialized] internal bool m_IsAsset;
        // A placeholder made for a component's empty reference field (see Placeholders.MakeReference).
        [NonSerialized] internal bool m_ForReference;
        // The start pass (EngineCore.s_StartPasses) when the object came to be: a placeholder counts
        // from its scene's load or its parent's making (see Placeholders).
        [NonSerialized] internal int m_StartPass = EngineCore.s_StartPasses;

        public GameObject() : this("New Game Object") {}

        public GameObject(string name) : this(name, null) {}

        public GameObject(string name, params Type[] components)
        {
            base.name = name;
            EngineCore.CreateGameObject(this);
            if (components != null)
            {
                foreach (Type t in components)
                    AddComponent(t);
            }
        }

        // Used by Instantiate: a bare object with no transform and no scene yet.
        internal GameObject(string name, bool bare)
        {
            base.name = name;
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform
        {
            // A bare object from the internal constructor has no components and gives null here,
            // while every Unity game object always has a Transform.
            get { return m_Components.Count > 0 ? m_Components[0] as Transform : null; }
        }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf || m_IsAsset)
                    return false;
                Transform t = transform;
                Transform p = t != null ? t.m_Parent : null;
                return ReferenceEquals(p, null) || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object is silently ignored here; Unity throws a
            // MissingReferenceException when SetActive is called on a destroyed game object.
            if (m_Destroyed || m_ActiveSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool nowActive = activeInHierarchy;
            if (wasActive != nowActive)
                EngineCore.OnActivationChanged(this, nowActive);
        }

        public int layer
        {
            get { return m_Layer; }
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                m_Layer = value;
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is kept as the tag, and null or empty becomes Untagged; Unity rejects a
            // tag that is not defined in the project with an error, and CompareTag below likewise
            // only compares strings here.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public SceneManagement.Scene scene
        {
            get
            {
                Transform root = transform != null ? transform.root : null;
                GameObject rootGo = root != null ? root.gameObject : this;
                return new SceneManagement.Scene(rootGo.m_Scene);
            }
        }

        //----------------------------------------------------------
        //   Components
        //----------------------------------------------------------
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return EngineCore.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component found = FindComponent(type);
            // On a placeholder, a missing component is made and returned, where Unity gives no
            // component.
            if (found == null && m_Placeholder)
                found = Placeholders.Materialize(this, type);
            return found;
        }

        // The lookup without making anything: what the engine itself uses.
        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        // Asks whether the component is there: nothing is made.
        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)FindComponent(typeof(T));
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T t)
                    results.Add(t);
            }
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            // As with GetComponent, a placeholder makes the missing component rather than giving
            // none, but only when nothing was found anywhere below it.
            if (list.Count == 0 && m_Placeholder)
                return (T)(object)Placeholders.Materialize(this, typeof(T));
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(this, includeInactive, results, false);
        }

        // Depth first, the object before its children; inactive objects only when asked.
        static bool Collect<T>(GameObject go, bool includeInactive, List<T> results, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return false;
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && c is T t)
                {
                    results.Add(t);
                    if (firstOnly)
                        return true;
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (!child.m_Destroyed && Collect(child.gameObject, includeInactive, results, firstOnly))
                    return true;
            }
            return false;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                GameObject go = t.gameObject;
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && c is T found)
                        return found;
                }
            }
            return default(T);
        }

        //----------------------------------------------------------
        //   Messages
        //----------------------------------------------------------
        public void SendMessage(string methodName, object value)
        {
            if (!EngineCore.SendMessageTo(this, methodName, value))
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            var targets = new List<GameObject>();
            EngineCore.CollectHierarchy(this, targets);
            bool received = false;
            foreach (GameObject go in targets)
                received |= EngineCore.SendMessageTo(go, methodName, null);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        //----------------------------------------------------------
        //   Find
        //----------------------------------------------------------
        public static GameObject Find(string name)
        {
            return EngineCore.FindGameObject(name);
        }
    }
}
