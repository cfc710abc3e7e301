// Stand-in for the Unity engine's native core: scenes, object lifetime, the MonoBehaviour messages,
// coroutines and the player loop (see EngineHost for the part a host drives).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class EngineCore
    {
        // The fixed length of one frame, so that runs repeat.
        internal const float FrameDeltaTime = 1f / 30f;

        //----------------------------------------------------------
        //   State (dropped by Reset)
        //----------------------------------------------------------
        internal static readonly List<SceneData> s_Scenes = new List<SceneData>();
        internal static SceneData s_ActiveScene;
        internal static SceneData s_DontDestroyScene;
        static int s_NextSceneHandle;

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        // Placeholders' behaviours that start as soon as they are made (see Placeholders.Materialize).
        static readonly List<MonoBehaviour> s_LateStarts = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_PendingDestroys = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_DelayedDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static readonly List<PendingSceneLoad> s_SceneLoads = new List<PendingSceneLoad>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<Behaviour> s_Animated = new List<Behaviour>();

        // Time
        internal static int s_FrameCount;
        // The start passes run (RunStarts): what was there before the last one has started.
        internal static int s_StartPasses;
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_FixedTime;
        internal static double s_LevelLoadTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_TimeScale = 1f;
        internal static float s_FixedDeltaTime = 0.02f;
        internal static bool s_InFixedTimeStep;

        // Quit
        internal static bool s_QuitRequested;
        internal static bool s_QuitCancelled;
        internal static bool s_Quitted;

        class PendingSceneLoad
        {
            public string Name;
            public LoadSceneMode Mode;
        }

        static EngineCore()
        {
            Reset("Untitled");
        }

        internal static void Reset(string firstSceneName)
        {
            // Dropped objects read as destroyed; no message is sent to them.
            if (s_DontDestroyScene != null)
            {
                foreach (GameObject go in AllGameObjects())
                {
                    foreach (Component c in go.m_Components)
                        c.m_Destroyed = true;
                    go.m_Destroyed = true;
                }
            }
            foreach (ScriptableObject so in s_ScriptableObjects)
                so.m_Destroyed = true;
            s_Scenes.Clear();
            s_NextSceneHandle = 0;
            s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_LateStarts.Clear();
            s_Coroutines.Clear();
            s_PendingDestroys.Clear();
            s_DelayedDestroys.Clear();
            s_Operations.Clear();
            s_SceneLoads.Clear();
            s_ScriptableObjects.Clear();
            s_Animated.Clear();
            Playables.PlayableGraph.ResetAll();
            s_FrameCount = 0;
            s_StartPasses = 0;
            s_Time = 0;
            s_UnscaledTime = 0;
            s_FixedTime = 0;
            s_LevelLoadTime = 0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_InFixedTimeStep = false;
            s_QuitRequested = false;
            s_QuitCancelled = false;
            s_Quitted = false;

            s_DontDestroyScene = new SceneData(++s_NextSceneHandle, "DontDestroyOnLoad", -1);
            s_DontDestroyScene.IsLoaded = true;
            s_ActiveScene = new SceneData(++s_NextSceneHandle, firstSceneName, 0);
            s_ActiveScene.IsLoaded = true;
            s_Scenes.Add(s_ActiveScene);
        }

        //----------------------------------------------------------
        //   Object creation
        //----------------------------------------------------------
        internal static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                object o = RuntimeHelpers.GetUninitializedObject(type);
                if (o is Object uo)
                    uo.InitIdentity();
                return o;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
        }

        // An object's first component: its Transform (a RectTransform when asked), for an object made bare.
        internal static void AddBareTransform(GameObject go, bool rect)
        {
            var t = (Transform)CreateInstance(rect ? typeof(RectTransform) : typeof(Transform));
            t.m_GameObject = go;
            go.m_Components.Add(t);
        }

        // A new object gets its Transform and sits at the root of the active scene.
        internal static void CreateGameObject(GameObject go)
        {
            var t = (Transform)CreateInstance(typeof(Transform));
            t.m_GameObject = go;
            go.m_Components.Add(t);
            AddRoot(s_ActiveScene, go);
        }

        internal static void AddRoot(SceneData scene, GameObject go)
        {
            go.m_Scene = scene;
            scene.Roots.Add(go);
        }

        static void RemoveRoot(GameObject go)
        {
            if (go.m_Scene != null)
                go.m_Scene.Roots.Remove(go);
            go.m_Scene = null;
        }

        internal static int GetRootIndex(GameObject go)
        {
            return go.m_Scene != null ? go.m_Scene.Roots.IndexOf(go) : 0;
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            List<GameObject> roots = go.m_Scene != null ? go.m_Scene.Roots : null;
            if (roots == null)
                return;
            roots.Remove(go);
            if (index < 0) index = 0;
            if (index > roots.Count) index = roots.Count;
            roots.Insert(index, go);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            return AddComponent(go, type, -1);
        }

        // fillDepth >= 0: the component is made for a placeholder, and its missing references are filled
        // with placeholders (see Placeholders) before it wakes.
        internal static Component AddComponent(GameObject go, Type type, int fillDepth)
        {
            if (go.m_Destroyed)
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent asking for invalid type");
                return null;
            }
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                Debug.LogError("Cannot add component of type '" + type.Name + "' because it is abstract.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                Transform current = go.transform;
                if (type.IsInstanceOfType(current))
                    return current;
                return ReplaceTransform(go, type);
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true))
            {
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && c.GetType() == type)
                    {
                        Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                        return null;
                    }
                }
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (required != null && required != type && go.FindComponent(required) == null)
                        AddComponent(go, required, fillDepth);
                }
            }

            var component = (Component)CreateInstance(type);
            component.m_GameObject = go;
            go.m_Components.Add(component);
            SerializedDefaults.Fill(component);
            if (fillDepth >= 0)
                Placeholders.FillReferences(component, fillDepth);
            if (component is MonoBehaviour mb)
            {
                AddBehaviour(mb);
                if (go.activeInHierarchy)
                    Activate(mb);
                if (fillDepth >= 0 && mb.m_StartQueued && go.m_StartPass < s_StartPasses)
                    s_LateStarts.Add(mb);
            }
            return component;
        }

        // Scripts run in DefaultExecutionOrder order (0 without it), then in the order they were added.
        static void AddBehaviour(MonoBehaviour mb)
        {
            int order = ExecutionOrder(mb.GetType());
            int index = s_Behaviours.Count;
            while (index > 0 && ExecutionOrder(s_Behaviours[index - 1].GetType()) > order)
                index--;
            s_Behaviours.Insert(index, mb);
        }

        static readonly Dictionary<Type, int> s_ExecutionOrders = new Dictionary<Type, int>();

        static int ExecutionOrder(Type type)
        {
            if (!s_ExecutionOrders.TryGetValue(type, out int order))
            {
                // Only the DefaultExecutionOrder attribute sets an order in this stub, whereas
                // Unity also applies the orders set in the project's Script Execution Order
                // settings.
                var attr = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
                order = attr != null ? attr.order : 0;
                s_ExecutionOrders[type] = order;
            }
            return order;
        }

        // Stable: equal orders keep the order they came in.
        static List<MonoBehaviour> InExecutionOrder(IEnumerable<MonoBehaviour> behaviours)
        {
            var list = new List<MonoBehaviour>(behaviours);
            var indexed = new List<KeyValuePair<int, MonoBehaviour>>();
            for (int i = 0; i < list.Count; i++)
                indexed.Add(new KeyValuePair<int, MonoBehaviour>(i, list[i]));
            indexed.Sort((a, b) =>
            {
                int c = ExecutionOrder(a.Value.GetType()).CompareTo(ExecutionOrder(b.Value.GetType()));
                return c != 0 ? c : a.Key.CompareTo(b.Key);
            });
            return indexed.ConvertAll(p => p.Value);
        }

        // A RectTransform takes the place of the plain Transform, keeping the hierarchy.
        static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.transform;
            var t = (Transform)CreateInstance(type);
            t.m_GameObject = go;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (!ReferenceEquals(old.m_Parent, null))
            {
                int index = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[index] = t;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = t;
                t.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Destroyed = true;
            if (t is RectTransform rect)
                rect.AnchoredPositionFromPlace();
            go.m_Components[0] = t;
            return t;
        }

        //----------------------------------------------------------
        //   Messages
        //----------------------------------------------------------
        static readonly Dictionary<(Type, string, int), MethodInfo> s_MessageCache = new Dictionary<(Type, string, int), MethodInfo>();

        // The method Unity would call for a message: the most derived one of that name (private ones
        // too), with the given number of parameters.
        internal static MethodInfo FindMessage(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_MessageCache.TryGetValue(key, out MethodInfo cached))
                return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            s_MessageCache[key] = found;
            return found;
        }

        static object Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMessage(mb.GetType(), message, 0);
            if (m == null)
                return null;
            return Invoke(mb, m, null);
        }

        static object Call(MonoBehaviour mb, string message, object arg)
        {
            MethodInfo m = FindMessage(mb.GetType(), message, 1);
            if (m == null)
                return null;
            return Invoke(mb, m, new[] { arg });
        }

        static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return null;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e, target);
                return null;
            }
        }

        internal static bool SendMessageTo(GameObject go, string methodName, object value)
        {
            if (go.m_Destroyed || !go.activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed)
                    continue;
                MethodInfo m = FindMessage(mb.GetType(), methodName, 1);
                if (m != null)
                {
                    Invoke(mb, m, new[] { value });
                    received = true;
                    continue;
                }
                m = FindMessage(mb.GetType(), methodName, 0);
                if (m != null)
                {
                    Invoke(mb, m, null);
                    received = true;
                }
            }
            return received;
        }

        //----------------------------------------------------------
        //   Activation
        //----------------------------------------------------------
        static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Destroyed)
                return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
                if (mb.m_Destroyed)
                    return;
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
                QueueStart(mb);
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled)
                return;
            mb.m_OnEnableCalled = false;
            Call(mb, "OnDisable");
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (mb.m_Started || mb.m_StartQueued)
                return;
            mb.m_StartQueued = true;
            s_StartQueue.Add(mb);
        }

        // Objects that become active wake in script execution order; those that go inactive are
        // disabled object by object.
        internal static void OnActivationChanged(GameObject go, bool nowActive)
        {
            var objects = new List<GameObject>();
            CollectActiveSelf(go, objects);
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject g in objects)
            {
                foreach (Component c in g.m_Components)
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                        behaviours.Add(mb);
                }
            }
            if (nowActive)
            {
                foreach (MonoBehaviour mb in InExecutionOrder(behaviours))
                {
                    if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                        Activate(mb);
                }
            }
            else
            {
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (mb.m_Destroyed)
                        continue;
                    Deactivate(mb);
                    StopCoroutines(mb, co => true);
                }
            }
        }

        // The object and those of its descendants whose own active flag is set.
        static void CollectActiveSelf(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (!child.m_Destroyed && child.gameObject.m_ActiveSelf)
                    CollectActiveSelf(child.gameObject, result);
            }
        }

        internal static void CollectHierarchy(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (!child.m_Destroyed)
                    CollectHierarchy(child.gameObject, result);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.m_Awoken || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy)
                return;
            if (mb.m_Enabled)
                Activate(mb);
            else
                Deactivate(mb);
        }

        //----------------------------------------------------------
        //   Hierarchy
        //----------------------------------------------------------
        internal static void SetParent(Transform t, Transform parent, bool worldPositionStays)
        {
            if (t.m_Destroyed)
                return;
            if (!ReferenceEquals(parent, null) && parent.m_Destroyed)
                parent = null;
            if (ReferenceEquals(parent, t.m_Parent))
                return;
            if (!ReferenceEquals(parent, null) && parent.IsChildOf(t))
            {
                Debug.LogError("Cannot set the parent of the GameObject '" + t.name + "' to one of its own children.");
                return;
            }
            GameObject go = t.gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPosition = t.position;
            Quaternion worldRotation = t.rotation;
            Vector3 worldScale = t.lossyScale;

            SceneData scene = t.root.gameObject.m_Scene ?? s_ActiveScene;
            if (ReferenceEquals(t.m_Parent, null))
                RemoveRoot(go);
            else
                t.m_Parent.m_Children.Remove(t);

            t.m_Parent = parent;
            if (ReferenceEquals(parent, null))
                AddRoot(scene, go);
            else
                parent.m_Children.Add(t);
            // A UI object keeps its anchored position in its new parent.
            if (t is RectTransform rect)
                rect.PlaceFromAnchoredPosition();

            if (worldPositionStays)
            {
                t.position = worldPosition;
                t.rotation = worldRotation;
                if (!ReferenceEquals(parent, null))
                {
                    Vector3 ps = parent.lossyScale;
                    t.localScale = new Vector3(
                        ps.x != 0f ? worldScale.x / ps.x : worldScale.x,
                        ps.y != 0f ? worldScale.y / ps.y : worldScale.y,
                        ps.z != 0f ? worldScale.z / ps.z : worldScale.z);
                }
                else
                {
                    t.localScale = worldScale;
                }
            }

            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive)
                OnActivationChanged(go, nowActive);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component c)
                go = c.gameObject;
            if (go == null)
                return;
            if (!ReferenceEquals(go.transform.m_Parent, null))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go.m_Scene == s_DontDestroyScene)
                return;
            RemoveRoot(go);
            AddRoot(s_DontDestroyScene, go);
        }

        //----------------------------------------------------------
        //   Find
        //----------------------------------------------------------
        static IEnumerable<SceneData> LoadedScenesForSearch()
        {
            foreach (SceneData s in s_Scenes.ToArray())
            {
                if (s.IsLoaded)
                    yield return s;
            }
            yield return s_DontDestroyScene;
        }

        internal static List<GameObject> AllGameObjects()
        {
            var result = new List<GameObject>();
            foreach (SceneData s in LoadedScenesForSearch())
            {
                foreach (GameObject root in s.Roots.ToArray())
                {
                    if (!root.m_Destroyed)
                        CollectHierarchy(root, result);
                }
            }
            return result;
        }

        internal static GameObject FindGameObject(string name)
        {
            GameObject found = FindExisting(name);
            // In this stub, when no active object matches and the active scene is blank, the
            // result comes from Placeholders.MaterializePath instead of being null, whereas
            // Unity's GameObject.Find gives null whenever no active object matches.
            if (found == null && name != null && s_ActiveScene != null && s_ActiveScene.IsBlank)
                found = Placeholders.MaterializePath(name);
            return found;
        }

        static GameObject FindExisting(string name)
        {
            if (name == null)
                return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in AllGameObjects())
                {
                    if (go.name == name && go.activeInHierarchy)
                        return go;
                }
                return null;
            }

            bool rooted = name.StartsWith("/");
            string trimmed = name.TrimStart('/');
            int slash = trimmed.IndexOf('/');
            string first = slash < 0 ? trimmed : trimmed.Substring(0, slash);
            string rest = slash < 0 ? string.Empty : trimmed.Substring(slash + 1);
            foreach (GameObject go in AllGameObjects())
            {
                if (go.name != first)
                    continue;
                if (rooted && !ReferenceEquals(go.transform.m_Parent, null))
                    continue;
                GameObject target = go;
                if (rest.Length > 0)
                {
                    Transform t = go.transform.Find(rest);
                    target = t != null ? t.gameObject : null;
                }
                if (target != null && target.activeInHierarchy)
                    return target;
            }
            return null;
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            bool wantsObjects = typeof(GameObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(GameObject));
            bool wantsComponents = typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component)) || type.IsInterface;
            if (wantsObjects || wantsComponents)
            {
                foreach (GameObject go in AllGameObjects())
                {
                    if (!includeInactive && !go.activeInHierarchy)
                        continue;
                    if (wantsObjects && type.IsInstanceOfType(go))
                        result.Add(go);
                    if (wantsComponents)
                    {
                        foreach (Component c in go.m_Components)
                        {
                            if (!c.m_Destroyed && type.IsInstanceOfType(c))
                                result.Add(c);
                        }
                    }
                }
            }
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
            {
                if (!so.m_Destroyed && type.IsInstanceOfType(so))
                    result.Add(so);
            }
            return result;
        }

        //----------------------------------------------------------
        //   Destroy
        //----------------------------------------------------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (t > 0f)
            {
                s_DelayedDestroys.Add(new KeyValuePair<Object, double>(obj, s_Time + t));
                return;
            }
            if (obj.m_DestroyPending)
                return;
            obj.m_DestroyPending = true;
            s_PendingDestroys.Add(obj);
        }

        // The object and its children are no longer to be destroyed at the end of the frame.
        internal static void CancelDestroy(GameObject go)
        {
            var objects = new List<GameObject>();
            CollectHierarchy(go, objects);
            foreach (GameObject g in objects)
            {
                if (g.m_DestroyPending && s_PendingDestroys.Remove(g))
                    g.m_DestroyPending = false;
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed || obj.m_Destroying)
                return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                case ScriptableObject so:
                    so.m_Destroying = true;
                    CallScriptable(so, "OnDisable");
                    CallScriptable(so, "OnDestroy");
                    so.m_Destroyed = true;
                    s_ScriptableObjects.Remove(so);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            var objects = new List<GameObject>();
            CollectHierarchy(go, objects);
            foreach (GameObject g in objects)
                g.m_Destroying = true;

            if (go.activeInHierarchy)
            {
                foreach (GameObject g in objects)
                {
                    if (!g.activeInHierarchy)
                        continue;
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && !mb.m_Destroyed)
                            Deactivate(mb);
                    }
                }
            }
            foreach (GameObject g in objects)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.m_Destroyed)
                        continue;
                    StopCoroutines(mb, co => true);
                    if (mb.m_Awoken)
                        Call(mb, "OnDestroy");
                }
            }

            Transform t = go.transform;
            if (ReferenceEquals(t.m_Parent, null))
                RemoveRoot(go);
            else
                t.m_Parent.m_Children.Remove(t);

            foreach (GameObject g in objects)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb)
                        s_Behaviours.Remove(mb);
                }
                g.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            c.m_Destroying = true;
            if (c is MonoBehaviour mb)
            {
                Deactivate(mb);
                StopCoroutines(mb, co => true);
                if (mb.m_Awoken)
                    Call(mb, "OnDestroy");
                s_Behaviours.Remove(mb);
            }
            if (c.m_GameObject != null)
                c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        static void ProcessDestroys()
        {
            for (int i = 0; i < s_DelayedDestroys.Count; )
            {
                if (s_DelayedDestroys[i].Value <= s_Time)
                {
                    Object obj = s_DelayedDestroys[i].Key;
                    s_DelayedDestroys.RemoveAt(i);
                    if (!obj.m_Destroyed)
                        ScheduleDestroy(obj, 0f);
                }
                else
                {
                    i++;
                }
            }
            while (s_PendingDestroys.Count > 0)
            {
                Object[] batch = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                foreach (Object obj in batch)
                {
                    obj.m_DestroyPending = false;
                    DestroyNow(obj);
                }
            }
        }

        //----------------------------------------------------------
        //   ScriptableObject
        //----------------------------------------------------------
        internal static void RegisterScriptableObject(ScriptableObject so)
        {
            s_ScriptableObjects.Add(so);
            CallScriptable(so, "Awake");
            CallScriptable(so, "OnEnable");
        }

        static void CallScriptable(ScriptableObject so, string message)
        {
            MethodInfo found = null;
            for (Type t = so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                    break;
            }
            if (found != null)
                Invoke(so, found, null);
        }

        //----------------------------------------------------------
        //   Instantiate
        //----------------------------------------------------------
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!(original is GameObject) && !(original is Component))
                return CloneAsset(original);

            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Placeholders.AsPrefab(source);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneStructure(source, map);
            clone.m_ForReference = false;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component src)
                    ObjectCloner.CopyFields(src, pair.Value, map);
            }
            clone.name = source.name + "(Clone)";

            Transform ct = clone.transform;
            Transform st = source.transform;
            Vector3 worldPosition = st.position;
            Quaternion worldRotation = st.rotation;
            if (!ReferenceEquals(parent, null))
            {
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
                if (ct is RectTransform rect)
                    rect.PlaceFromAnchoredPosition();
                if (position.HasValue)
                {
                    ct.position = position.Value;
                    ct.rotation = rotation.Value;
                }
                else if (worldSpace)
                {
                    ct.position = worldPosition;
                    ct.rotation = worldRotation;
                }
            }
            else
            {
                AddRoot(s_ActiveScene, clone);
                ct.m_LocalPosition = position ?? worldPosition;
                ct.m_LocalRotation = rotation ?? worldRotation;
                if (ct is RectTransform rect)
                    rect.AnchoredPositionFromPlace();
            }

            if (clone.activeInHierarchy)
                OnActivationChanged(clone, true);
            return map[original];
        }

        static GameObject CloneStructure(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.m_Layer = source.m_Layer;
            go.tag = source.tag;
            go.m_Placeholder = source.m_Placeholder;
            go.m_ForReference = source.m_ForReference;
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                if (c.m_Destroyed)
                    continue;
                var cc = (Component)CreateInstance(c.GetType());
                cc.m_GameObject = go;
                go.m_Components.Add(cc);
                map[c] = cc;
                Placeholders.CopyGuess(c, cc);
                if (cc is Behaviour b)
                    b.m_Enabled = ((Behaviour)c).m_Enabled;
                if (cc is MonoBehaviour mb)
                    AddBehaviour(mb);
            }
            foreach (Transform child in source.transform.m_Children)
            {
                if (child.m_Destroyed)
                    continue;
                GameObject childClone = CloneStructure(child.gameObject, map);
                Transform ct = childClone.transform;
                ct.m_Parent = go.transform;
                go.transform.m_Children.Add(ct);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            var clone = (Object)CreateInstance(original.GetType());
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            map[original] = clone;
            ObjectCloner.CopyFields(original, clone, map);
            clone.name = original.name + "(Clone)";
            if (clone is ScriptableObject so)
                RegisterScriptableObject(so);
            return clone;
        }

        //----------------------------------------------------------
        //   Coroutines
        //----------------------------------------------------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine();
            co.m_Owner = owner;
            co.m_Root = routine;
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.m_Wait = CoroutineWait.None;
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                    return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }

                object current = top.Current;
                co.m_YieldFrame = s_FrameCount;
                switch (current)
                {
                    case null:
                        co.m_Wait = CoroutineWait.NextFrame;
                        return;
                    case WaitForSeconds ws:
                        co.m_Wait = CoroutineWait.Seconds;
                        co.m_WaitUntil = s_Time + ws.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_Wait = CoroutineWait.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        co.m_Wait = CoroutineWait.FixedUpdate;
                        return;
                    case Coroutine other:
                        if (other.m_Done)
                            continue;
                        co.m_Wait = CoroutineWait.Coroutine;
                        other.m_Waiters.Add(co);
                        return;
                    case AsyncOperation op:
                        if (op.isDone)
                            continue;
                        co.m_Wait = CoroutineWait.AsyncOperation;
                        co.m_WaitOperation = op;
                        return;
                    case IEnumerator nested:
                        co.m_Stack.Push(nested);
                        continue;
                    default:
                        co.m_Wait = CoroutineWait.NextFrame;
                        return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            if (co.m_Done)
                return;
            co.m_Done = true;
            co.m_Wait = CoroutineWait.None;
            co.m_Stack.Clear();
            s_Coroutines.Remove(co);
            Coroutine[] waiters = co.m_Waiters.ToArray();
            co.m_Waiters.Clear();
            foreach (Coroutine waiter in waiters)
            {
                if (!waiter.m_Done && waiter.m_Wait == CoroutineWait.Coroutine)
                    Step(waiter);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner) && !co.m_Done && match(co))
                    Finish(co);
            }
        }

        static void ResumeCoroutines(Predicate<Coroutine> ready)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !ready(co))
                    continue;
                Step(co);
            }
        }

        static bool ReadyAfterUpdate(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case CoroutineWait.NextFrame:
                    return co.m_YieldFrame < s_FrameCount;
                case CoroutineWait.Seconds:
                    return co.m_YieldFrame < s_FrameCount && co.m_WaitUntil <= s_Time;
                case CoroutineWait.AsyncOperation:
                    return co.m_WaitOperation.isDone;
                default:
                    return false;
            }
        }

        //----------------------------------------------------------
        //   Async operations and scenes
        //----------------------------------------------------------
        internal static void AddOperation(AsyncOperation op)
        {
            s_Operations.Add(op);
        }

        static void ProcessOperations()
        {
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                bool done;
                try
                {
                    done = op.m_Step == null || op.m_Step(op);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    s_Operations.Remove(op);
                    op.Complete();
                }
            }
        }

        internal static void QueueSceneLoad(string name, LoadSceneMode mode)
        {
            s_SceneLoads.Add(new PendingSceneLoad { Name = name, Mode = mode });
        }

        static void ProcessSceneLoads()
        {
            while (s_SceneLoads.Count > 0)
            {
                PendingSceneLoad load = s_SceneLoads[0];
                s_SceneLoads.RemoveAt(0);
                LoadSceneNow(load.Name, load.Mode);
            }
        }

        internal static SceneData LoadSceneNow(string name, LoadSceneMode mode)
        {
            var scene = new SceneData(++s_NextSceneHandle, name, -1);
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Scenes.ToArray())
                    UnloadSceneNow(old);
                s_Scenes.Add(scene);
                scene.IsLoaded = true;
                SetActiveScene(scene);
                s_LevelLoadTime = s_Time;
                scene.IsBlank = !EngineHost.LayOut(name);
            }
            else
            {
                s_Scenes.Add(scene);
                scene.IsLoaded = true;
                // The layout's objects go into the new scene, not the active one.
                SceneData active = s_ActiveScene;
                s_ActiveScene = scene;
                try { scene.IsBlank = !EngineHost.LayOut(name); }
                finally { s_ActiveScene = active; }
            }
            SceneManager.RaiseSceneLoaded(new Scene(scene), mode);
            return scene;
        }

        internal static void UnloadSceneNow(SceneData scene)
        {
            if (!s_Scenes.Contains(scene))
                return;
            foreach (GameObject root in scene.Roots.ToArray())
                DestroyNow(root);
            scene.Roots.Clear();
            scene.IsLoaded = false;
            s_Scenes.Remove(scene);
            SceneManager.RaiseSceneUnloaded(new Scene(scene));
        }

        internal static void SetActiveScene(SceneData scene)
        {
            SceneData old = s_ActiveScene;
            if (old == scene)
                return;
            s_ActiveScene = scene;
            SceneManager.RaiseActiveSceneChanged(new Scene(old), new Scene(scene));
        }

        //----------------------------------------------------------
        //   Animation
        //----------------------------------------------------------
        internal static void TrackAnimated(Behaviour animation)
        {
            if (!s_Animated.Contains(animation))
                s_Animated.Add(animation);
        }

        // Animation runs after Update and before LateUpdate, as in the engine.
        static void ProcessAnimation()
        {
            foreach (Behaviour b in s_Animated.ToArray())
            {
                if (b.m_Destroyed)
                {
                    s_Animated.Remove(b);
                    continue;
                }
                if (!b.isActiveAndEnabled)
                    continue;
                if (b is Animation animation)
                    animation.Advance(s_DeltaTime);
                else if (b is Animator animator)
                    animator.Update(s_DeltaTime);
                else if (b is Playables.PlayableDirector director)
                    director.Advance(s_DeltaTime, s_UnscaledDeltaTime);
            }
            Playables.PlayableGraph.EvaluatePlaying(s_DeltaTime, s_UnscaledDeltaTime);
        }

        //----------------------------------------------------------
        //   Player loop
        //----------------------------------------------------------
        static void RunStarts()
        {
            s_StartPasses++;
            while (s_StartQueue.Count > 0)
            {
                List<MonoBehaviour> batch = InExecutionOrder(s_StartQueue);
                s_StartQueue.Clear();
                CallStarts(batch);
            }
        }

        // The placeholders' behaviours made since the last call whose objects were there before the
        // last start pass start now, in execution order.
        internal static void StartLate()
        {
            List<MonoBehaviour> batch = InExecutionOrder(s_LateStarts);
            s_LateStarts.Clear();
            s_StartQueue.RemoveAll(batch.Contains);
            CallStarts(batch);
        }

        static void CallStarts(List<MonoBehaviour> batch)
        {
            foreach (MonoBehaviour mb in batch)
            {
                mb.m_StartQueued = false;
                if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled)
                    continue;
                mb.m_Started = true;
                object result = Call(mb, "Start");
                if (result is IEnumerator routine && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                    StartCoroutine(mb, routine);
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.isActiveAndEnabled)
                    continue;
                Call(mb, message);
            }
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Awoken || !mb.m_GameObject.activeInHierarchy)
                    continue;
                if (arg == null)
                    Call(mb, message);
                else
                    Call(mb, message, arg);
            }
        }

        internal static void Frame()
        {
            if (s_Quitted)
                return;

            s_FrameCount++;
            // Every frame advances by the same FrameDeltaTime, so 30 frames make exactly one
            // second of unscaled time, whereas Unity's deltaTime follows the measured duration of
            // each frame.
            s_UnscaledDeltaTime = FrameDeltaTime;
            s_DeltaTime = FrameDeltaTime * s_TimeScale;
            s_UnscaledTime += FrameDeltaTime;
            s_Time += s_DeltaTime;

            ProcessOperations();
            RunStarts();

            while (s_FixedDeltaTime > 0f && s_FixedTime + s_FixedDeltaTime <= s_Time + 1e-9)
            {
                s_FixedTime += s_FixedDeltaTime;
                s_InFixedTimeStep = true;
                try
                {
                    CallAll("FixedUpdate");
                    ResumeCoroutines(co => co.m_Wait == CoroutineWait.FixedUpdate);
                }
                finally
                {
                    s_InFixedTimeStep = false;
                }
                RunStarts();
            }

            RunStarts();
            CallAll("Update");
            ResumeCoroutines(ReadyAfterUpdate);
            ProcessAnimation();
            CallAll("LateUpdate");
            ResumeCoroutines(co => co.m_Wait == CoroutineWait.EndOfFrame);

            // Pending destroys run here, after the WaitForEndOfFrame coroutines have resumed, so
            // such a coroutine still sees objects destroyed during Update or LateUpdate; Unity
            // finishes those destructions before rendering, which comes before WaitForEndOfFrame
            // resumes.
            ProcessDestroys();
            ProcessSceneLoads();
            ProcessDestroys();

            if (s_QuitRequested)
                Quit();
        }

        // A behaviour may call Application.CancelQuit from OnApplicationQuit: the application then
        // keeps running (and quits at the end of a later frame if Quit is called again).
        static void Quit()
        {
            s_QuitRequested = false;
            s_QuitCancelled = false;
            SendToAll("OnApplicationQuit", null);
            if (s_QuitCancelled)
            {
                s_QuitCancelled = false;
                return;
            }
            // Once this is set, Frame returns at once and no OnDisable or OnDestroy is ever sent,
            // whereas Unity sends both to the remaining objects after OnApplicationQuit as it
            // shuts down.
            s_Quitted = true;
        }
    }

    // The engine's serializer as Instantiate uses it: the fields Unity would save, copied deeply,
    // with references into the copied hierarchy pointed at the copies.
    internal static class ObjectCloner
    {
        const int MaxDepth = 10;
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f))
                        continue;
                    f.SetValue(target, CloneValue(f.FieldType, f.GetValue(source), map, 0));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (f.IsDefined(typeof(CompilerGeneratedAttribute), false) && !f.IsDefined(typeof(SerializeField), false))
                return false;
            bool engineField = f.DeclaringType.Assembly == s_EngineAssembly;
            if (!engineField && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                return false;
            return IsSerializableType(f.FieldType, engineField);
        }

        static bool IsSerializableType(Type t, bool engineField)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
                return true;
            if (typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType(), engineField);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = t.GetGenericArguments()[0];
                return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(e, engineField);
            }
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer)
                return false;
            if (t.Assembly == s_EngineAssembly)
                return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
            // Of the base library, Unity keeps only the types above.
            if (t.Assembly == typeof(object).Assembly)
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition;
        }

        static object CloneValue(Type declared, object value, Dictionary<Object, Object> map, int depth)
        {
            if (value is Object uo)
                return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
            if (declared == typeof(string))
                return value ?? string.Empty;
            if (declared.IsPrimitive || declared.IsEnum || declared == typeof(decimal))
                return value;
            if (typeof(Object).IsAssignableFrom(declared))
                return null;
            if (declared.IsArray)
            {
                Type e = declared.GetElementType();
                var src = value as Array;
                Array dst = Array.CreateInstance(e, src != null ? src.Length : 0);
                for (int i = 0; i < dst.Length; i++)
                    dst.SetValue(CloneValue(e, src.GetValue(i), map, depth + 1), i);
                return dst;
            }
            if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = declared.GetGenericArguments()[0];
                var dst = (System.Collections.IList)Activator.CreateInstance(declared);
                if (value is System.Collections.IList src)
                {
                    foreach (object item in src)
                        dst.Add(CloneValue(e, item, map, depth + 1));
                }
                return dst;
            }
            if (declared.IsValueType)
            {
                if (declared.Assembly == s_EngineAssembly || value == null)
                    return value;
                object copy = value;
                CopySerializableFields(declared, value, copy, map, depth);
                return copy;
            }
            if (depth >= MaxDepth)
                return null;
            object instance = EngineCore.CreateInstance(declared);
            if (value != null)
                CopySerializableFields(declared, value, instance, map, depth);
            return instance;
        }

        static void CopySerializableFields(Type type, object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f))
                        continue;
                    f.SetValue(target, CloneValue(f.FieldType, f.GetValue(source), map, depth + 1));
                }
            }
        }
    }
}
