/*
 * Stops one player's slot reel during SlotSpinningPhase. Once both sides are done, it recruits
 * from the machine and moves on to the action-card phase. The action stores the phase the player
 * saw, so Validate rejects it if the duel has since left that phase, or if that phase is anything
 * but SlotSpinningPhase. Process either marks the actor SlotReady and waits, or, when the opponent
 * is ready or cannot recruit, clears the opponent's flag, appends the recruit executions and sets
 * SlotActionCardPhase for the turn side.
 */
namespace EvtaRel.Duel.Action {
  using System.Collections.Generic;
  using EvtaRel.Duel.Execution;
  using Newtonsoft.Json;
  using System;

  /// <summary>
  /// スロットを止める
  /// </summary>
  internal class StopSlotMachine : DuelActionBase {
    /// <summary>
    /// 開始時のフェイズ
    /// </summary>
    [JsonProperty]
    private Phase currentPhase;

    /// <summary>
    /// 採用に利用するスロットのインデックス
    /// </summary>
    [JsonProperty]
    private int slotIndex;

    /// <summary>
    /// スロットの回転速度
    /// </summary>
    [JsonProperty]
    private int slotSpeed;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="playerNo">アクションしたプレイヤー</param>
    /// <param name="p">フェイズ</param>
    /// <param name="index">採用に利用するスロットのインデックス</param>
    /// <param name="speed">採用に利用するスロットの回転速度</param>
    public StopSlotMachine(PlayerNo playerNo, Phase p, int index, int speed) : base(playerNo) {
      currentPhase = p;
      slotIndex = index;
      slotSpeed = speed;
    }

    /// <summary>
    /// アクションを行なえるかどうか
    /// </summary>
    /// <param name="duel">Duel</param>
    /// <returns>実行するとエラーが起こるならfalseを返す</returns>
    public override bool Validate(Duel duel) {
      // フェイズ開始時と入れ違いになったらキャンセル
      if (duel.Phase != currentPhase) {
        return false;
      }

      switch (currentPhase) {
        case Phase.SlotSpinningPhase:
          break;
        default:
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
      bool player1HasEmptySlot = SlotMachineDuelCalculator.CheckRecruitAble(duel, PlayerNo.Player1);  // 1Pが採用できるかどうか（自分の為の演出表示をするかどうかを判定する）
      bool player2HasEmptySlot = SlotMachineDuelCalculator.CheckRecruitAble(duel, PlayerNo.Player2);  // 2Pが採用できるかどうか（自分の為の演出表示をするかどうかを判定する）

      // 相手も止めていたらアクションカードフェイズを開始する
      if (duel.GetPlayer(playerNo.GetOppositePlayerNo()).HasFlag(PlayerFlag.SlotReady)
          || (playerNo == PlayerNo.Player1 && !player2HasEmptySlot) || (playerNo == PlayerNo.Player2 && !player1HasEmptySlot)) {
        // The duel is cast to SlotMachineDuel for the recruit calculation; a duel of any other
        // type yields null here.
        SlotMachineDuel smDuel = duel as SlotMachineDuel;
        // フェイズを終了する
        executions.Add(new UnsetPlayerFlag(playerNo.GetOppositePlayerNo(), PlayerFlag.SlotReady));
        executions.AddRange(SlotMachineDuelCalculator.CreateRecruitFromSlotMachineExecutions(smDuel));
        executions.Add(new SetPhase(duel.TurnSide, Phase.SlotActionCardPhase, 1));
      } else {
        // 一時的にReadyステートにする
        executions.Add(new SetPlayerFlag(playerNo, PlayerFlag.SlotReady));
      }

      return executions;
    }
  }
}
