using ZenviRen.Protocol;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using UnityEngine;
namespace ZenviRen.DuelScene {
    /// <summary>
    /// AI 行動のタスク.
    /// </summary>
    public enum AITask {
        /// <summary>
        /// 攻撃不可能なカードをリストから除外する.
        /// </summary>
        ChangeUnusableCards = 0,

        /// <summary>
        /// カードの行動を構築する.
        /// </summary>
        BuildCardActions = 1,

        /// <summary>
        /// 移動の行動を構築する.
        /// </summary>
        BuildMoveActions = 2,

        /// <summary>
        /// カードの行動を構築する(特殊ミッション専用).
        /// </summary>
        BuildCardActionsForSpeciallMission = 3,

        /// <summary>
        /// エンドレス難易度用AI構築.
        /// </summary>
        BuildCardActionsForInfinity,

        /// <summary>
        /// キャラクター召喚以外の行動を構築する
        /// </summary>
        BuildCardActionListWithoutRecruitCharacter,

        /// <summary>
        /// Values are explicit only up to 3; numbering then continues by position, so this is 6,
        /// and inserting any member before it shifts this and every later value.
        /// </summary>
        CheckNoticeRecruit,

        /// <summary>
        /// バトルライン攻撃の準備を行う.
        /// </summary>
        PrepareBattleLineAttack,

        /// <summary>
        /// リーサルを見つける.
        /// </summary>
        FindLethalAction,

        /// <summary>
        /// リーサル対決を行う.
        /// </summary>
        DefendLethalBattleLineAttack,

        /// <summary>
        /// バトルライン攻撃を防ぐ.
        /// </summary>
        DefendBattleLineAttack,

        /// <summary>
        /// バトルラインの攻撃を行う.
        /// </summary>
        BattleLineAttack,

        /// <summary>
        /// リソースを取る.
        /// </summary>
        TakeResource,

        /// <summary>
        /// リソースが満タンでなければリソースを取る.
        /// </summary>
        TakeResourceIfNotFull,

        /// <summary>
        /// リソース残り3以下ならリソース.
        /// </summary>
        TakeResourceIfUnder3,

        /// <summary>
        /// 古いアクションをフィルター処理を行う.
        /// </summary>
        FilterRecentAction,

        /// <summary>
        /// 最善アクションを選択する.
        /// </summary>
        ChooseBestAction,

        /// <summary>
        /// ターンを終了する.
        /// </summary>
        TurnEnd,

        /// <summary>
        /// 何もしない.
        /// </summary>
        DoNothing,
    }
}
