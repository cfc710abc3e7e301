/*
 * Keeps a set of string tags on a hidden root object named OBJ_NAME in the active scene, creating
 * that object on first use. Add, Remove and Contains look it up on every call and pass the set's
 * return value through, e.g. Add returns false for a tag already present.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melvezo
{
    public partial class SceneTag : MonoBehaviour
    {
        /// <summary>
        /// Reused by every lookup; it is cleared first because GetRootGameObjects fills the list it
        /// is given.
        /// </summary>
        static List<GameObject> gameObjBuffer = new List<GameObject>();

        //----------------------------------------------------------
        //   public static method
        //----------------------------------------------------------
        public static bool Add(string tag)
        {
            SceneTag component = GetSceneTagComponent();
            return component.tags.Add(tag);
        }

        public static bool Remove(string tag)
        {
            SceneTag component = GetSceneTagComponent();
            return component.tags.Remove(tag);
        }

        public static bool Contains(string tag)
        {
            SceneTag component = GetSceneTagComponent();
            return component.tags.Contains(tag);
        }

        //----------------------------------------------------------
        //   private static method
        //----------------------------------------------------------
        static SceneTag GetSceneTagComponent()
        {
            List<GameObject> objList = gameObjBuffer;
            objList.Clear();
            Scene activeScene = SceneManager.GetActiveScene();
            activeScene.GetRootGameObjects(objList);

            foreach (var gameObj in objList)
            {
                if (gameObj.name == OBJ_NAME)
                    return gameObj.GetComponent<SceneTag>();
            }

            // HideAndDontSave keeps the object out of the hierarchy view and out of saved scenes.
            GameObject obj = new GameObject(OBJ_NAME);
            obj.hideFlags = HideFlags.HideAndDontSave;
            return obj.AddComponent<SceneTag>();
        }
    }
} // namespace Melvezo
