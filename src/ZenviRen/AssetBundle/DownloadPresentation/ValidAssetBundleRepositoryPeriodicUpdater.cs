/*
 * Calls Update on a valid-asset-bundle repository whenever a TimeTracker interval has elapsed,
 * checked on each Poll. After each update the timer is rearmed with the fixed interval from the
 * constructor. SetPeriod only changes the wait before the next update, and the interval applies
 * again after that.
 */
using Melvezo;


namespace ZenviRen.AssetBundle.DownloadPresentation
{
    class ValidAssetBundleRepositoryPeriodicUpdater
    {
        float interval;

        TimeTracker validCardAssetBundleUpdateTimer = new TimeTracker();


        public ValidAssetBundleRepositoryPeriodicUpdater(float interval)
        {
            this.interval = interval;
            // The first update comes after 0.1 rather than after the configured interval.
            this.validCardAssetBundleUpdateTimer.Reset(0.1f);
        }


        /// <summary>
        /// Does nothing until the timer reports its interval is over.
        /// </summary>
        public void Poll(ref ValidAssetBundleRepository repository)
        {
            PeriodicUpdateValidCardAssetBundleRepository(ref repository);
        }


        void PeriodicUpdateValidCardAssetBundleRepository(ref ValidAssetBundleRepository repository)
        {
            if (this.validCardAssetBundleUpdateTimer.IsIntervalOver)
            {
                repository.Update();
                this.validCardAssetBundleUpdateTimer.Reset(this.interval);
            }
        }

        public void SetPeriod(float period)
        {
            // Affects one cycle only, because the update step resets the timer back to
            // this.interval.
            this.validCardAssetBundleUpdateTimer.Reset(period);
        }
    }
}
