// Stand-in for Unity's UnityEngine.SceneManagement: scenes hold root objects; engine scenes have no
// written content, so a loaded scene starts empty.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    internal sealed class SceneData
    {
        internal readonly int Handle;
        internal readonly string Name;
        internal readonly int BuildIndex;
        internal bool IsLoaded;
        // Loaded by name with no layout registered: the game's lookups make what they ask for in it.
        internal bool IsBlank;
        // The start pass at its load (see GameObject.m_StartPass).
        internal readonly int StartPass = EngineCore.s_StartPasses;
        internal readonly List<GameObject> Roots = new List<GameObject>();

        internal SceneData(int handle, string name, int buildIndex)
        {
            Handle = handle;
            Name = name;
            BuildIndex = buildIndex;
        }
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        internal SceneData Data { get { return m_Data; } }

        public int handle { get { return m_Data != null ? m_Data.Handle : 0; } }
        public string name { get { return m_Data != null ? m_Data.Name : null; } }
        /// <summary>
        /// The path is built from a fixed Assets/Scenes folder and the scene name, and is empty
        /// when the build index is negative; Unity gives the scene asset's own path, wherever that
        /// asset lies.
        /// </summary>
        public string path { get { return m_Data != null && m_Data.BuildIndex >= 0 ? "Assets/Scenes/" + m_Data.Name + ".unity" : string.Empty; } }
        public int buildIndex { get { return m_Data != null ? m_Data.BuildIndex : -1; } }
        public bool isLoaded { get { return m_Data != null && m_Data.IsLoaded; } }

        public bool IsValid() { return m_Data != null; }

        public GameObject[] GetRootGameObjects()
        {
            // An invalid scene gives an empty array here, and whether the scene is loaded is not
            // checked; Unity throws an ArgumentException when asked for the roots of a scene that
            // is not loaded.
            return m_Data != null ? m_Data.Roots.FindAll(go => !go.m_Destroyed).ToArray() : new GameObject[0];
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public static bool operator ==(Scene lhs, Scene rhs) { return lhs.handle == rhs.handle; }
        public static bool operator !=(Scene lhs, Scene rhs) { return lhs.handle != rhs.handle; }
        public bool Equals(Scene other) { return handle == other.handle; }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
    }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void ResetEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler == null)
                return;
            foreach (UnityAction<Scene, LoadSceneMode> d in handler.GetInvocationList())
            {
                try { d(scene, mode); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void RaiseSceneUnloaded(Scene scene)
        {
            UnityAction<Scene> handler = sceneUnloaded;
            if (handler == null)
                return;
            foreach (UnityAction<Scene> d in handler.GetInvocationList())
            {
                try { d(scene); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void RaiseActiveSceneChanged(Scene previous, Scene next)
        {
            UnityAction<Scene, Scene> handler = activeSceneChanged;
            if (handler == null)
                return;
            foreach (UnityAction<Scene, Scene> d in handler.GetInvocationList())
            {
                try { d(previous, next); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        public static int sceneCount { get { return EngineCore.s_Scenes.Count; } }

        public static Scene GetActiveScene() { return new Scene(EngineCore.s_ActiveScene); }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= EngineCore.s_Scenes.Count)
                throw new ArgumentException("The scene index is out of range.");
            return new Scene(EngineCore.s_Scenes[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in EngineCore.s_Scenes)
            {
                // Only an exact name match is found here; Unity's GetSceneByName also accepts the
                // scene's asset path.
                if (s.Name == name)
                    return new Scene(s);
            }
            return new Scene();
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // As in Unity, the load completes at the end of the current frame.
            EngineCore.QueueSceneLoad(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.m_Step = o =>
            {
                EngineCore.LoadSceneNow(sceneName, mode);
                return true;
            };
            EngineCore.AddOperation(op);
            return op;
        }

        // The scene's objects go and the scene is dropped on the next frame, as in Unity.
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            op.m_Step = o =>
            {
                if (scene.Data != null)
                    EngineCore.UnloadSceneNow(scene.Data);
                return true;
            };
            EngineCore.AddOperation(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }
    }
}
