using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Melvezo;
using UnityEngine;
using Xunit;
using ZenviRen.AssetBundle;
using ZenviRen.AssetBundle.DownloadPresentation;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using UnityEngine.UI;
using static Program.Tests.TestHost;

namespace Program.Tests.Assets
{
    /// <summary>
    /// As a device build runs the start (config AssetBundleSimulator off), it downloads the
    /// app and patch bundles of the bundle server's list (the stand-in, serving a folder of this
    /// machine at the config's AssetBundleServer) that the local bundle folder lacks, once the
    /// download window's confirm is clicked; a cancel or a failed download asks through the retry
    /// window.
    /// </summary>
    public class BundleDownloadTests : IDisposable
    {
        readonly string served = Path.Combine(Path.GetTempPath(), "BundleServer-" + Guid.NewGuid().ToString("N"));
        readonly List<MVStateModule.State> entered = new List<MVStateModule.State>();
        readonly List<long> sizes = new List<long>();
        readonly List<long> progress = new List<long>();
        bool allowedToPlay;

        public BundleDownloadTests()
        {
            EngineHost.Reset();
            GameSystem.Cleanup();
            if (Directory.Exists(AssetBundleModule.LocalBundlePath))
                Directory.Delete(AssetBundleModule.LocalBundlePath, true);
            // The app's sound bundle, which the sound groups load from before any download.
            Directory.CreateDirectory(Path.Combine(AssetBundleModule.LocalBundlePath, "sounds/prefabs/dynamic"));
            File.WriteAllBytes(Path.Combine(AssetBundleModule.LocalBundlePath, "sounds/prefabs/dynamic/common@app"), new byte[10]);
            Serve("data@app", 2000);
            Serve("carddata/spidermanpeterparker@bundle", 100000);
            Serve("carddata/ironmantonystark@bundle", 100000);
            Serve("carddata/ironmantonystark@hq", 5000);

            TestHost.LoadStartScene();
            RunUntil(() => GameSystem.IsInitialized);
            GameSystem.Config.Load("AssetBundleSimulator=false\nAssetBundleServer=http://localhost" + served);
            var dispatcher = GameSystem.Dispatcher;
            dispatcher.RegisterHandler<MVStateModule.StateSwitchComplete>(m => entered.Add(m.State));
            dispatcher.RegisterHandler<AssetBundleModule.DownloadableAssetBundleSizeMessage>(m => sizes.Add(m.DownloadTotalSize));
            dispatcher.RegisterHandler<AssetBundleModule.DownloadProgress>(m => progress.Add(m.DownloadedSize));
            dispatcher.RegisterHandler<AssetBundleModule.StartPlayMessage>(m =>
            {
                var allow = new AssetBundleModule.AllowToGoAfterLoadingStepQuery();
                allowedToPlay = allow.Query() && allow.IsAllowed;
            });
        }

        /// <summary>
        /// Runs the start to the waiting screen, whose windows show only while they ask.
        /// </summary>
        static void RunToWaitingScreen()
        {
            RunUntil(() => GameObject.Find("AssetBundleWaiting") != null);
            foreach (var window in new[] { "DownloadConfirmWindow", "RetryConfirmWindow" })
                GameObject.Find("AssetBundleWaiting/" + window).SetActive(false);
        }

        public void Dispose()
        {
            GameSystem.Cleanup();
            EngineHost.Reset();
            Directory.Delete(served, true);
            if (Directory.Exists(AssetBundleModule.LocalBundlePath))
                Directory.Delete(AssetBundleModule.LocalBundlePath, true);
        }

