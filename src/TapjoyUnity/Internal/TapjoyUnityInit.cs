/*
 * On first Awake, installs the Android API binding and connects UnityDependency to the scene
 * manager. Scene change, load and unload events are forwarded with each scene wrapped as a
 * SceneCompat. Delegates for the scene count, the active scene, a scene by index and JSON
 * serialization are also supplied.
 */
using System;
using UnityEngine;
using TapjoyUnity.Internal;
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace TapjoyUnity.Internal
{
    public sealed partial class TapjoyUnityInit : MonoBehaviour
    {
        /// <summary>
        /// Awake() is the earliest point of execution available to us per
        /// https://docs.unity3d.com/Manual/ExecutionOrder.html
        /// This is our opportunity to setup any necessary dependencies.
        /// </summary>
        private void Awake()
        {
            if (!initialized)
            {
                // The flag is set before the setup, so this block does not run again while it
                // stays set and events are not subscribed twice.
                initialized = true;
                ApiBindingAndroid.Install();
                
                SceneManager.activeSceneChanged += (UnityAction<Scene, Scene>)((Scene oldScene, Scene newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene)));
                // The load mode is passed on as its integer value.
                SceneManager.sceneLoaded += (UnityAction<Scene, LoadSceneMode>)((Scene scene, LoadSceneMode mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (Int32)mode));
                SceneManager.sceneUnloaded += (UnityAction<Scene>)((Scene scene) => UnityDependency.OnSceneUnloaded(Wrap(scene)));
                UnityDependency.sceneCount = (TapjoyFunc<Int32>)(() => SceneManager.sceneCount);
                UnityDependency.GetActiveScene = (TapjoyFunc<SceneCompat>)(() => Wrap(SceneManager.GetActiveScene()));
                UnityDependency.GetSceneAt = (TapjoyFunc<Int32, SceneCompat>)((Int32 index) => Wrap(SceneManager.GetSceneAt(index)));
                UnityDependency.ToJson = (TapjoyFunc<object, String>)((object obj) => JsonUtility.ToJson(obj));
            }

        }

        /// <summary>
        /// Copies the validity, build index, name and path at wrap time, next to the scene itself.
        /// </summary>
        private static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}
