/*
 * Shows another player's deck read-only: the leader card with its name, HP and description, then
 * one slot per deck card. Awake caches the slot selectors and card views under the deck group
 * once. Initialize pairs them by index, so the two lists must line up one to one in hierarchy
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Sound;
using DG.Tweening;
using Sirenix.OdinInspector;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public class OpponentDeckDetailViewPopup : BasePopup
    {
        [SceneObject("./Button_Back")]
        Button closeButton;
        [SceneObject("./TitleText")]
        Text titleText;
        [SceneObject("./CARD_Leader")]
        CardView cardView;
        [SceneObject("./LeaderNameText")]
        Text leaderNameText;
        [SceneObject("./LeaderHpText")]
        Text leaderHpText;
        [SceneObject("./DescriptionText")]
        Text descriptionText;
        [SceneObject("./DeckCardList")]
        Transform deckGroup;

        List<StateSelector.StateSelector_V3> slotList;
        List<CardView> cardList;

        protected override void Awake()
        {
            base.Awake();

            closeButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, closeButton.gameObject);
            });

            // Collected in hierarchy order and only from active objects; Initialize indexes
            // cardList with the same i as slotList.
            slotList = new List<StateSelector.StateSelector_V3>(deckGroup.GetComponentsInChildren<StateSelector.StateSelector_V3>());
            cardList = new List<CardView>(deckGroup.GetComponentsInChildren<CardView>());
        }

        public void Initialize(string userName, int userLevel, ZenviRen.DeckEditor.DeckType deckType, EvtaRel.DeckInfo deckInfo)
        {
            titleText.SetTextTranslator("Text/ViewProfile/Deck", userName);

            var leaderData = Data.DB.LeaderDataRepository.Find(deckInfo.LeaderCard);
            var cardData = Data.DB.CardDataRepository.GetCardData(leaderData.Name);
            // The shown leader name is the card's current alias key, translated by
            // SetTextTranslator below.
            var leaderName = cardData.currentAliasKey;
            var triggerValues = Data.DB.LeaderDataRepository.GetLeaderTriggerValue(leaderData.Name).ToArray();

            var querry = new DeckModule.GetLeaderHp(deckInfo.LeaderCard, userLevel, deckType);
            // HP depends on the owner's level and deck type, not only on the leader card.
            querry.Query();

            // The leader is always drawn at level 1, while deck cards below use their stored
            // levels.
            cardView.Set(cardData, 1, 0);

            leaderNameText.SetTextTranslator(leaderName);
            leaderHpText.text = querry.HP.ToString();
            descriptionText.SetTextTranslator(leaderData.DescKey, triggerValues);

            for (int i = 0; i < slotList.Count; i++)
            {
                // Slots past the deck's card count show the EmptyCard state; deck cards past the
                // slot count are not shown.
                if(i < deckInfo.Cards.Count)
                {
                    var info = deckInfo.Cards[i];
                    slotList[i].Set("HandCard");
                    cardList[i].Set(Data.DB.CardDataRepository.GetCardData(info.CardName), info.Level, 0);
                }
                else
                {
                    slotList[i].Set("EmptyCard");
                }
            }

            Open();
        }
    }
}
