// The host side of the engine stand-in (no Unity type): what Unity's native player does around the
// scripts. The example and the tests drive the player loop through it.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly Dictionary<string, Action> s_SceneLayouts = new Dictionary<string, Action>();

        /// <summary>Frames run since the last Reset (Time.frameCount).</summary>
        public static int FrameCount { get { return EngineCore.s_FrameCount; } }

        /// <summary>True once Application.Quit was called (and not cancelled).</summary>
        public static bool QuitRequested { get { return EngineCore.s_QuitRequested || EngineCore.s_Quitted; } }

        /// <summary>True once the loop has sent OnApplicationQuit and stopped.</summary>
        public static bool HasQuit { get { return EngineCore.s_Quitted; } }

        /// <summary>
        /// Drops every object, scene, coroutine, pending destroy, PlayerPrefs value, loaded resource,
        /// scene layout and engine event handler; time starts again at frame 0 and the quit flag is
        /// cleared. Leaves one empty active scene, "Untitled".
        /// </summary>
        public static void Reset()
        {
            EngineCore.Reset("Untitled");
            s_SceneLayouts.Clear();
            PlayerPrefs.Clear();
            Resources.Clear();
            AssetBundle.Clear();
            Screen.Reset();
            Random.InitState(0);
            SceneManager.ResetEvents();
            EventSystems.EventSystem.ResetAll();
            Camera.ResetAll();
            RenderTexture.ResetAll();
        }

        /// <summary>
        /// Gives the engine a scene's content, as a built scene holds it: when the scene loads, the
        /// layout runs in it (its objects wake) before sceneLoaded is raised. Scenes without a
        /// layout load empty.
        /// </summary>
        public static void RegisterScene(string name, Action layout)
        {
            s_SceneLayouts[name] = layout;
        }

        /// <summary>Loads a scene at once (single mode), as the player does with its first scene.</summary>
        public static Scene LoadScene(string name)
        {
            return new Scene(EngineCore.LoadSceneNow(name, LoadSceneMode.Single));
        }

        // Runs the scene's layout; false when none is registered (the scene is blank).
        internal static bool LayOut(string name)
        {
            if (!s_SceneLayouts.TryGetValue(name, out Action layout))
                return false;
            try { layout(); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            EngineCore.Frame();
        }

        /// <summary>Runs frames until Application.Quit has been obeyed or maxFrames have run; returns the frames run.</summary>
        public static int Run(int maxFrames)
        {
            int frames = 0;
            while (frames < maxFrames && !EngineCore.s_Quitted)
            {
                EngineCore.Frame();
                frames++;
            }
            return frames;
        }

        /// <summary>Sends OnApplicationPause(paused) to the behaviours, as the player does when the app is put away or back.</summary>
        public static void SetPaused(bool paused)
        {
            EngineCore.SendToAll("OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationFocus(focused) to the behaviours, as the player does when the app gains or loses focus.</summary>
        public static void SetFocused(bool focused)
        {
            EngineCore.SendToAll("OnApplicationFocus", focused);
        }
    }
}
