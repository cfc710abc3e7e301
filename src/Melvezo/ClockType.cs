namespace Melvezo
{
    /// <summary>
    /// Realtime and DateTime keep running under pause, while both frame-time clocks stop with it.
    /// </summary>
    public enum ClockType
    {
        /// <summary>
        /// Unity 엔진이 시작한 이후로 지난 절대적인 시간을 
        /// 표현합니다.
        /// 일시정지 같은 효과를 주어도 영향을 끼치지 않습니다.
        /// 주로 UI 갱신에 사용됩니다.
        /// </summary>
        UnityRealtime,
        /// <summary>
        /// Unity 엔진 시각 기준으로, 프로그램이 실행된 이후로
        /// 지난 시간을 표현합니다.
        /// 일시정지 같은 효과를 주면 영향을 받습니다.
        /// </summary>
        UnityFrameTime,
        /// <summary>
        /// Unity 엔진 시각 기준으로, 프로그램이 실행된 이후로
        /// 지난 시간을 표현합니다.
        /// 일시정지 같은 효과를 주면 영향을 받습니다.
        /// FixedUpdate 에서 시간간격을 측정할 수 있습니다.
        /// </summary>
        UnityFixedFrameTime,
        /// <summary>
        /// 현실 시간 기준으로, 프로그램이 실행된 이후로
        /// 지난 시간을 표현합니다.
        /// 일시정지 같은 효과를 주어도 영향을 끼치지 않습니다.
        /// 주로 네트워크 통신에 사용됩니다.
        /// </summary>
        DateTime,

        /// <summary>
        /// Default equals UnityFrameTime, so ToString on that value may print either name.
        /// </summary>
        Default = UnityFrameTime,
    }
}
