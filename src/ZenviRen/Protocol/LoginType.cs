namespace ZenviRen.Protocol
{
    /// <summary>
    /// 端末別のログインフロー種類.
    /// </summary>
    public enum LoginType
    {
        /// <summary>
        ///　ローカル
        /// </summary>
        Local,
        /// <summary>
        /// Tアプリ
        /// </summary>
        Toy,
        /// <summary>
        /// Count is 2, one past Toy; keep it last.
        /// </summary>
        Count,
    }
}
