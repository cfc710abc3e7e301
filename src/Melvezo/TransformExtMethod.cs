using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    public static class TransformExtMethod
    {
        public static void SetLocalScaleX(this Transform tr, float x)
        {
            var scale = tr.localScale;
            scale.x = x;
            tr.localScale = scale;
        }

        public static void SetLocalScaleY(this Transform tr, float y)
        {
            var scale = tr.localScale;
            scale.y = y;
            tr.localScale = scale;
        }

        public static void SetLocalPositionX(this Transform tr, float x)
        {
            var position = tr.localPosition;
            position.x = x;
            tr.localPosition = position;
        }

        public static void SetLocalPositionY(this Transform tr, float y)
        {
            var position = tr.localPosition;
            position.y = y;
            tr.localPosition = position;
        }

        public static void SetLocalPositionZ(this Transform tr, float z)
        {
            var position = tr.localPosition;
            position.z = z;
            tr.localPosition = position;
        }

        /// <summary>
        /// The descendant at a path ("A/B") below this one, or else below the first descendant that
        /// has it, depth first (a holder's "HitBox" is its card's); null when none has it.
        /// </summary>
        public static Transform FindChildByPath(this Transform tr, string path)
        {
            var found = tr.Find(path);
            for (int i = 0; found == null && i < tr.childCount; ++i)
                found = tr.GetChild(i).FindChildByPath(path);
            return found;
        }

        public static T FindChildByPath<T>(this Transform tr, string path) where T : Component
        {
            var found = tr.FindChildByPath(path);
            return found != null ? found.GetComponent<T>() : null;
        }

        /// <summary>
        /// Every T on this object and below it, inactive ones included.
        /// </summary>
        public static List<T> FindChilds<T>(this Transform tr) where T : Component
        {
            return new List<T>(tr.GetComponentsInChildren<T>(true));
        }

        /// <summary>
        /// The nearest T above this object and below bound, the two themselves left out; with no
        /// bound, up to the root.
        /// </summary>
        public static T FindUpward<T>(this Transform tr, Transform bound) where T : Component
        {
            for (var parent = tr.parent; parent != null && parent != bound; parent = parent.parent)
            {
                var component = parent.GetComponent<T>();
                if (component != null)
                    return component;
            }
            return null;
        }

        /// <summary>
        /// Destroys every child; they are gone at the end of the frame.
        /// </summary>
        public static void ClearChildren(this Transform tr)
        {
            for (var i = tr.childCount - 1; i >= 0; i--)
                UnityEngine.Object.Destroy(tr.GetChild(i).gameObject);
        }

        /// <summary>
        /// The first descendant with the name, depth first, inactive ones included; else what
        /// Transform.Find gives for the name (null when there is none).
        /// </summary>
        public static Transform FindChildByName(this Transform tr, string name)
        {
            return FindDescendant(tr, name) ?? tr.Find(name);
        }

        static Transform FindDescendant(Transform tr, string name)
        {
            for (int i = 0; i < tr.childCount; ++i)
            {
                var child = tr.GetChild(i);
                if (child.name == name)
                    return child;
                var found = FindDescendant(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The first descendant with the name that has a T, and its T.
        /// </summary>
        public static T FindChildByName<T>(this Transform tr, string name) where T : Component
        {
            return (T)tr.FindChildByName(typeof(T), name);
        }

        public static Component FindChildByName(this Transform tr, Type type, string name)
        {
            var found = FindDescendant(tr, type, name);
            if (found != null)
                return found;
            var direct = tr.Find(name);
            return direct != null ? direct.GetComponent(type) : null;
        }

        static Component FindDescendant(Transform tr, Type type, string name)
        {
            for (int i = 0; i < tr.childCount; ++i)
            {
                var child = tr.GetChild(i);
                if (child.name == name)
                {
                    var component = child.GetComponent(type);
                    if (component != null)
                        return component;
                }
                var found = FindDescendant(child, type, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The path from the root, e.g. "Root/Panel/Card".
        /// </summary>
        public static string GetFullName(this Transform tr)
        {
            var name = tr.name;
            for (var parent = tr.parent; parent != null; parent = parent.parent)
                name = parent.name + "/" + name;
            return name;
        }
    }

    public static class GameObjectExtMethod
    {
        public static GameObject FindChildByName(this GameObject gameObj, string name)
        {
            var found = gameObj.transform.FindChildByName(name);
            return found != null ? found.gameObject : null;
        }

        public static T FindChildByName<T>(this GameObject gameObj, string name) where T : Component
        {
            return gameObj.transform.FindChildByName<T>(name);
        }

        public static Component FindChildByName(this GameObject gameObj, Type type, string name)
        {
            return gameObj.transform.FindChildByName(type, name);
        }

        /// <summary>
        /// The object at a path below this one ("A/B"), or null.
        /// </summary>
        public static GameObject FindChild(this GameObject gameObj, string path)
        {
            var found = gameObj.transform.Find(path);
            return found != null ? found.gameObject : null;
        }

        public static T FindChild<T>(this GameObject gameObj, string path) where T : Component
        {
            var found = gameObj.transform.Find(path);
            return found != null ? found.GetComponent<T>() : null;
        }

        public static Component FindChild(this GameObject gameObj, Type type, string path)
        {
            var found = gameObj.transform.Find(path);
            return found != null ? found.GetComponent(type) : null;
        }

        /// <summary>
        /// The first T on this object or below it, inactive ones included.
        /// </summary>
        public static T GetComponentDeep<T>(this GameObject gameObj) where T : Component
        {
            return gameObj.GetComponentInChildren<T>(true);
        }

        /// <summary>
        /// The first T on this object or below it, inactive ones included.
        /// </summary>
        public static T FindDownward<T>(this GameObject gameObj) where T : Component
        {
            return gameObj.GetComponentInChildren<T>(true);
        }

        /// <summary>
        /// A new empty child at the parent's origin; a RectTransform one under a RectTransform.
        /// </summary>
        public static GameObject AddChild(this GameObject gameObj, string name)
        {
            var child = gameObj.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            child.transform.SetParent(gameObj.transform, false);
            return child;
        }

        /// <summary>
        /// Puts the child under this object; worldPositionStays as Transform.SetParent.
        /// </summary>
        public static void AttachChild(this GameObject gameObj, GameObject child, bool worldPositionStays)
        {
            child.transform.SetParent(gameObj.transform, worldPositionStays);
        }

        /// <summary>
        /// A copy of the object under that name, at the root until it is given a parent.
        /// </summary>
        public static GameObject Clone(this GameObject gameObj, string name)
        {
            var clone = UnityEngine.Object.Instantiate(gameObj);
            clone.name = name;
            return clone;
        }

        public static void Activate(this GameObject gameObj)
        {
            gameObj.SetActive(true);
        }

        public static void Deactivate(this GameObject gameObj)
        {
            gameObj.SetActive(false);
        }

        /// <summary>
        /// Puts this object and everything below it on the layer.
        /// </summary>
        public static void SetLayerToChildren(this GameObject gameObj, int layer)
        {
            foreach (var tr in gameObj.GetComponentsInChildren<Transform>(true))
                tr.gameObject.layer = layer;
        }
    }
}
