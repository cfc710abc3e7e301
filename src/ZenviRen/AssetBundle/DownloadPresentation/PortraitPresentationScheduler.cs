using System.Collections.Generic;
using System.Linq;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    /// <summary>
    /// Runs one group of portraits in waves: after the start wait, each portrait cross fades to a
    /// valid bundle of its white list that it is not showing, one WaveInterval after the one
    /// before it (all at once with UseSyncedCrossFade); once the wave's fades are over the group
    /// idles for IdleTime and the next wave starts.
    /// </summary>
    public class PortraitPresentationScheduler
    {
        readonly List<SwappablePortrait> portraits;
        readonly DownloadPresentationLayerParameter parameter;
        readonly ValidAssetBundleRepository repository;
        readonly PortraitBundleType bundleType;
        readonly float startWaitingDuration;

        readonly UpdatingUniqueCallbackTimer timer = new UpdatingUniqueCallbackTimer();
        readonly Dictionary<SwappablePortrait, string> shownBundleNames = new Dictionary<SwappablePortrait, string>();

        bool isRunning;
        bool isPaused;
        bool isWaveRunning;

        public bool UseSyncedCrossFade { get; set; }

        public PortraitPresentationScheduler(List<SwappablePortrait> portraits, DownloadPresentationLayerParameter parameter,
            ValidAssetBundleRepository repository, PortraitBundleType bundleType, float startWaitingDuration)
        {
            this.portraits = portraits;
            this.parameter = parameter;
            this.repository = repository;
            this.bundleType = bundleType;
            this.startWaitingDuration = startWaitingDuration;
        }

        public void Start()
        {
            Start(startWaitingDuration);
        }

        public void Start(float waitingDuration)
        {
            isRunning = true;
            isPaused = false;
            isWaveRunning = false;
            timer.Start(waitingDuration, StartWave);
        }

        public void Poll()
        {
            if (!isRunning || isPaused)
                return;
            timer.Update();
        }

        public void EndScheduler()
        {
            isRunning = false;
            isWaveRunning = false;
        }

        public void Pause()
        {
            isPaused = true;
            foreach (var portrait in portraits)
                portrait.Pause();
        }

        public void Resume()
        {
            isPaused = false;
            foreach (var portrait in portraits)
                portrait.Resume();
        }

        public bool IsNothingShownYet()
        {
            return shownBundleNames.Count == 0;
        }

        /// <summary>
        /// Done between waves, once something has shown: a wave's fades are never cut short.
        /// </summary>
        public bool IsPresentationCompleted()
        {
            return !IsNothingShownYet() && !isWaveRunning;
        }

        /// <summary>
        /// Ends the wait before the next wave and the delays of the fades queued in this one.
        /// </summary>
        public void SkipAllDelay()
        {
            foreach (var portrait in portraits)
                portrait.SkipCrossFadeDelay();
            if (!isWaveRunning)
                timer.SkipAndComplete();
        }

        void StartWave()
        {
            if (!isRunning)
                return;

            var validNames = repository.ValidAssetBundleNames();
            float lastFadeEnd = 0f;
            for (int i = 0; i < portraits.Count; ++i)
            {
                var portrait = portraits[i];
                var bundleName = PickBundleName(portrait, validNames);
                if (bundleName == null)
                    continue;

                float delay = UseSyncedCrossFade ? 0f : i * parameter.WaveInterval;
                portrait.CrossFade(new PortraitBundle(bundleName, bundleType), delay);
                shownBundleNames[portrait] = bundleName;
                lastFadeEnd = System.Math.Max(lastFadeEnd, delay + portrait.Parameter.FadeDuration);
            }

            isWaveRunning = true;
            timer.Start(lastFadeEnd, EndWave);
        }

        void EndWave()
        {
            isWaveRunning = false;
            if (isRunning)
                timer.Start(parameter.IdleTime, StartWave);
        }

        /// <summary>
        /// A valid bundle of the portrait's white list, other than the one it shows; null when
        /// there is none.
        /// </summary>
        string PickBundleName(SwappablePortrait portrait, List<string> validNames)
        {
            string shown;
            shownBundleNames.TryGetValue(portrait, out shown);
            var candidates = portrait.WhiteList.SelectedCardAssetBundleNames.Intersect(validNames).Where(name => name != shown).ToList();
            if (candidates.Count == 0)
                return null;
            return candidates[UnityEngine.Random.Range(0, candidates.Count)];
        }
    }
}
