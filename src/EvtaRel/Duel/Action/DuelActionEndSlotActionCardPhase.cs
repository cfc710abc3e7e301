/*
 * Ends the slot action-card phase for one player, but moves the duel on only after both sides have
 * ended it. Process checks the opponent's SlotReady flag. If the opponent has already finished, it
 * clears that flag and sets SlotMainPhase for the turn side. Otherwise it only marks the acting
 * player SlotReady, and the opponent's own action then completes the step.
 */
namespace EvtaRel.Duel.Action {
  using EvtaRel.Duel.Execution;
  using System.Collections.Generic;

  /// <summary>
  /// スロット台：アクションカード化フェイズの終了 
  /// </summary>
  internal class DuelActionEndSlotActionCardPhase : DuelActionBase {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="playerNo">アクションしたプレイヤー</param>
    public DuelActionEndSlotActionCardPhase(PlayerNo playerNo) : base(playerNo) {
    }

    /// <summary>
    /// アクションを行なえるかどうか
    /// </summary>
    /// <param name="duel">Duel</param>
    /// <returns>実行するとエラーが起こるならfalseを返す</returns>
    public override bool Validate(Duel duel) {
      if (duel.Phase != Phase.SlotActionCardPhase) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Actionを実行する
    /// </summary>
    /// <param name="duel">Duel</param>
    /// <returns>実行したアクションの詳細</returns>
    public override List<IExecution> Process(Duel duel) {
      List<IExecution> executions = new List<IExecution>();

      // 相手側も終了しているかどうか確認
      bool finished = duel.GetPlayer(playerNo.GetOppositePlayerNo()).HasFlag(PlayerFlag.SlotReady);
      if (finished) {
        // フェイズを終了する
        executions.Add(new UnsetPlayerFlag(playerNo.GetOppositePlayerNo(), PlayerFlag.SlotReady));
        // On this path the acting player's flag was never set, so only the waiting opponent's flag
        // needs clearing.
        executions.Add(new SetPhase(duel.TurnSide, Phase.SlotMainPhase, 1));
      } else {
        // 一時的にReadyステートにする
        executions.Add(new SetPlayerFlag(playerNo, PlayerFlag.SlotReady));
      }

      return executions;
    }
  }
}
