/*
 * Plays an event card from the turn player's hand during MainPhase, and also acts as an action the
 * AI can compare. Validate rejects the play on the wrong phase or turn, when event cards are
 * blocked, when the card is missing, unavailable or not an EventCard, when it costs too much, or
 * when its triggers cannot be used. Process pays the cost and queues the card use; when the card
 * is not reusable and the leader skill is usable, it runs that skill first. It then appends the
 * action, use and shown-card records.
 */
namespace EvtaRel.Duel.Action {
  using System;
  using System.Collections.Generic;
  using EvtaRel.Data;
  using EvtaRel.Duel.Execution;
  using Newtonsoft.Json;

  /// <summary>
  /// アクション: アクションカード使用
  /// </summary>
  public class DuelActionUseActionCard : DuelActionBase, IDuelAIUsableAction {
    /// <summary>
    /// 対象とするアクションカード
    /// </summary>
    [JsonProperty]
    public readonly int cardId;

    /// <summary>
    /// 対象とするスロット。対象なしのアクションカードはnull。
    /// </summary>
    [JsonProperty]
    public readonly SlotEnum? targetSlotEnum;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="playerNo">アクションしたプレイヤー</param>
    /// <param name="cardID">使用するアクションカード。初期化時に指定したものと一致していないなら実行できない。</param>
    /// <param name="targetSlotEnum">対象に取るスロット</param>
    [JsonConstructor]
    public DuelActionUseActionCard(PlayerNo playerNo, int cardID, SlotEnum? targetSlotEnum) : base(playerNo) {
      cardId = cardID;
      this.targetSlotEnum = targetSlotEnum;
    }

    /// <summary>
    /// アクションを行なえるかどうか
    /// </summary>
    /// <param name="duel">Duel</param>
    /// <returns>実行するとエラーが起こるならfalseを返す</returns>
    public override bool Validate(Duel duel) {
      // メインフェイズではない場合
      if (duel.Phase != Phase.MainPhase) {
        return false;
      }

      // 相手のターンの場合
      if (duel.TurnSide != playerNo) {
        return false;
      }

      var player = duel.GetPlayer(playerNo);

      // EventCard使用不可
      if (player.HasFlag(PlayerFlag.CanNotUseEventCard)) {
        return false;
      }

      var hand = player.GetHand();
      var cardDesc = hand.FindCardById(cardId);
      if (cardDesc == null) {
        // 手札にないとだめ
        return false;
      }

      if (cardDesc.IsCardAvailable == false) {
        // 使用不可カードは対象外
        return false;
      }
      // コストが足りない
      if (player.GetCardCost(cardDesc.CardCost) > player.ResourceCount) {
        return false;
      }

      // アクションカード以外は使えない
      var cardData = duel.CardFactory.GetCardData(cardDesc);
      if (cardData.cardType != CardType.EventCard) {
        return false;
      }

      // トリガー使用出来ない場合
      var trackDesc = duel.FindCardDesc(cardId);

      //  けどトリガー内容が事前に取れないケースがあるので・・・ getter 作った
      var triggerDatas = duel.TriggerTable.GetTriggerDatas(trackDesc.Name);

      // TriggerTableの中には基本IDで入っているのでtrack DataのName
      if (triggerDatas != null && !DuelCalculator.CheckEventCardUsable(duel, playerNo, targetSlotEnum, cardDesc.CardId, triggerDatas)) {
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

      var player = duel.GetPlayer(playerNo);
      var hand = player.GetHand();
      var cardDesc = hand.FindCardById(cardId);
      int resourceCost = player.GetCardCost(cardDesc.CardCost);

      // ペナルティなどとの兼ね合いで消えないケースもある
      if (player.IgnoreConsumeResource) {
        resourceCost = 0;
      }

      // Example: 5 resources and a cost of 3 give 2, and the execution carries -3 as the change.
      // With IgnoreConsumeResource, both the change and the recorded recent cost become 0.
      int resource = player.ResourceCount - resourceCost;

      // 使ったコスト消費
      executions.Add(new SetPlayerResourceCount(playerNo, resource, -resourceCost, -1, false));
      executions.Add(new SetPlayerRecentUsedCardCost(playerNo, resourceCost));

      // カード効果前に再使用出来るかどうか考慮しておく
      bool canReUse = DuelCalculator.IsActionCardReusable(duel, this.cardId);

      // リーダースキル : アクションカードの効果がリーダースキルとして再び発動することがある
      Leader leader = player.Leader;
      if (!canReUse && leader.CheckLeaderSkillUsable("WaspJanetVanDyne")) {
        SlotEnum? actionCardtargetSlot = targetSlotEnum;
        if (targetSlotEnum == null) {
          // A card with no target is given Slot1 as the leader-skill target, while the
          // UseActionCard execution keeps the original null target.
          actionCardtargetSlot = SlotEnum.Slot1;
        }
        var leaderTriggeredExecutions = TriggerProcessor.ProcessLeaderSkill(duel, playerNo, leader, new List<TargetInfo>() {
            new TargetInfo(playerNo, actionCardtargetSlot, cardDesc.CardId, cardDesc.Name)
        });

        executions.AddRange(leaderTriggeredExecutions);
        bool retrigger = false;
        // The skill's executions are scanned for a TriggerExecution whose first inner execution is
        // a UseActionCard; only that first inner execution of each is examined. If one is found,
        // no separate UseActionCard is added for this play.
        foreach (var execution in leaderTriggeredExecutions) {
          var trigger_execution = execution as TriggerExecution;
          if (trigger_execution == null) {
            continue;
          }

          foreach (var trigger_execute in trigger_execution.Executions) {
            var action = trigger_execute as EvtaRel.Duel.Execution.UseActionCard;
            if (action != null) {
              retrigger = true;
            }

            break;
          }
        }
        if (!retrigger) {
          executions.Add(new EvtaRel.Duel.Execution.UseActionCard(playerNo, targetSlotEnum, cardDesc.CardId, canReUse));
        }
      } else {
        // リーダースキルで再発動している時もあるので渡しておく
        executions.Add(new EvtaRel.Duel.Execution.UseActionCard(playerNo, targetSlotEnum, cardDesc.CardId, canReUse));
      }

      var cardData = duel.CardFactory.GetCardData(cardDesc);

      {
        var subjects = new List<string>() {
            "ActionCard",
            cardData.name
          };
        // Two records are written: a generic action record with the subjects ActionCard and the
        // card name, and a use-card record tagged with UseCardEnum.ActionCard.
        executions.Add(new ActionRecord(playerNo, subjects));
        executions.Add(new UseCardRecord(playerNo, UseCardEnum.ActionCard.ToString(), cardData.name));
      }

      {
        executions.Add(new ShowedCardRecord(playerNo, cardData.name, cardDesc.Level));
      }
      return executions;
    }

    /// <summary>
    /// IDuelAIUsableActionの実装 同じアクションかどうか判定
    /// </summary>
    /// <param name="action">比較するアクション</param>
    /// <returns></returns>
    public bool IsSameAction(IDuelAIUsableAction action) {
      DuelActionUseActionCard targetAction = action as DuelActionUseActionCard;

      if (targetAction == null) {
        return false;
      }

      if (targetAction.playerNo != playerNo) {
        return false;
      }

      if (targetAction.cardId != cardId) {
        return false;
      }

      // This is a nullable comparison: two untargeted plays (both null) match, but null does not
      // match a slot.
      if (targetAction.targetSlotEnum != targetSlotEnum) {
        return false;
      }

      return true;
    }
  }
}
