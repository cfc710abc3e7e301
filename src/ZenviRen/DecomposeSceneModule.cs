/*
 * Drives the changed-card list screen and its decompose flow. On registration it pushes a UI
 * history entry, has cardRenewalModule rebuild its changed-card list, and sends RenewalCards to
 * ChangedCardListUI. The three handlers then chain popups. A slot click opens the change-log popup
 * with before and after data. Its decompose button opens the decompose popup with powder and gold
 * totals. Confirming sends GrindCard, and GrindCard's callback shows the mail rewards plus gold
 * and refreshes the list. Every step reads the user's CardRework row for the card, keyed by card
 * name, for its count.
 */
using Melvezo;
using ZenviRen;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using SELRINOR.Network;
using SilvervineServerEngine;

namespace ZenviRen
{
    /// <summary>
    /// ChangedCardListUI에서 카드 클릭 → CardChangeLog(BeforeAfter + 보유장 + 분해개수)
    /// → 분해 팝업 → 확인/보류 분기 처리
    /// </summary>
    public class DecomposeSceneModule : Module
    {
        /// <summary>
        /// Source of the user's CardRework rows; their count and endTime decide what each decompose
        /// step shows or allows.
        /// </summary>
        [Injection] private ServerDataModule serverData;
        [Injection] private CardModule cardModule;
        [Injection] private CardRenewalModule cardRenewalModule;

        public override void OnRegistered()
        {
            base.OnRegistered();

            // UIHistory 푸시
            var historyCall = new ZenviRen.UI.UIHistoryModule.PushHistory();
            historyCall.Name    = "ChangedCardList";
            historyCall.NameKey = "Text/UIHistory/UIHistoryData/Name/ChangedCardList";
            historyCall.Dispatch();

            // 변경된 카드 정보 준비
            cardRenewalModule.ChangedCardInfoList();

            // UI에 데이터 전달
            var initCall = new ZenviRen.UI.ChangedCardListUI.Initilaize();
            initCall.ChangedCardList = cardRenewalModule.RenewalCards;
            initCall.Dispatch();
        }

        /// <summary>
        /// ChangedCardListUI 슬롯 클릭 → CardChangeLogPopup 열기
        /// </summary>
        [Handler]
        private void OnHandler(ZenviRen.UI.ChangedCardListUI.Call_CardChangedLogPopup msg)
        {
            ZenviRen.Protocol.CardRow cardRow           = cardModule.GetCard(msg.CardName);
            ZenviRen.Protocol.CardReworkRow cardReworkRow = serverData.User.CardRework.ReadByKey(EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue(msg.CardName));

            // Fallbacks let the popup open even when the user has no card row (level 1) or no
            // rework row (count 0).
            int level = cardRow != null ? cardRow.level : 1;
            int count = cardReworkRow != null ? cardReworkRow.count : 0;

            // CardChangeLogPopup Open
            var openCall = new ZenviRen.UI.Modal.ModalModule.OpenCardChangeLogPopupCall();
            // Before data comes from the renewal repository and after data from the current card
            // repository, keyed by the same raw card name.
            openCall.BeforeCardData = ZenviRen.Data.DB.CardRenewalDataRepository.GetCardData(msg.CardName);                           // before
            openCall.AfterCardData  = ZenviRen.Data.DB.CardDataRepository.GetCardData(msg.CardName);           // after (현재 데이터)
            openCall.Level          = level;
            openCall.Count          = count;
            openCall.Dispatch();
        }

