namespace ZenviRen.Presentation
{
    /// <summary>
    /// One shot of the presentation: messages on a timeline of its own that starts at 0, and the
    /// time the shot takes. Shots fill messages and duration in their constructor, or override
    /// Build to fill them when the scheduler plays the shot.
    /// </summary>
    public class PresentationShotBase : IPresentationShot
    {
        protected readonly TimelineList<PresentationMessageBase> messages = new TimelineList<PresentationMessageBase>();
        protected float duration;

        public float Duration
        {
            get { return this.duration; }
        }

        public float AdditionalDelay { get; set; }

        /// <summary>
        /// Shots of one group name that come in a row are played together when the group type is
        /// PlayParallel.
        /// </summary>
        public string ShotGroupName { get; set; }
        public ShotGroupType ShotGroupType { get; set; }

        public virtual float Build()
        {
            return this.duration;
        }

        public TimelineList<PresentationMessageBase> GetMessages()
        {
            return this.messages;
        }

        /// <summary>
        /// Plays the shot after what this shot holds so far: its messages follow at the current
        /// duration, which grows by the shot's time.
        /// </summary>
        protected T Append<T>(T shot) where T : IPresentationShot
        {
            float shotDuration = shot.Build();
            this.AddMessages(shot, this.duration);
            this.duration += shotDuration;
            return shot;
        }

        /// <summary>
        /// Builds the shot and puts its messages on this timeline from startTime on; the duration
        /// is left to the caller. Returns the time at which the merged shot ends.
        /// </summary>
        protected float Merge(IPresentationShot shot, float startTime)
        {
            float shotDuration = shot.Build();
            this.AddMessages(shot, startTime);
            return startTime + shotDuration;
        }

        private void AddMessages(IPresentationShot shot, float startTime)
        {
            foreach (var pair in shot.GetMessages())
            {
                this.messages.Add(startTime + pair.Key, pair.Value);
            }
        }
    }
}
