using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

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

        /// <summary>
        /// The active object of that name or path ("Root/GameCamera"), as GameObject.Find finds it.
        /// </summary>
        public static GameObject Find(string path)
        {
            return GameObject.Find(path);
        }

        /// <summary>
        /// The T component of the active object at path, or null.
        /// </summary>
        public static T Find<T>(string path) where T : Component
        {
            var gameObject = GameObject.Find(path);
            return gameObject != null ? gameObject.GetComponent<T>() : null;
        }

        /// <summary>
        /// Like Find, but the object and the ones on its path may be inactive: "A/B" is a B below
        /// an object named A in a loaded scene.
        /// </summary>
        public static GameObject SearchByPath(string path)
        {
            var names = path.TrimStart('/');
            var slash = names.IndexOf('/');
            var first = slash < 0 ? names : names.Substring(0, slash);
            var rest = slash < 0 ? null : names.Substring(slash + 1);
            foreach (var gameObject in Resources.FindObjectsOfTypeAll<GameObject>())
            {
                if (gameObject.name != first || !gameObject.scene.isLoaded)
                    continue;
                if (rest == null)
                    return gameObject;
                var found = gameObject.transform.Find(rest);
                if (found != null)
                    return found.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Destroys the object; outside play mode in the editor, at once.
        /// </summary>
        public static void Destroy(this GameObject gameObject)
        {
            if (Application.isEditor && !Application.isPlaying)
                Object.DestroyImmediate(gameObject);
            else
                Object.Destroy(gameObject);
        }
    }
}
