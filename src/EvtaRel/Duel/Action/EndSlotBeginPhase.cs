/*
 * Ends the slot begin phase for the turn player. Process adds 1 resource for each player. It then
 * marks SlotReady on every player who cannot recruit. It moves to SlotSpinningPhase if at least
 * one player can recruit, and otherwise goes straight to SlotMainPhase.
 */
namespace EvtaRel.Duel.Action {
  using EvtaRel.Duel.Execution;
  using System.Collections.Generic;

  /// <summary>
  /// スロット台：ターン開始フェイズの終了
  /// </summary>
  internal class EndSlotBeginPhase : DuelActionBase {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="playerNo">アクションしたプレイヤー</param>
    public EndSlotBeginPhase(PlayerNo playerNo) : base(playerNo) {
    }

    /// <summary>
    /// アクションを行なえるかどうか
    /// </summary>
    /// <param name="duel">Duel</param>
    /// <returns>実行するとエラーが起こるならfalseを返す</returns>
    public override bool Validate(Duel duel) {
      if (duel.TurnSide != playerNo) {
        return false;
      }

      if (duel.Phase != Phase.SlotBeginPhase) {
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

      // 互いのコスト回復
      foreach (PlayerNo eachPlayerNo in Duel.GetPlayerNoList()) {
        // Resource is added for both players, not only the turn player, and before the recruit
        // check.
        executions.AddRange(SlotMachineDuelCalculator.AddPlayerResource(duel, eachPlayerNo, 1));
      }


      // 各プレイヤーについて、採用可能かどうかをチェックし、1回スロットを回すかを判定する
      bool goToSpinManchine = false;
      // Players who cannot recruit are marked SlotReady in advance, so stopping the reels waits
      // only on those who can. If nobody can recruit, spinning is skipped entirely.
      duel.ForeachPlayer(player => {
        bool hasEmptySlot = SlotMachineDuelCalculator.CheckRecruitAble(duel, player.PlayerNo);
        if (!hasEmptySlot) {
          executions.Add(new SetPlayerFlag(player.PlayerNo, PlayerFlag.SlotReady));
        } else {
          goToSpinManchine = true;
        }
      });

      if (goToSpinManchine) {
        executions.Add(new SetPhase(playerNo.GetOppositePlayerNo(), Phase.SlotSpinningPhase, 1));
      } else {
        executions.Add(new SetPhase(playerNo.GetOppositePlayerNo(), Phase.SlotMainPhase, 0.2f));
      }

      return executions;
    }
  }
}
