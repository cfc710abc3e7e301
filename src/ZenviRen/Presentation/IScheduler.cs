namespace ZenviRen.Presentation
{
    /// <summary>
    /// BeginInterrupt and EndInterrupt are paired calls; Update takes the seconds elapsed since the
    /// previous frame.
    /// </summary>
    public interface IScheduler
    {
        /// <summary>
        /// 演出を追加する
        /// </summary>
        void AddShot(IPresentationShot shot);

        /// <summary>
        /// 割り込み開始を通知する
        /// </summary>
        void BeginInterrupt();

        /// <summary>
        /// 割り込み終了を通知する
        /// </summary>
        void EndInterrupt();

        /// <summary>
        /// 再生する
        /// </summary>
        /// <param name="deltaSeconds">前フレームから今フレームまでの経過時間</param>
        void Update(float deltaSeconds);

        /// <summary>
        /// 全ての情報を初期化する
        /// </summary>
        void Clear();
    }
}
