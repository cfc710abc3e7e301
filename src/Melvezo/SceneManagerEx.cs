using UnityEngine.SceneManagement;

namespace Melvezo
{
    public static class SceneManagerEx
    {
        /// <summary>
        /// Unloads the loaded scenes, other than the active one, that hold no object any more.
        /// </summary>
        public static void RemoveEmptyScenes()
        {
            var active = SceneManager.GetActiveScene();
            for (int i = SceneManager.sceneCount - 1; i >= 0; --i)
            {
                var scene = SceneManager.GetSceneAt(i);
                if (scene != active && scene.isLoaded && scene.GetRootGameObjects().Length == 0)
                    SceneManager.UnloadSceneAsync(scene);
            }
        }
    }
}
