namespace ZenviRen.Presentation
{
    /// <summary>
    /// 演出グループ種類
    /// </summary>
    public enum ShotGroupType
    {
        /// <summary>
        /// None is 0, so an unset group plays no special way.
        /// </summary>
        None,
        /// <summary>
        /// 並行再生
        /// </summary>
        PlayParallel,
        /// <summary>
        /// 実行トリガー前再生
        /// </summary>
        PlayBeforeTriggerExecution,
        /// <summary>
        /// 実行トリガー時再生
        /// </summary>
        TriggerShot,
    }
}
