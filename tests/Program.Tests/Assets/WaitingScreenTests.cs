using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen;
using ZenviRen.AssetBundle;

namespace Program.Tests.Assets
{
    /// <summary>
    /// The Start state shows the download screen over the bundle step and takes it away
    /// once the bundles are settled, before the login leads to the main menu.
    /// </summary>
    public class WaitingScreenTests : IDisposable
    {
        public WaitingScreenTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        static GameObject Find(string name)
        {
            return Array.Find(Resources.FindObjectsOfTypeAll<GameObject>(), go => go.name == name && go.scene.isLoaded);
        }

        [Fact]
        public void TheWaitingScreenCoversTheBundleStep()
        {
            var contentsWhileLoading = new List<bool>();
            var completed = new List<MVStateModule.State>();
            bool listening = false;
            TestHost.LoadStartScene();
            for (int i = 0; i < 600 && !completed.Contains(MVStateModule.State.MainMenu); ++i)
            {
                EngineHost.Frame();
                if (GameSystem.IsInitialized && !listening)
                {
                    GameSystem.Dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => completed.Add(m.State));
                    GameSystem.Dispatcher.RegisterHandler<AssetBundleModule.LoadingCompleteMessage>(m => contentsWhileLoading.Add(Find("AssetBundleWaiting").transform.Find("Contents").gameObject.activeSelf));
                    listening = true;
                }
            }

            Assert.Equal(new[] { true }, contentsWhileLoading);
            Assert.Contains(MVStateModule.State.MainMenu, completed);
            // The screen went with the Start state, taking its download window along.
            Assert.Null(Find("AssetBundleWaiting"));
        }
    }
}
