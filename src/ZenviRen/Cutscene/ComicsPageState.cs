/*
 * Internal per-page states from None through playback, touch handling and page transition; None is
 * 0, the default.
 */
namespace ZenviRen.Cutscene {
    /// <summary>
    /// single page touch state
    /// </summary>
    internal enum ComicsPageState {
        None,
        PreparePlaying,
        Playing,
        PlayingEnd,
        WaitingCut,
        Waiting,
        TouchBegin,
        TouchTracking,
        TouchReleased,
        MoveToNextPage,
        Transiting,
    }
}