        void Serve(string name, int size)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(served, name)));
            File.WriteAllBytes(Path.Combine(served, name), new byte[size]);
        }

        static GameObject WaitingScreen
        {
            get { return Resources.Load<GameObject>("Prefabs/UI/AssetBundleWaiting"); }
        }

        static bool Shown(string window)
        {
            var waiting = GameObject.Find("AssetBundleWaiting");
            return waiting != null && waiting.transform.Find(window).gameObject.activeInHierarchy;
        }

        static void Click(string button)
        {
            new MVUIMessage.AssistClick().Dispatch(button);
        }

        [Fact]
        public void ConfirmedDownloadFillsTheLocalFolderAndReachesTheMainMenu()
        {
            // A bundle the device holds is not downloaded again.
            Directory.CreateDirectory(AssetBundleModule.LocalBundlePath);
            File.WriteAllBytes(Path.Combine(AssetBundleModule.LocalBundlePath, "data@app"), new byte[10]);
            LayOutDownloadPresentation("carddata/spidermanpeterparker@bundle", "carddata/ironmantonystark@bundle");
            RunToWaitingScreen();
            RunUntil(() => Shown("DownloadConfirmWindow"));

            Click("DownloadConfirmWindow/Confirm");
            RunUntil(() => entered.Contains(MVStateModule.State.MainMenu), 600);

            Assert.Equal(new[] { 200000L }, sizes);
            Assert.Equal(200000L, progress[progress.Count - 1]);
            Assert.Equal(10, new FileInfo(Path.Combine(AssetBundleModule.LocalBundlePath, "data@app")).Length);
            Assert.Equal(100000, new FileInfo(Path.Combine(AssetBundleModule.LocalBundlePath, "carddata/ironmantonystark@bundle")).Length);
            Assert.False(File.Exists(Path.Combine(AssetBundleModule.LocalBundlePath, "carddata/ironmantonystark@hq")));
            var valid = new AssetBundleModule.ValidBundleQuery { BundleNameToCheckValidation = "carddata/spidermanpeterparker@bundle" };
            Assert.True(valid.Query() && valid.IsValid);
            // The download presentation had shown its portraits and let the play start.
            Assert.True(allowedToPlay);
        }

        [Fact]
        public void CancelledOrFailedDownloadAsksThroughTheRetryWindow()
        {
            RunToWaitingScreen();
            RunUntil(() => Shown("DownloadConfirmWindow"));
            Click("DownloadConfirmWindow/Cancel");
            RunUntil(() => Shown("RetryConfirmWindow"));
            Click("RetryConfirmWindow/Confirm");
            RunUntil(() => Shown("DownloadConfirmWindow"));

            // The server loses a bundle of its list: the download fails on it.
            var lost = Path.Combine(served, "carddata/ironmantonystark@bundle");
            File.Move(lost, lost + ".moved");
            Click("DownloadConfirmWindow/Confirm");
            RunUntil(() => Shown("RetryConfirmWindow"));
            Assert.False(entered.Contains(MVStateModule.State.MainMenu));

            File.Move(lost + ".moved", lost);
            Click("RetryConfirmWindow/Confirm");
            RunUntil(() => entered.Contains(MVStateModule.State.MainMenu), 600);
            Assert.True(File.Exists(Path.Combine(AssetBundleModule.LocalBundlePath, "carddata/ironmantonystark@bundle")));
        }

        /// <summary>
        /// The options' additional download button, shown while the server's list has additional
        /// (`@hq`) bundles that the device lacks: the download window asks; a cancel leaves the
        /// button, a confirm downloads them in the background and the button goes.
        /// </summary>
        [Fact]
        public void TheOptionsDownloadTheAdditionalBundles()
        {
            var hq = new byte[150000];
            new System.Random(17).NextBytes(hq);
            Serve("carddatahq/ironmantonystark@hq", 0);
            File.WriteAllBytes(Path.Combine(served, "carddatahq/ironmantonystark@hq"), hq);
            var local = Path.Combine(AssetBundleModule.LocalBundlePath, "carddatahq/ironmantonystark@hq");
            RunToWaitingScreen();
            RunUntil(() => Shown("DownloadConfirmWindow"));
            Click("DownloadConfirmWindow/Confirm");
            RunUntil(() => entered.Contains(MVStateModule.State.MainMenu), 600);
            Assert.False(AssetBundleManager.IsHQReady);

            // A blank prefab's tab bar holds no tabs: the popup, open and wired, fails on its first.
            try { new ModalModule.OpenOptionMenu().Dispatch(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
            RunUntil(() => TestHost.Shown<OptionPopup>() != null);
            var button = TestHost.Shown<OptionPopup>().transform.Find("Button_ResourceDownload").GetComponent<Button>();
            Assert.True(button.gameObject.activeInHierarchy);

            button.onClick.Invoke();
            RunUntil(() => Shown("DownloadConfirmWindow"));
            Click("DownloadConfirmWindow/Cancel");
            RunUntil(() => button.interactable);
            Assert.True(button.gameObject.activeSelf);
            Assert.False(File.Exists(local));

            // The server loses the second of the two: the download fails halfway, with the first
            // (the served folder's other additional bundle, 5000 bytes) there.
            File.Move(Path.Combine(served, "carddatahq/ironmantonystark@hq"), Path.Combine(served, "lost"));
            button.onClick.Invoke();
            RunUntil(() => Shown("DownloadConfirmWindow"));
            Click("DownloadConfirmWindow/Confirm");
            RunUntil(() => button.interactable, 600);
            Assert.True(button.gameObject.activeSelf);
            Assert.True(File.Exists(Path.Combine(AssetBundleModule.LocalBundlePath, "carddata/ironmantonystark@hq")));
            Assert.False(AssetBundleManager.IsHQReady);

            File.Move(Path.Combine(served, "lost"), Path.Combine(served, "carddatahq/ironmantonystark@hq"));
            button.onClick.Invoke();
            RunUntil(() => Shown("DownloadConfirmWindow"));
            Click("DownloadConfirmWindow/Confirm");
            RunUntil(() => !button.gameObject.activeSelf, 600);
            Assert.Equal(hq, File.ReadAllBytes(local));
            Assert.Equal(hq.Length, progress[progress.Count - 1]);
            Assert.True(AssetBundleManager.IsHQReady);
        }

        /// <summary>
        /// The waiting screen's download presentation, as its prefab holds it: one character
        /// portrait that may show the given card bundles.
        /// </summary>
        static void LayOutDownloadPresentation(params string[] cardBundles)
        {
            var layer = WaitingScreen.transform.Find("Contents/DownloadPresentation");
            var whiteList = layer.Find("Portrait").GetComponent<SwappableIllustPortrait>().WhiteList;
            typeof(CardAssetBundleNameMultiSelector).GetField("selectedCardAssetBundleNames", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(whiteList, cardBundles);
            layer.GetComponent<DownloadPresentationLayer>();
        }
    }
}
