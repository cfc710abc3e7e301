namespace ZenviRen.Data
{
    /// <summary>
    /// 弾着時動作を実行するタイミング
    /// </summary>
    public enum FireTiming
    {
        /// <summary>
        /// OnStart is 0, so an unset timing runs the action at launch.
        /// </summary>
        OnStart,        // 発射した時に実行する
        OnEnd,          // 着弾した時に実行する
    }
}
