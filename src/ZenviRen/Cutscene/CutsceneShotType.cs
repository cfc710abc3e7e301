namespace ZenviRen.Cutscene {
    /// <summary>
    /// Type determining the operation of one characters
    /// </summary>
    public enum CutsceneShotType {
        /// <summary>
        /// Shot is 0 and the default kind.
        /// </summary>
        Shot,
        Yield,
    }
}
