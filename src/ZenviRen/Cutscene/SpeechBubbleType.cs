namespace ZenviRen.Cutscene {
    /// <summary>
    /// Speech bubble kinds.
    /// </summary>
    public enum SpeechBubbleType {
        /// <summary>
        /// Talk is 0 and the default; Auto is last, at 6.
        /// </summary>
        Talk,
        Think,
        Shout,
        Radios,
        ShoutNegative,
        Machine,
        Auto,
    }
}
