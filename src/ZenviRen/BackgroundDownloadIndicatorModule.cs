/*
 * Shows a download-progress indicator that persists across scene loads, updating its percentage
 * text on each DownloadProgress message and toggling visibility on VisibleIndicatorMessage.
 */
using Melvezo;
using IxmeZa;
using static IxmeZa.InjectionHelper;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace ZenviRen
{
    [Prefab("Prefabs/UI/BackgroundDownloadIndicator", "BackgroundDownloadIndicator")]
    class BackgroundDownloadIndicatorModule : Module
    {
        public class VisibleIndicatorMessage : Melvezo.MessageBase
        {
            public bool Visible;
        }

        [SceneObject("BackgroundDownloadIndicator")]
        private UnityEngine.GameObject root;
        [SceneObject("BackgroundDownloadIndicator/ProgressText")]
        private Text progressText;

        private InjectionHelper injection = new InjectionHelper();

        public override void OnRegistered()
        {
            injection.Fill(this);

            UnityEngine.Object.DontDestroyOnLoad(root);
        }

        public override void OnUnregistering()
        {
            injection.Clear(this);
            root.DestroySelf();
        }

        [Handler]
        void OnHandle(AssetBundle.AssetBundleModule.DownloadProgress msg)
        {
            // Percent is DownloadedSize * 100 / TotalSize, rounded by the ### format: 256 of 1024
            // gives "25%", while 0 prints only "%" because # drops a zero digit.
            FontManager.CheckDefaultFont(progressText).text = string.Format("{0:###}%", msg.DownloadedSize * 100f / msg.TotalSize);
        }

        [Handler]
        void OnHandle(VisibleIndicatorMessage msg)
        {
            root.SetActive(msg.Visible);
        }
    }
}
