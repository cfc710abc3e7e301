namespace ZenviRen.Sound {
    /// <summary>
    /// Draw effect sound.
    /// </summary>
    public enum DrawSound {
        /// <summary>
        /// None is 2, so an unset field reads as Single.
        /// </summary>
        Single,
        Multiple,
        None,
        /// <summary>
        /// The first card of a long draw, then the others.
        /// </summary>
        Start,
        Random,
    }
}
