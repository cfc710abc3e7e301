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
    }
}
