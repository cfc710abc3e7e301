using System;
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

        /// <summary>
        /// The first descendant with the name, depth first, inactive ones included; null when
        /// there is none.
        /// </summary>
        public static Transform FindChildByName(this Transform tr, string name)
        {
            for (int i = 0; i < tr.childCount; ++i)
            {
                var child = tr.GetChild(i);
                if (child.name == name)
                    return child;
                var found = child.FindChildByName(name);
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
            for (int i = 0; i < tr.childCount; ++i)
            {
                var child = tr.GetChild(i);
                if (child.name == name)
                {
                    var component = child.GetComponent(type);
                    if (component != null)
                        return component;
                }
                var found = child.FindChildByName(type, name);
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
    }
}
