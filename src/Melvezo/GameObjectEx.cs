using System.Text;
using UnityEngine;

namespace Melvezo
{
    public static partial class GameObjectEx
    {
        /// <summary>
        /// The object's path from its root, "Root/Panel/Text", after its scene's name when
        /// withSceneName is set: "ShopScene/Root/Panel/Text".
        /// </summary>
        public static string GetHierarchyName(this GameObject gameObject, bool withSceneName)
        {
            var builder = new StringBuilder(gameObject.name);
            for (var parent = gameObject.transform.parent; parent != null; parent = parent.parent)
                builder.Insert(0, parent.name + "/");
            if (withSceneName)
                builder.Insert(0, gameObject.scene.name + "/");
            return builder.ToString();
        }
    }
}
