/*
 * Plays an event card in a PvP slot machine duel. It keeps the base class's cost payment, records
 * and AI comparison, and replaces only the checks. Validate drops the base rules on MainPhase and
 * turn side: the card is refused only during SlotMainPhase, so either player may use it in the
 * other phases. The card is also refused while the player carries the ActionCardUsed flag.
 */
namespace EvtaRel.Duel.Action {
  using System;
  using EvtaRel.Data;
  using EvtaRel.Duel.Execution;
  using Newtonsoft.Json;

  /// <summary>
  /// PVP スロット台：アクションカード使用
  /// </summary>
  public class SlotPvpUseActionCard : DuelActionUseActionCard {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="playerNo">アクションしたプレイヤー</param>
    /// <param name="cardId">使用するアクションカード。初期化時に指定したものと一致していないなら実行できない。</param>
    /// <param name="targetSlotEnum">対象に取るスロット</param>
    public SlotPvpUseActionCard(PlayerNo playerNo, int cardId, SlotEnum? targetSlotEnum) : base(playerNo, cardId, targetSlotEnum) {
    }

    /// <summary>
    /// アクションを行なえるかどうか
    /// </summary>
    /// <param name="duel">Duel</param>
    /// <returns>実行するとエラーが起こるならfalseを返す</returns>
    public override bool Validate(Duel duel) {
      // スロットマシン進行中ではない場合
      if (duel.Phase == Phase.SlotMainPhase) {
        return false;
      }

      var player = duel.GetPlayer(playerNo);

      // EventCard使用不可
      if (player.HasFlag(PlayerFlag.CanNotUseEventCard)) {
        return false;
      }

      // アクションカード使用カウント
      if (player.HasFlag(PlayerFlag.ActionCardUsed)) {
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

      // 使用コストが足りているかどうか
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
  }
}
