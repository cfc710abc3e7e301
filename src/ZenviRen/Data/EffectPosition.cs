using UnityEngine;
namespace ZenviRen.Data
{
    /// <summary>
    /// Billboard is 0 and the default. Values follow position, so SlotWorldPosition is 11 and
    /// inserting any entry above shifts the leader and battleline values.
    /// </summary>
    public enum EffectPosition
    {
        Billboard,              // ビルボードスロット
        CharacterCenter,        // カードセンター
        Figure,                 // 足場
        FigureImage,            // 足場画像
        CharacterRoot,          // キャラクター原点
        SlotTransform,          // スロット原点
        WorldPosition,          // ワールド座標指定
        SlotBack,               // 足場の奥
        LeaderFigure,           // リーダー足場
        LeaderFigureImage,      // リーダー足場画像
        LeaderBillboard,        // リーダービルボード
        SlotWorldPosition,
        BattlelineLeaderImage,       // リーダー画像
        BattlelineLeaderAnchor,      // リーダーアンカー
        BattlelineLeaderRearEffect,  // リーダー背面
    }
}
