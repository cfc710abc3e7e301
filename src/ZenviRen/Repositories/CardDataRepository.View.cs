using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using IxmeZa;
using ZenviRen.Data;

namespace ZenviRen.Repositories
{
    /// <summary>
    /// How the cards are drawn: their layout in each kind of card view, where their faces are,
    /// how they sit in the cutscenes' boxes, and the cards each one is related to.
    /// </summary>
    public partial class CardDataRepository
    {
        /// <summary>
        /// The card whose art stands in for a card that has none.
        /// </summary>
        public const string DEFAULT_CARD_NAME = "Dummy";

        private Dictionary<string, Dictionary<CardViewType, CardViewData>> cardViewDataTable;
        private Dictionary<string, CardViewFaceData> cardViewFaceDataTable;
        private Dictionary<string, CharacterBoxOffsetData> characterBoxOffsetDataTable;
        private Dictionary<string, RelationData> relationDataTable;

        private void LoadViewTables()
        {
            cardViewDataTable = BundleResources.LoadEncodedJson<Dictionary<string, Dictionary<CardViewType, CardViewData>>>("Data/CardViewData")
                                ?? new Dictionary<string, Dictionary<CardViewType, CardViewData>>();
            foreach (var card in cardViewDataTable)
            {
                foreach (var view in card.Value)
                    view.Value.Key = CardViewData.MakeKey(card.Key, view.Key);
            }
            cardViewFaceDataTable = BundleResources.LoadEncodedJson<Dictionary<string, CardViewFaceData>>("Data/CardViewFaceData")
                                    ?? new Dictionary<string, CardViewFaceData>();
            characterBoxOffsetDataTable = BundleResources.LoadEncodedJson<Dictionary<string, CharacterBoxOffsetData>>("Data/CharacterBoxOffsetData")
                                          ?? new Dictionary<string, CharacterBoxOffsetData>();
            relationDataTable = BundleResources.LoadEncodedJson<Dictionary<string, RelationData>>("Data/RelationData")
                                ?? new Dictionary<string, RelationData>();
        }

        /// <summary>
        /// A card or view with no row is drawn as laid out: no offsets, unit scales, no effects.
        /// </summary>
        public CardViewData FindCardViewData(string cardName, CardViewType viewType)
        {
            Dictionary<CardViewType, CardViewData> views;
            CardViewData viewData;
            if (cardName != null && cardViewDataTable.TryGetValue(cardName, out views) && views.TryGetValue(viewType, out viewData))
                return viewData;
            return new CardViewData { Key = CardViewData.MakeKey(cardName, viewType) };
        }

        public CardViewData FindCardDetailViewData(string cardName)
        {
            return FindCardViewData(cardName, CardViewType.Detail);
        }

        public CardViewData FindCardIllustViewData(string cardName)
        {
            return FindCardViewData(cardName, CardViewType.Illust);
        }

        /// <summary>
        /// A card with no row has its face at the art's centre.
        /// </summary>
        public CardViewFaceData FindCardViewFaceData(string cardName)
        {
            CardViewFaceData faceData;
            return cardName != null && cardViewFaceDataTable.TryGetValue(cardName, out faceData) ? faceData : new CardViewFaceData();
        }

        /// <summary>
        /// Null for a card with no row.
        /// </summary>
        public CharacterBoxOffsetData FindCharacterBoxOffsetData(string cardName)
        {
            CharacterBoxOffsetData offsetData;
            return cardName != null && characterBoxOffsetDataTable.TryGetValue(cardName, out offsetData) ? offsetData : null;
        }

        /// <summary>
        /// A card with no row is related to no card.
        /// </summary>
        public RelationData GetRelationData(string cardName)
        {
            RelationData relationData;
            return cardName != null && relationDataTable.TryGetValue(cardName, out relationData) ? relationData : new RelationData(null, null, null, null);
        }

        public string GetDefaultCardName(string cardName)
        {
            return DEFAULT_CARD_NAME;
        }

        /// <summary>
        /// Every card as "shown name:card name", in uniqueId order.
        /// </summary>
        public List<string> GetAllLocalizedCardNames()
        {
            return GetAllCard().Select(LocalizedName).ToList();
        }

        /// <summary>
        /// The character cards (melee and range) as GetAllLocalizedCardNames gives them.
        /// </summary>
        public List<string> GetAllLocalizedCharacterCardNames()
        {
            return GetAllCard().Where(x => x.cardType == CardType.MeleeCharacterCard || x.cardType == CardType.RangeCharacterCard)
                               .Select(LocalizedName).ToList();
        }

        private static string LocalizedName(CardData cardData)
        {
            return DB.LocalizationDataRepository.TranslateText(cardData.currentAliasKey) + ":" + cardData.name;
        }
    }
}
