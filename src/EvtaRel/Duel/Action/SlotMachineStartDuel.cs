/*
 * Starts a slot machine duel using the same ready handshake as the regular start action, but with
 * a setup built for slot play. StartDuel sets the started flag and shows the opponent. It disables
 * turn skip, campaign triggers, the half-damage counter and card replacement. It blocks moving
 * after an attack on each battlefield slot and battle-line attacks for each player. It then starts
 * the timer and opens turn 1 for Player1 directly in SlotSpinningPhase. Unlike the regular start,
 * there is no coin toss, no initial resource and no cosmic cube.
 */
namespace EvtaRel.Duel.Action {
  using System;
  using System.Collections.Generic;
  using EvtaRel.Duel.Execution;
  using Newtonsoft.Json;

  /// <summary>
  /// スロット台：デュエルを開始する
  /// </summary>
  public class SlotMachineStartDuel : DuelActionBase {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="playerNo">アクションしたプレイヤー</param>
    public SlotMachineStartDuel(PlayerNo playerNo) : base(playerNo) {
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

      // 対戦相手の演出
      if (duel.DuelType.IsPvp()) {
        executions.Add(new DisableWaitOpponent());
        executions.Add(new ShowOpponentLeader());
      }
      executions.Add(new ShowOpponentInitialDraw());

      // スロット台では使わない機能を無効にしておく
      executions.Add(new SetDuelFlag(DuelFlag.DisableTurnSkipButton, true));
      executions.Add(new SetDuelFlag(DuelFlag.CampaignDisableTrigger, true));
      executions.Add(new SetDuelFlag(DuelFlag.DisableHalfDamageCounter, true));
      executions.Add(new SetDuelFlag(DuelFlag.DisableCardReplace, true));
      executions.Add(new SetDuelFlag(DuelFlag.DuelStarted, true));

      // スロット台用設定
      foreach (SlotEnum slotEnum in duel.Battlefield.GetSlots().Keys) {
        executions.Add(new SetSlotFlag(slotEnum, SlotFlag.DisableMoveAfterAttack, true));
      }

      foreach (PlayerNo eachPlayerNo in Duel.GetPlayerNoList()) {
        executions.Add(new SetPlayerFlag(eachPlayerNo, PlayerFlag.DisableBattleLineAttack));
      }

      DateTime startTime = DateTime.UtcNow;
      executions.Add(new SetDuelTimerStartTime(startTime));
      executions.Add(new SetTurn(1));
      executions.Add(new SetTurnSide(PlayerNo.Player1));
      executions.Add(new SetCustomPresentation(PresentationType.SlotMachineStart));
      // Play begins in SlotSpinningPhase with Player1 as turn side, so the first turn skips the
      // begin phase and its resource gain.
      executions.Add(new SetPhase(PlayerNo.Player1, Phase.SlotSpinningPhase, 0));
      return executions;
    }

    /// <summary>
    /// シングルプレイ時にトスを実行できるか
    /// </summary>
    /// <param name="duel">Duel.</param>
    /// <returns>True if this instance is singleplay ready the specified duel.</returns>
    private bool IsSingleplayReady(Duel duel) {
      // In single play, only the local player's action can start the duel. An action from the
      // other side does nothing unless the opponent's ready flag is already set.
      return !duel.DuelType.IsPvp() && playerNo == duel.MyPlayerNo;
    }

    /// <summary>
    /// マルチプレイ時トスを実行できるか
    /// </summary>
    /// <param name="duel">Duel.</param>
    /// <returns>True if this instance is multiplay ready the specified duel.</returns>
    private bool IsMultiplayReady(Duel duel) {
      // As in the regular start, the opponent's flag is read from duel.Flags. The actor's own flag
      // queued in Process is not applied yet, so the duel starts on the action of the second
      // player to become ready.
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
