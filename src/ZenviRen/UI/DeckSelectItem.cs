/*
 * Draws one deck entry in the dropdown list and calls back with its index when it is pressed.
 */
namespace ZenviRen.UI
{
    using System;
    using static ZenviRen.Data.DB;
    using ZenviRen.DeckEditor;
    using ZenviRen.Sound;
    using ZenviRen.UI.StateSelector;
    using EvtaRel;
    using Melvezo;
    using UnityEngine.UI;

    public class DeckSelectItem : MVUIPartBehaviour
    {
        [SceneObject("./")]
        private StateSelector_V3 selector;
        [SceneObject("./")]
        private Button button;

        [SceneObject("./CARD_Leader")]
        private CardView cardView;

        [SceneObject("./Text_DeckName")]
        private Text deckNameText;

        [SceneObject("./Text_Quantity")]
        private Text cardCountText;

        protected override void Awake()
        {
            base.Awake();

            // The click sound is bound once here; SetData adds the selection callback alongside
            // it.
            button.onClick.AddListener(() => SoundModule.PlayUISound(UISound.Click, button.gameObject));
        }

        public void SetData(DeckInfo deckInfo, int index, bool isSelect, Action<int> onSelect)
        {
            button.interactable = !isSelect;
            // The callback gets the index passed in, which is the deck's position in the caller's
            // list.
            button.onClick.AddListener(() => onSelect(index));
            selector.Set(isSelect ? "Selected" : "Normal");
            selector.Set(DeckValidHelper.IsValid(deckInfo.Cards, DeckType.Default) ? "Complete" : "Incomplete");

            var cardData = CardDataRepository.GetCardData(deckInfo.LeaderCard);
            cardView.Set(cardData, 1, 0);

            deckNameText.text = deckInfo.GetDisplayName();
            // Counts slots whose card name is non-empty against a fixed 12, so a deck with 10
            // filled slots shows 10/12.
            cardCountText.text = $"{deckInfo.Cards.FindAll(cardInfo => !cardInfo.CardName.IsNullOrEmpty()).Count}/{12}";
        }
    }
}
