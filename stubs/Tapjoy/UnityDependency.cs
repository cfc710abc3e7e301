// Stand-in for the Tapjoy ad SDK's scene hooks (TapjoyUnity.Internal.UnityCompat): the game hands it its scene events.
using System;
using TapjoyUnity.Internal;

namespace TapjoyUnity.Internal.UnityCompat
{
    // What the SDK knows of a scene.
    public sealed class SceneCompat
    {
        public readonly object Scene;
        public readonly bool IsValid;
        public readonly int BuildIndex;
        public readonly string Name;
        public readonly string Path;

        public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
        {
            Scene = scene;
            IsValid = isValid;
            BuildIndex = buildIndex;
            Name = name;
            Path = path;
        }
    }

    public static class UnityDependency
    {
        public static TapjoyFunc<int> sceneCount;
        public static TapjoyFunc<SceneCompat> GetActiveScene;
        public static TapjoyFunc<int, SceneCompat> GetSceneAt;
        public static TapjoyFunc<object, string> ToJson;

        public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene)
        {
        }

        public static void OnSceneLoaded(SceneCompat scene, Int32 mode)
        {
        }

        public static void OnSceneUnloaded(SceneCompat scene)
        {
        }
    }
}
