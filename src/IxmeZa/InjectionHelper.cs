using System;
using System.Reflection;
using Melvezo;
using UnityEngine;

namespace IxmeZa
{
    /// <summary>
    /// InjectionHelper's attributes, kinds of Melvezo's. They stand in this base so that "using
    /// static IxmeZa.InjectionHelper" does not put them beside Melvezo's of the same names.
    /// </summary>
    public class InjectionHelperAttributes
    {
        [AttributeUsage(AttributeTargets.Class)]
        public class PrefabAttribute : Melvezo.PrefabAttribute
        {
            public PrefabAttribute(string path, string name, string parent = null) : base(path, name, parent)
            {
            }
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class SceneObjectAttribute : Melvezo.SceneObjectAttribute
        {
            public SceneObjectAttribute(string path) : base(path)
            {
            }
        }
    }

    /// <summary>
    /// Shows an object's prefab and binds its [SceneObject] fields to the objects in it. Fill makes
    /// the instance from the class's [Prefab] (its path under the bundle resources), names it and
    /// puts it under the Parent object when one is named; an instance of that name already in the
    /// scene is used as it is. Clear unbinds the fields and leaves the instance to its owner.
    /// </summary>
    public class InjectionHelper : InjectionHelperAttributes
    {
        public void Fill(object obj)
        {
            var prefab = obj.GetType().GetCustomAttribute<Melvezo.PrefabAttribute>(true);
            if (prefab != null)
            {
                if (GameObject.Find(prefab.Name) == null)
                {
                    var original = BundleResources.Load<GameObject>(prefab.Path);
                    if (original == null)
                    {
                        Debug.LogError("InjectionHelper.Fill(): No such prefab: " + prefab.Path);
                        return;
                    }
                    var parent = prefab.Parent != null ? GameObject.Find(prefab.Parent) : null;
                    var instance = parent != null ? UnityEngine.Object.Instantiate(original, parent.transform) : UnityEngine.Object.Instantiate(original);
                    instance.name = prefab.Name;
                }
            }

            ForEachSceneObjectField(obj, (field, path) => field.SetValue(obj, GameSystem.FindSceneObject(obj, path, field)));
        }

        public void Clear(object obj)
        {
            ForEachSceneObjectField(obj, (field, path) => field.SetValue(obj, null));
        }

        static void ForEachSceneObjectField(object obj, Action<FieldInfo, string> action)
        {
            // Private fields of base classes are only seen from their own type.
            for (var t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var sceneObject = field.GetCustomAttribute<Melvezo.SceneObjectAttribute>(true);
                    if (sceneObject != null)
                        action(field, sceneObject.Path);
                }
            }
        }
    }
}
