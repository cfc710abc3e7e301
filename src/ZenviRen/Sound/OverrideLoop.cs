namespace ZenviRen.Sound {
    /// <summary>
    /// Default is 0, so an unset value follows the AudioClip's own loop setting.
    /// </summary>
    public enum OverrideLoop {
        /// <summary>
        /// AudioClip のセッティングに従う.
        /// </summary>
        Default,

        /// <summary>
        /// 強制ループ.
        /// </summary>
        Loop,

        /// <summary>
        /// 強制単発.
        /// </summary>
        Single,
    }
}
