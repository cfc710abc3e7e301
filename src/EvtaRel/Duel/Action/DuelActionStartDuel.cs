/*
 * Starts a regular duel once the required players are ready, and returns the executions that set
 * up turn one. In PvP duels, Process first queues the acting player's ready flag. It then starts
 * the duel if a non-PvP action comes from the local player, or if the opponent's ready flag is
 * already present. StartDuel builds the setup in this order: started flag and coin toss, initial
 * resources, cosmic cubes, challenge penalty, timer, opponent reveal, and finally turn 1 with
 * Player1 in TurnBeginPhase. Validate allows the action only while the turn counter is still 0.
 */
namespace EvtaRel.Duel.Action {
  using System;
  using System.Collections.Generic;
  using EvtaRel.Duel.Execution;
  using Newtonsoft.Json;

  /// <summary>
  /// アクション : ゲーム開始
  /// </summary>
  public class DuelActionStartDuel : DuelActionBase {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="playerNo">アクションしたプレイヤー</param>
    public DuelActionStartDuel(PlayerNo playerNo) : base(playerNo) {
    }

    /// <summary>
    /// アクションを行なえるかどうか
    /// </summary>
    /// <param name="duel">Duel</param>
    /// <returns>実行するとエラーが起こるならfalseを返す</returns>
    public override bool Validate(Duel duel) {
      if (duel.Turn != 0) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// デュエル開始実行
    /// </summary>
    /// <param name="duel">Duel</param>
    /// <returns>The executions.</returns>
    protected List<IExecution> StartDuel(Duel duel) {
      List<IExecution> executions = new List<IExecution>();
      executions.Add(new SetDuelFlag(DuelFlag.DuelStarted, true));
      executions.Add(new CoinToss(PlayerNo.Player1));

      if (duel.DuelType.IsPvp()) {
        executions.Add(new DisableWaitOpponent());
      }

      // Each side's initial resource is applied only when it is positive; index 0 belongs to
      // Player1 and index 1 to Player2.
      if (duel.InitialPlayerResource[0] > 0) {
        executions.Add(new SetPlayerResourceCount(PlayerNo.Player1, duel.InitialPlayerResource[0], duel.InitialPlayerResource[0], -1, true));
      }

      if (duel.InitialPlayerResource[1] > 0) {
        executions.Add(new SetPlayerResourceCount(PlayerNo.Player2, duel.InitialPlayerResource[1], duel.InitialPlayerResource[1], -1, true));
      }

      // コズミックキューブを与える
      executions.AddRange(DuelCalculator.CreateDropCosmicCubeExecutions(duel, playerNo, 2, false));

      if (duel.DuelType == DuelType.Challenge) {
        // ペナルティ表示
        executions.Add(new SetAIPanelty(duel.AIPanelty));

        Player player = duel.GetPlayer(PlayerNo.Player1);
        int previousHp = player.HP;

        // Example: MaxHp 30 and HP 24 give a penaltyDmage of 6, which is passed along with the
        // previous HP of 24. At full HP, no execution is added.
        if (player.HP < player.MaxHp) {
          // チャレンジ仕様でHPが最大でない場合は「NoDamage」のペナルティで減らされた状態からスタートさせる。

          int penaltyDmage = player.MaxHp - player.HP;

          executions.Add(new SetLeaderHpByChallengePenalty(PlayerNo.Player1, previousHp, penaltyDmage));
        }
      }

      DateTime startTime = DateTime.UtcNow;
      executions.Add(new SetDuelTimerStartTime(startTime));
      if (duel.DuelType.IsPvp()) {
        executions.Add(new ShowOpponentLeader());
      }

      executions.Add(new ShowOpponentInitialDraw());
      executions.Add(new SetTurn(1));
      executions.Add(new SetTurnSide(PlayerNo.Player1));
      executions.Add(new SetPhase(PlayerNo.Player1, Phase.TurnBeginPhase, 0));
      return executions;
    }

    /// <summary>
    /// シングルプレイ時にトスを実行できるか
    /// </summary>
    /// <param name="duel">Duel.</param>
    /// <returns>True if this instance is singleplay ready the specified duel.</returns>
    private bool IsSingleplayReady(Duel duel) {
      return !duel.DuelType.IsPvp() && playerNo == duel.MyPlayerNo;
    }

    /// <summary>
    /// マルチプレイ時トスを実行できるか
    /// </summary>
    /// <param name="duel">Duel.</param>
    /// <returns>True if this instance is multiplay ready the specified duel.</returns>
    private bool IsMultiplayReady(Duel duel) {
      // This reads the opponent's ready flag, not the actor's: an action from Player1 looks for
      // Player2Ready. Process only queues the actor's own flag without applying it, so the duel
      // starts on the action of whichever side becomes ready second.
      DuelFlag duelFlag = (playerNo == PlayerNo.Player1) ? DuelFlag.Player2Ready : DuelFlag.Player1Ready;
      return duel.Flags.Contains(duelFlag);
    }

    /// <summary>
    /// Actionを実行する
    /// </summary>
    /// <param name="duel">Duel</param>
    /// <returns>実行したアクションの詳細</returns>
    public override List<IExecution> Process(Duel duel) {
      List<IExecution> executions = new List<IExecution>();

      // DuelStartReady
      if (duel.DuelType.IsPvp()) {
        DuelFlag duelFlag = (playerNo == PlayerNo.Player1) ? DuelFlag.Player1Ready : DuelFlag.Player2Ready;
        executions.Add(new SetDuelFlag(duelFlag, true));
      }

      // デュエル開始
      if (IsSingleplayReady(duel) || IsMultiplayReady(duel)) {
        executions.AddRange(StartDuel(duel));
      }

      return executions;
    }
  }
}
