// Part of the engine stand-in (no Unity type): the blank forms of what no written scene or prefab holds,
// and the default values Unity gives a new object's serialized fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Unity's serializer fills a new object's serialized fields that are null: a string with "", an array
    // or list with an empty one, a serializable plain class with a new instance (to its depth limit).
    // References to engine objects stay null.
    internal static class SerializedDefaults
    {
        const int MaxDepth = 10;
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // The fields Unity saves for an object of this type, base classes included.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] cached))
                return cached;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (ObjectCloner.IsSerialized(f))
                        list.Add(f);
                }
            }
            FieldInfo[] fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        internal static void Fill(object target) { Fill(target, 0); }

        static void Fill(object target, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    value = DefaultFor(t, depth);
                    if (value != null)
                        f.SetValue(target, value);
                }
                else if (IsPlainStruct(t) && depth < MaxDepth)
                {
                    // The field holds a copy: fill it and store it back.
                    Fill(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        static bool IsPlainStruct(Type t)
        {
            return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t != typeof(decimal) && t.Assembly != s_EngineAssembly;
        }

        static object DefaultFor(Type t, int depth)
        {
            if (t == typeof(string))
                return string.Empty;
            if (typeof(Object).IsAssignableFrom(t) || t.IsValueType)
                return null;
            if (t.IsArray)
                return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(t);
            if (depth >= MaxDepth || t.IsAbstract)
                return null;
            object instance;
            try
            {
                instance = EngineCore.CreateInstance(t);
            }
            catch (Exception)
            {
                // A constructor that throws leaves the field empty.
                return null;
            }
            Fill(instance, depth + 1);
            return instance;
        }
    }

    // Placeholders: the blank stand-ins for objects that no written scene or prefab holds. A blank
    // scene (loaded by name with no layout) makes what GameObject.Find asks of it; a placeholder object
    // makes the children Transform.Find asks for and the components GetComponent asks for, and a
    // component made so gets placeholders for its missing references. Objects the game makes itself
    // never make anything.
    // Every placeholder object is made with a RectTransform: a RectTransform is a Transform, so it
    // serves a world object as it is, and a UI object (a canvas's child, a card or popup prefab) finds
    // the RectTransform that Unity gives it. Made so from the start, its Transform is never replaced
    // later, so a Transform already handed out (to an injected field) stays the object's own, as in
    // Unity.
    internal static class Placeholders
    {
        // How deep a made component's component references are made in turn.
        const int MaxFillDepth = 3;
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<(Type, string), Type> s_Kinds = new Dictionary<(Type, string), Type>();

        static bool CanAdd(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters;
        }

        static int s_Materializing;

        // GetComponent on a placeholder: the component is added and wakes as on any object. A placeholder
        // stands for an object that was there from its scene's load (or its copy's making): once a start
        // pass has run since then, Unity had started it, so what is made for it starts at once, after
        // all that is made with it (its references, and what their Awake looks up) has woken.
        internal static Component Materialize(GameObject go, Type type)
        {
            Type asked = type;
            type = ConcreteKind(type, go.name);
            if (go.m_Destroyed || !CanAdd(type) || HoldsOtherKind(go, type))
                return null;
            Component made;
            s_Materializing++;
            try
            {
                made = EngineCore.AddComponent(go, type, 0);
            }
            finally
            {
                s_Materializing--;
            }
            if (made != null && type != asked)
                s_Guessed.Add(made, null);
            else if (made != null && go.m_IsAsset && !go.m_ForReference)
                s_Prefabs.Add(made, null);
            if (s_Materializing == 0)
                EngineCore.StartLate();
            return made;
        }

        // The kinds guessed for an abstract type asked for (ConcreteKind), which the object may not hold.
        static readonly ConditionalWeakTable<Component, object> s_Guessed = new ConditionalWeakTable<Component, object>();

        // The kinds made for a missing prefab itself (CreatePrefab), and their copies.
        static readonly ConditionalWeakTable<Component, object> s_Prefabs = new ConditionalWeakTable<Component, object>();

        // A copy of a guessed kind is guessed too; a copy of a prefab's kind is the prefab's kind.
        internal static void CopyGuess(Component original, Component copy)
        {
            if (s_Guessed.TryGetValue(original, out _))
                s_Guessed.Add(copy, null);
            if (s_Prefabs.TryGetValue(original, out _))
                s_Prefabs.Add(copy, null);
        }

        // An object holds one kind of each of the game's abstract families (a popup, a shop item...),
        // as a prefab does: one holding a kind is not given another kind of that family, unless its
        // kind was only guessed. A kind made for a missing prefab (the one its loader asked of it: a
        // popup's) is the prefab's: neither it nor its copies are given another kind of any of the
        // game's families it is in, abstract or not (a notice is no test menu, though both are only
        // the game's UI parts).
        static bool HoldsOtherKind(GameObject go, Type type)
        {
            foreach (Component c in go.m_Components)
            {
                if (s_Guessed.TryGetValue(c, out _))
                    continue;
                Type common = c.GetType();
                while (!common.IsAssignableFrom(type))
                    common = common.BaseType;
                if (!c.m_Destroyed && (common.IsAbstract || s_Prefabs.TryGetValue(c, out _)) && common.Assembly != s_EngineAssembly)
                    return true;
            }
            return false;
        }

        // An abstract component (the engine's: a layout group, a graphic...; or the game's: a card
        // view...) is made as a concrete kind of it from the assembly that declares it: a prefab asked
        // for the abstract type holds one of its concrete kinds, and which one no file tells but the
        // object's name may (a "CARD_Detail" prefab holds the detail kind of card view): the kind whose
        // name shares the most words with the object's is taken; among those, the nearest to the asked
        // type (fewest steps of inheritance below it: the kind that adds least to it), then the first
        // by full name, so that every run makes the same. Any other type stays as asked.
        static Type ConcreteKind(Type type, string objectName)
        {
            if (!type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                return type;
            var key = (type, objectName);
            if (s_Kinds.TryGetValue(key, out Type cached))
                return cached;
            HashSet<string> nameWords = Words(objectName);
            Type kind = null;
            int kindShared = 0, kindSteps = 0;
            foreach (Type t in type.Assembly.GetTypes())
            {
                if (!type.IsAssignableFrom(t) || !CanAdd(t))
                    continue;
                int steps = 0;
                for (Type b = t; b != type; b = b.BaseType)
                    steps++;
                HashSet<string> words = Words(t.Name);
                words.IntersectWith(nameWords);
                int shared = words.Count;
                if (kind == null || shared > kindShared || (shared == kindShared && (steps < kindSteps ||
                    (steps == kindSteps && string.CompareOrdinal(t.FullName, kind.FullName) < 0))))
                {
                    kind = t;
                    kindShared = shared;
                    kindSteps = steps;
                }
            }
            kind = kind ?? type;
            s_Kinds[key] = kind;
            return kind;
        }

        // The words of a name, lower case: split at what is no letter or digit and where a capital
        // follows a small letter ("CARD_Detail" -> card, detail; "CardViewDetailLayout" -> card, view,
        // detail, layout).
        static HashSet<string> Words(string name)
        {
            var words = new HashSet<string>();
            var word = new System.Text.StringBuilder();
            for (int i = 0; i <= name.Length; i++)
            {
                char c = i < name.Length ? name[i] : ' ';
                bool boundary = !char.IsLetterOrDigit(c) || (char.IsUpper(c) && i > 0 && char.IsLower(name[i - 1]));
                if (boundary && word.Length > 0)
                {
                    words.Add(word.ToString().ToLowerInvariant());
                    word.Clear();
                }
                if (char.IsLetterOrDigit(c))
                    word.Append(c);
            }
            return words;
        }

        // A placeholder child.
        internal static Transform CreateChild(Transform parent, string name)
        {
            var go = new GameObject(name, true);
            EngineCore.AddBareTransform(go, true);
            go.m_Placeholder = true;
            go.m_StartPass = parent.gameObject.m_StartPass;
            Transform t = go.transform;
            t.m_Parent = parent;
            parent.m_Children.Add(t);
            return t;
        }

        // GameObject.Find in a blank active scene: the path's missing objects are made in that scene,
        // below the deepest active object of the scene that the path already reaches.
        internal static GameObject MaterializePath(string path)
        {
            bool rooted = path.StartsWith("/");
            var parts = new List<string>(path.Split('/'));
            parts.RemoveAll(p => p.Length == 0);
            if (parts.Count == 0)
                return null;

            SceneData scene = EngineCore.s_ActiveScene;
            Transform best = null;
            int matched = 0;
            var objects = new List<GameObject>();
            foreach (GameObject root in scene.Roots.ToArray())
            {
                if (!root.m_Destroyed)
                    EngineCore.CollectHierarchy(root, objects);
            }
            foreach (GameObject go in objects)
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (rooted && !ReferenceEquals(go.transform.m_Parent, null)))
                    continue;
                Transform t = go.transform;
                int n = 1;
                while (n < parts.Count)
                {
                    Transform next = null;
                    foreach (Transform child in t.m_Children)
                    {
                        if (!child.m_Destroyed && child.gameObject.name == parts[n] && child.gameObject.activeInHierarchy)
                        {
                            next = child;
                            break;
                        }
                    }
                    if (next == null)
                        break;
                    t = next;
                    n++;
                }
                if (n > matched)
                {
                    best = t;
                    matched = n;
                }
            }
            if (best == null)
            {
                var root = new GameObject(parts[0], true);
                EngineCore.AddBareTransform(root, true);
                root.m_Placeholder = true;
                root.m_StartPass = scene.StartPass;
                EngineCore.AddRoot(scene, root);
                best = root.transform;
                matched = 1;
            }
            for (int i = matched; i < parts.Count; i++)
                best = CreateChild(best, parts[i]);
            return best.gameObject;
        }

        // Camera.main with no camera tagged so: in a blank active scene, the scene's "Main Camera", a
        // blank camera at its root, as GameObject.Find makes what it misses.
        internal static Camera MainCamera()
        {
            if (!EngineCore.s_ActiveScene.IsBlank)
                return null;
            GameObject go = MaterializePath("/Main Camera");
            go.tag = "MainCamera";
            return (Camera)go.GetComponent(typeof(Camera));
        }

        // A component made for a placeholder: each reference field of the game's own that is empty gets a
        // placeholder. A GameObject or Transform field gets a child named after the field; a component
        // field gets such a child holding that component (made in turn, to MaxFillDepth); an art field gets
        // the blank art. Arrays and lists stay empty; of the references the engine's own components keep,
        // only their rects, sprites, fonts and cameras are made.
        internal static void FillReferences(Component component, int depth)
        {
            FillReferences(component, component, depth, 0);
        }

        static void FillReferences(Component owner, object target, int depth, int nesting)
        {
            foreach (FieldInfo f in SerializedDefaults.SerializedFields(target.GetType()))
            {
                // Of the engine's own references only the rects it lays out in (a scroll view's
                // content and viewport, a slider's fill and handle), the sprites it shows (an
                // image's), the font a text draws with and the camera a canvas draws through (an
                // object of its own, at the root of the scene, as the scene's cameras are) are made.
                if (f.DeclaringType.Assembly == s_EngineAssembly && f.FieldType != typeof(RectTransform) && f.FieldType != typeof(Sprite) && f.FieldType != typeof(Font) && f.FieldType != typeof(Camera))
                    continue;
                Type t = f.FieldType;
                object current = f.GetValue(target);
                if (!typeof(Object).IsAssignableFrom(t))
                {
                    // A serializable plain class or struct: its own references are filled too.
                    if (current != null && nesting < MaxFillDepth && !t.IsArray && !t.IsPrimitive && !t.IsEnum && t != typeof(string) &&
                        !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                    {
                        FillReferences(owner, current, depth, nesting + 1);
                        if (t.IsValueType)
                            f.SetValue(target, current);
                    }
                    continue;
                }
                if (!ReferenceEquals(current, null))
                    continue;
                Object value = MakeReference(owner, t, f.Name, depth);
                if (value != null)
                    f.SetValue(target, value);
            }
        }

        static Object MakeReference(Component owner, Type type, string name, int depth)
        {
            Transform parent = owner.transform;
            if (type == typeof(Camera))
            {
                var go = new GameObject(name, true);
                EngineCore.AddBareTransform(go, true);
                go.m_Placeholder = true;
                go.m_StartPass = owner.gameObject.m_StartPass;
                EngineCore.AddRoot(owner.gameObject.m_Scene ?? EngineCore.s_ActiveScene, go);
                return EngineCore.AddComponent(go, type, depth + 1);
            }
            if (type == typeof(GameObject))
                return ReferenceChild(parent, name).gameObject;
            if (type == typeof(Transform))
                return ReferenceChild(parent, name);
            if (type == typeof(RectTransform))
                return ReferenceChild(parent, name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                type = ConcreteKind(type, name);
                if (depth >= MaxFillDepth || !CanAdd(type))
                    return null;
                Transform child = ReferenceChild(parent, name);
                return EngineCore.AddComponent(child.gameObject, type, depth + 1);
            }
            return Resources.MakePlaceholder(type, name);
        }

        static Transform ReferenceChild(Transform parent, string name)
        {
            Transform child = CreateChild(parent, name);
            child.gameObject.m_ForReference = true;
            return child;
        }

        // Instantiate of an object made for a reference: in Unity a field that the game copies from
        // holds a prefab asset, in no scene, not a child of the object that refers to it. The first
        // copy shows that the reference was such a field: the placeholder leaves its owner's
        // hierarchy and is an asset from then on, as if it had been one from the start (so a Destroy
        // that reached it as one of its owner's children in this frame does not take it).
        internal static void AsPrefab(GameObject go)
        {
            if (!go.m_ForReference || go.m_IsAsset || go.m_Destroyed)
                return;
            bool wasActive = go.activeInHierarchy;
            Transform t = go.transform;
            if (!ReferenceEquals(t.m_Parent, null))
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            go.m_IsAsset = true;
            if (wasActive)
                EngineCore.OnActivationChanged(go, false);
            EngineCore.CancelDestroy(go);
        }

        // A GameObject or a component that can be added: what a prefab asset is loaded as.
        internal static bool IsPrefabType(Type type)
        {
            return type == typeof(GameObject) || CanAdd(type);
        }

        // The prefab, or the component of the asked type on it (made when missing).
        internal static Object FromPrefab(GameObject prefab, Type type)
        {
            return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
        }

        // A missing prefab: a template in no scene, never active, named after the asset; its copies are
        // placeholders.
        internal static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name, true);
            EngineCore.AddBareTransform(go, true);
            go.m_Placeholder = true;
            go.m_IsAsset = true;
            return go;
        }
    }
}
