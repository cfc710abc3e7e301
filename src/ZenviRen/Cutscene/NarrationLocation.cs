namespace ZenviRen.Cutscene {
    /// <summary>
    /// Position kind of the narration
    /// </summary>
    public enum NarrationLocation {
        /// <summary>
        /// Top is 0, so an unset location is Top, not Center.
        /// </summary>
        Top,
        Center,
        Bottom,
    }
}
