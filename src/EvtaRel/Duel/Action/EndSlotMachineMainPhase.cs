namespace EvtaRel.Duel.Action {
  using EvtaRel.Duel.Execution;
  using Newtonsoft.Json;
  using System.Collections.Generic;

  /// <summary>
  /// スロット台：ターン終了
  /// </summary>
  internal class EndSlotMachineMainPhase : DuelActionBase {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="playerNo">アクションしたプレイヤー</param>
    public EndSlotMachineMainPhase(PlayerNo playerNo) : base(playerNo) {
    }

    /// <summary>
    /// アクションを行なえるかどうか
    /// </summary>
    /// <param name="duel">Duel</param>
    /// <returns>実行するとエラーが起こるならfalseを返す</returns>
    public override bool Validate(Duel duel) {
      // Only the turn player can end main phase.
      if (duel.TurnSide != playerNo) {
        return false;
      }

      if (duel.Phase != Phase.SlotMainPhase) {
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

      // 攻撃フェイズの処理を作成し、複製したデュエルに適用する
      Duel dummyDuel = duel.Clone() as Duel;
      var doddols = SlotMachineDuelCalculator.CreateAttackPhaseExecutions(dummyDuel);
      executions.AddRange(doddols);
      foreach (var execution in doddols) {
        execution.Execute(dummyDuel);
      }

      // ターン加算は player2 から player1 へ切り替わる時
      if (playerNo == PlayerNo.Player2) {
        executions.Add(new SetTurn(dummyDuel.Turn + 1));
      }
      executions.Add(new SetTurnSide(playerNo.GetOppositePlayerNo()));
      executions.Add(new SetPhase(playerNo.GetOppositePlayerNo(), Phase.SlotBeginPhase, 0.1f));

      return executions;
    }
  }
}