        /// <summary>
        /// CardChangeLogPopup의 "재화 파편으로 분해하기" 버튼 클릭 → DecomposePopup Open
        /// </summary>
        [Handler]
        private void OnHandler(ZenviRen.UI.CardChangeLogPopup.Call_DecomposePopup msg)
        {
            EvtaRel.CardName cardName = EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue(msg.CardName);

            ZenviRen.Protocol.CardReworkRow cardReworkRow = serverData.User.CardRework.ReadByKey(cardName);
            EvtaRel.Data.CardData cardData               = ZenviRen.Data.DB.CardDataRepository.GetCardData(msg.CardName);
            ZenviRen.Data.CardRarityData rarityData       = ZenviRen.Data.DB.CardRarityDataRepository.Data[cardData.rarity];

            // Powder is the whole rework count times the rarity's rate, e.g. count 3 at rate 10
            // gives 30.
            int exchangeRate  = rarityData.ParticleExchange;
            int powderCount   = cardReworkRow.count * exchangeRate;
            int rowLevel      = cardModule.GetCard(cardName).level;
            // Gold is the level-up gold already spent on this card, summed by GetSumGoldCost from
            // its current level.
            int gold          = GetSumGoldCost(cardData.rarity, rowLevel);

            var openCall              = new ZenviRen.UI.Modal.ModalModule.OpenDecomposePopupCall();
            openCall.CardName         = cardName;
            openCall.Level            = rowLevel;
            openCall.PowderType       = rarityData.ParticleName;
            openCall.PowderCount      = powderCount;
            openCall.Gold             = gold;
            // GrindCount is the full rework count, so the popup offers every reworked copy at
            // once.
            openCall.GrindCount       = cardReworkRow.count;
            openCall.Dispatch();
        }

        /// <summary>
        /// DecomposePopup 확인 → CardModule.GrindCard 전송
        /// </summary>
        [Handler]
        private void OnHandler(ZenviRen.UI.DecomposePopup.DecomposeCard msg)
        {
            EvtaRel.CardName cardName = msg.CardName;

            ZenviRen.Protocol.CardReworkRow cardReworkRow = serverData.User.CardRework.ReadByKey(cardName);

            // Does nothing when there is no rework row or nothing left to grind.
            if (cardReworkRow == null || cardReworkRow.count == 0)
            {
                return;
            }

            // 기간 만료 체크
            if (cardReworkRow.endTime < Timestamp.FromDateTime(System.DateTime.UtcNow, Timezone.UTC))
            {
                return;
            }

            // Copied from the message into a local so the callback below uses the value shown in
            // the popup.
            int gold = msg.Gold;

            // ChangedCardListUI에서 분해 → GrindCard 전송
            cardModule.GrindCard(cardName, () =>
            {
                // 메일 보상 확인 (GRIND_REWARD 키)
                string rewardKey = "GRIND_REWARD";
                MailModule mailModule = Melvezo.GameSystem.FindModule<MailModule>();
                System.Collections.Generic.List<ZenviRen.UI.MailRewardData> rewardDataList = mailModule.PopRewards(rewardKey);

                // 메일 보상에 금화 추가
                if (gold > 0)
                {
                    string moneyType = EvtaRel.MoneyType.Gold.ToString();
                    ZenviRen.UI.MailRewardData goldReward = new ZenviRen.UI.MailRewardData();
                    goldReward.ProductType = moneyType;
                    goldReward.ProductName = moneyType;
                    goldReward.Count       = gold;
                    rewardDataList.Add(goldReward);
                }

                // MailReward 애니메이션 팝업 호출
                var modalCall          = new ModalModule.OpenMailRewardCall();
                modalCall.RewardKey    = rewardKey;
                modalCall.RewardDataList = rewardDataList;
                modalCall.Dispatch();

                // 카드 정보 갱신 + UI 재초기화
                cardRenewalModule.ChangedCardInfoList();
                var updateCall = new ZenviRen.UI.ChangedCardListUI.Update();
                updateCall.ChangedCardList = cardRenewalModule.RenewalCards;
                updateCall.Dispatch();
            });
        }

        /// <summary>
        /// 카드 레벨에 따른 누적 골드 비용 계산
        /// </summary>
        private int GetSumGoldCost(EvtaRel.CardRarity rarity, int rowLevel)
        {
            int sum = 0;
            // Sums the required gold for levels 1 through rowLevel - 1. Level 1 gives 0; level 4
            // adds the costs for levels 1, 2 and 3.
            for (int i = 1; i < rowLevel; i++)
            {
                sum += ZenviRen.Data.DB.CardLevelUpRepository.GetRequiredGold(rarity, i);
            }
            return sum;
        }
    }
}
