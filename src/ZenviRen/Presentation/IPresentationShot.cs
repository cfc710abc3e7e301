using EvtaRel.Duel;
using ZenviRen.Data;
using UnityEngine;
namespace ZenviRen.Presentation
{
    /// <summary>
    /// Build is expected once: a shot already built generates nothing more and still returns a
    /// time.
    /// </summary>
    public interface IPresentationShot
    {
        /// <summary>
        /// 追加遅延時間
        /// </summary>
        float AdditionalDelay { get; set; }
        /// <summary>
        /// 一回限りの演出用メッセージ群を生成する(ビルド済みは生成しない)
        /// メッセージを生成した時間を返す
        /// </summary>
        float Build();
        /// <summary>
        /// 演出用メッセージ群を取得する
        /// </summary>
        /// <returns>演出用メッセージ群</returns>
        TimelineList<PresentationMessageBase> GetMessages();
    }
}
