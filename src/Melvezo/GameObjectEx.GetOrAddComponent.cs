using UnityEngine;

namespace Melvezo
{
    public static partial class GameObjectEx
    {
        /// <summary>
        /// The object's component of type T, added first when the object has none.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
                component = gameObject.AddComponent<T>();
            return component;
        }
    }
}
