/*
 * Three lanes; Left is 0, so an unset lane reads as Left.
 */
namespace ZenviRen.Sound {
    /// <summary>
    /// 音楽に対して属性のようなものを指定する
    /// </summary>
    public enum MusicLane {
        Left,
        Center,
        Right,
    }
}
