/*
 * Lets a component stand for its game object: each method forwards to component.gameObject, so
 * activity is set and read on the whole object.
 */
using UnityEngine;

namespace Melvezo
{
    public static class ComponentExtMethod
    {
        /// <summary>
        /// Activates or deactivates the component's object.
        /// </summary>
        public static void SetActive(this Component component, bool value)
        {
            component.gameObject.SetActive(value);
        }

        public static bool GetActiveSelf(this Component component)
        {
            return component.gameObject.activeSelf;
        }

        /// <summary>
        /// Forwards to the GameObject overload with the same type argument.
        /// </summary>
        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetOrAddComponent<T>();
        }
    }
}
