using System;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using static Program.Tests.TestHost;

namespace Program.Tests.Assets
{
    /// <summary>
    /// The start (StartSceneModule) settles the asset bundles through the AssetBundleModule
    /// the bootstrap registers; with the AssetBundleSimulator (the default) nothing is downloaded,
    /// the loading steps report their progress, the tables load and the play starts.
    /// </summary>
    public class AssetBundleTests : IDisposable
    {
        readonly List<string> messages = new List<string>();

        public AssetBundleTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
        }

        [Fact]
        public void StartSettlesTheBundlesAndInitializesTheTables()
        {
            // The example's Program class is hidden here by this project's Program namespace.
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
            RunUntil(() => GameSystem.IsInitialized);
            var bundles = GameSystem.FindModule<AssetBundleModule>();
            Assert.Same(bundles, AssetBundleManager.Module);
            Assert.Equal(AssetBundleModule.Status.None, bundles.CurrentStatus);
            var dispatcher = GameSystem.Dispatcher;
            dispatcher.RegisterHandler<AssetBundleModule.LoadingProgress>(m => messages.Add("Loading " + m.CurrentLoadingCount + "/" + m.TotalLoadingCount));
            dispatcher.RegisterHandler<AssetBundleModule.DownloadableAssetBundleSizeMessage>(m => messages.Add("Download " + m.DownloadTotalSize));
            dispatcher.RegisterHandler<AssetBundleModule.LoadingCompleteMessage>(m => messages.Add("Complete " + DB.IsInitialized));
            dispatcher.RegisterHandler<AssetBundleModule.StartPlayMessage>(m => messages.Add("Play"));

            RunUntil(() => bundles.CurrentStatus == AssetBundleModule.Status.ReadyFully);

            Assert.Equal(new[] { "Loading 0/0", "Download 0", "Loading 0/0", "Complete True", "Play" }, messages);
            Assert.True(AssetBundleManager.IsReady && AssetBundleManager.IsDownloadCompleted);
            Assert.Equal("SpiderManPeterParker", DB.LeaderDataRepository.Find("SpiderManPeterParker").Name);
            var size = new AssetBundleModule.TryGetDownloadableAssetBundleSizeQuery();
            Assert.True(size.Query());
            Assert.Equal(0L, size.DownloadTotalSize);
            // Nothing downloads in the background: the indicator is hidden.
            var indicator = Array.Find(Resources.FindObjectsOfTypeAll<GameObject>(), go => go.name == "BackgroundDownloadIndicator" && go.scene.isLoaded);
            Assert.False(indicator.activeSelf);
        }

        [Fact]
        public void ACardAssetComesFromTheCardsOwnBundle()
        {
            Type.GetType("Program, Example", true).GetMethod("LoadStartScene").Invoke(null, null);
            RunUntil(() => GameSystem.IsInitialized);
            var bundles = GameSystem.FindModule<AssetBundleModule>();
            RunUntil(() => bundles.CurrentStatus == AssetBundleModule.Status.ReadyFully);

            // A card view's character mask, loaded as CardViewLayout loads it.
            var mask = WaitFor.Return(AssetBundleManager.LoadCardAssetAsync<Texture2D>("SquirrelGirlDoreenAlleneGreen", "character_mask", false));
            var load = Chore.Execute(mask);
            RunUntil(() => load.IsDone);

            // The same asset as the card's synchronous load, not the default card's.
            Assert.NotNull(mask.Value);
            Assert.Same(AssetBundleManager.LoadCardAsset<Texture2D>("SquirrelGirlDoreenAlleneGreen", "character_mask"), mask.Value);
        }
    }
}
