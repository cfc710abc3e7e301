using Melvezo;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes by name and tells the game of every scene that has loaded, whoever loaded it:
/// LoadCompleted goes out filtered by the scene's name.
/// </summary>
public class MVSceneLoadModule : Module
{
    public class LoadCompleted : MessageBase
    {
        public string SceneName;
        public LoadSceneMode Mode;
    }

    public override void OnRegistered()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public override void OnUnregistering()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// Additive by default: the scene joins those already loaded. With loadSubModuleSync the
    /// scene is loaded within this frame, else over the next frames.
    /// </summary>
    public void Load(string sceneName, bool loadSubModuleSync = false, LoadSceneMode mode = LoadSceneMode.Additive)
    {
        if (loadSubModuleSync)
            SceneManager.LoadScene(sceneName, mode);
        else
            SceneManager.LoadSceneAsync(sceneName, mode);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // A restart drops the modules without unregistering them; the dropped one lets go here.
        if (GameSystem.FindModule<MVSceneLoadModule>() != this)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            return;
        }

        new LoadCompleted { SceneName = scene.name, Mode = mode }.Dispatch(scene.name);
    }
}
