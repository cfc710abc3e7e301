using EvtaRel.Data;
using ZenviRen.Protocol;
using static ZenviRen.Data.DB;

namespace ZenviRen.DeckEditor
{
    /// <summary>
    /// One owned card as the deck editor lists it: its data, level and extra copies from the card
    /// row, what the next level-up costs, and its place in the list.
    /// </summary>
    public class CardElement
    {
        public CardData CardData { get; private set; }
        public int Level { get; private set; }
        public int Extra { get; private set; }
        public int Index { get; private set; }
        public bool IsInDeck { get; set; }
        public bool IsNewCard { get; private set; }
        public bool HasIndicator { get; private set; }
        /// <summary>
        /// Set by DeckAutoCompleteHelper for the cards it picks.
        /// </summary>
        public bool IsRecommend { get; set; }

        public int NextLevelUpCount
        {
            get { return CardLevelUpRepository.GetRequiredCount(CardData.rarity, Level); }
        }

        public int NextLevelUpGold
        {
            get { return CardLevelUpRepository.GetRequiredGold(CardData.rarity, Level); }
        }

        public CardElement(CardRow row, int index, bool isNewCard, bool hasIndicator)
        {
            CardData = CardDataRepository.GetCardData(row.cardName.RawValue);
            Level = row.level;
            Extra = row.extra;
            Index = index;
            IsNewCard = isNewCard;
            HasIndicator = hasIndicator;
        }
    }
}
