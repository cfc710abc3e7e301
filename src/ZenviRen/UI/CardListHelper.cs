/*
 * Filters and sorts generic card lists for the deck editor UI and supplies the translated label
 * for each sort option. Callers pass a GetCardData delegate that maps each list item to its
 * CardData, so the same code serves any item type. FilterCardList narrows the list by name text
 * and then by a series of bitmask tests. SortCardList picks a primary key plus tie-breakers and
 * hands them to SortComparision, which also looks up owned-card state in CardModule, rarity data
 * and the player's money.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using EvtaRel;
using static ZenviRen.Data.DB;
using Melvezo;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel;


namespace ZenviRen.UI
{
    public class CardListHelper
    {
        /// <summary>
        /// Maps a list item to the static card data that filtering and sorting read. It is called
        /// again for each item in every filter and on every sort comparison.
        /// </summary>
        public delegate CardData GetCardData<T>(T data);

        /// <summary>
        /// The caller's variable is reassigned to new lists, and the list object passed in is left
        /// unchanged. Each FilterData mask field is a bit set, and an item stays only if the bit
        /// for its value is set, so a mask of 0 removes every item for that filter.
        /// </summary>
        public static void FilterCardList<T>(ref List<T> list, FilterData filterData, GetCardData<T> getCardData)
        {
            // Name matching is a case-insensitive substring test on the translated alias name.
            // Items whose name translates to empty are dropped.
            if (!filterData.CardName.IsNullOrEmpty())
            {
                List<T> filteredList = new List<T>();
                string cardName;
                foreach (T data in list)
                {
                    cardName = getCardData(data).currentAliasKey.TranslateText();
                    if (cardName.IsNullOrEmpty())
                        continue;
                    if (cardName.ToLower().Contains(filterData.CardName.ToLower()))
                        filteredList.Add(data);
                }

                list = filteredList;
            }

            // Filters run in FilterType declaration order, each on the previous result. Enum
            // values without a case here leave the list as it is.
            foreach (FilterType filterType in Enum.GetValues(typeof(FilterType)))
            {
                switch (filterType)
                {
                    case FilterType.Cost:
                        // The bit number equals the cost: a cost-3 card is kept when bit 3 (value
                        // 8) is set in Cost.
                        list = list.FindAll(t => (filterData.Cost & (1 << getCardData(t).cost)) > 0);
                        break;

                    case FilterType.Rarity:
                        // Rarity is shifted by one: Order 0 tests bit 1 (value 2), and Order 2
                        // tests bit 3 (value 8).
                        list = list.FindAll(t => ((filterData.Rarity) & (1 << (int)(getCardData(t).rarity.Order + 1))) > 0);
                        break;

                    case FilterType.Level:
                        list = list.FindAll(t =>
                        {
                            CardData cardData = getCardData(t);

                            // The level comes from a separate GetCardLevel query on each card
                            // name, so this filter runs one query per item.
                            CardModule.GetCardLevel levelQuery = new CardModule.GetCardLevel { CardName = cardData.name };
                            levelQuery.Query();

                            return (filterData.Level & (1 << levelQuery.Level)) > 0;
                        });
                        break;

                    case FilterType.CardType:
                        list = list.FindAll(t => ((filterData.CardType) & (1 << (int)(getCardData(t).cardType))) > 0);
                        break;

                    case FilterType.Ability:
                        // This filter always removes cards that have no AbilityTag.
                        list = list.FindAll(t => getCardData(t).AbilityTag != null && (filterData.Ability & (1 << (int)(getCardData(t).AbilityTag))) > 0);
                        break;

                    case FilterType.Season:
                        // The season string loses its first character and the rest is parsed as an
                        // integer. A parsed 3 tests bit 2 (value 4).
                        list = list.FindAll(t => (filterData.Season & (1 << (getCardData(t).season.Remove(0, 1).ToInt() - 1))) > 0);
                        break;
                }
            }
        }

        /// <summary>
        /// Sorts in place. Each sort type names its primary key followed by tie-breakers; for
        /// example, Cost compares cost, then rarity, then attack. Sort types without a case leave
        /// the order unchanged. List.Sort is not stable, so items equal on every key may end up in
        /// any order. useLevel decides whether attack and HP use the owned card's level or level 1.
        /// </summary>
        public static void SortCardList<T>(List<T> list, SortType sortType, GetCardData<T> getCardData, bool useLevel)
        {
            switch (sortType)
            {
                case SortType.Name:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Name, SortType.Rarity, SortType.Cost, SortType.Atk));
                    break;
                case SortType.Level:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Level, SortType.Rarity, SortType.Cost, SortType.Atk));
                    break;
                case SortType.Rarity:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Rarity, SortType.Cost, SortType.Atk));
                    break;
                case SortType.Star:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Star, SortType.Rarity, SortType.Cost, SortType.Atk));
                    break;
                case SortType.Cost:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Cost, SortType.Rarity, SortType.Atk));
                    break;
                case SortType.Atk:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Atk, SortType.Rarity, SortType.Cost));
                    break;
                case SortType.Hp:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Hp, SortType.Rarity, SortType.Cost, SortType.Atk));
                    break;
                case SortType.AtkHp:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.AtkHp, SortType.Rarity, SortType.Cost));
                    break;
                case SortType.Season:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Season, SortType.Rarity, SortType.Cost, SortType.Atk));
                    break;
                case SortType.GetTime:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.GetTime, SortType.Rarity, SortType.Cost, SortType.Atk));
                    break;
                case SortType.Upradeable:
                    list.Sort((a, b) => SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Upradeable, SortType.Rarity, SortType.Cost, SortType.Atk));
                    break;
            }

        }

        /// <summary>
        /// Walks the keys in order and returns the first nonzero result, or 0 if every key ties.
        /// Apart from Name, every key puts larger values first by comparing b to a. A card not
        /// found in CardModule counts as level 1 and, for GetTime, as time 0.
        /// </summary>
        static int SortComparision(CardData a, CardData b, bool useLevel, params SortType[] sortOrder)
        {
            var cardModule = GameSystem.FindModule<CardModule>();
            int comparison = 0;
            foreach (SortType sortType in sortOrder)
            {
                switch (sortType)
                {
                    case SortType.Name:
                        string aName = a.currentAliasKey.TranslateText();
                        string bName = b.currentAliasKey.TranslateText();

                        // When either name is empty, only emptiness is compared. False sorts
                        // before true, so named cards come first, and two empty names tie and fall
                        // through to the next key.
                        if (aName.IsNullOrEmpty() || bName.IsNullOrEmpty())
                        {
                            comparison = aName.IsNullOrEmpty().CompareTo(bName.IsNullOrEmpty());
                            break;
                        }

                        comparison = aName.CompareTo(bName);
                        break;
                    case SortType.Level:
                        var aResult = cardModule.GetCard(a.name);
                        var bResult = cardModule.GetCard(b.name);
                        int aLevel = aResult == null ? 1 : aResult.level;
                        int bLevel = bResult == null ? 1 : bResult.level;
                        comparison = bLevel.CompareTo(aLevel);
                        break;

                    case SortType.Rarity:
                        comparison = b.rarity.CompareTo(a.rarity);
                        break;
                    case SortType.Star:
                        var aStar = cardModule.GetCard(a.name);
                        var bStar = cardModule.GetCard(b.name);
                        int aStarLv = aStar == null ? 1 : aStar.level;
                        int bStarLv = bStar == null ? 1 : bStar.level;
                        // Star ranks by owned level plus rarity order; level 3 with Order 2 scores
                        // 5.
                        int aStarLvRare = aStarLv + a.rarity.Order;
                        int bStarLvRare = bStarLv + b.rarity.Order;
                        comparison = bStarLvRare.CompareTo(aStarLvRare);
                        break;
                    case SortType.Cost:
                        int bcost = b.cost;
                        comparison = bcost.CompareTo(a.cost);
                        break;
                    case SortType.Atk:
                        var aAtk = cardModule.GetCard(a.name);
                        var bAtk = cardModule.GetCard(b.name);
                        // Without useLevel both cards are passed level 1, so the order depends
                        // only on base attack and rarity.
                        int aAtkLv = (useLevel && aAtk != null) ? aAtk.level : 1;
                        int bAtkLv = (useLevel && bAtk != null) ? bAtk.level : 1;

                        int aAtkValue = DuelCalculator.GetCharacterAttackByLevel(a.atk, CardLevelEnhanceDataRepository.EnhanceTable, aAtkLv, a.rarity);
                        int bAtkValue = DuelCalculator.GetCharacterAttackByLevel(b.atk, CardLevelEnhanceDataRepository.EnhanceTable, bAtkLv, b.rarity);

                        comparison = bAtkValue.CompareTo(aAtkValue);
                        break;
                    case SortType.Hp:
                        var aHp = cardModule.GetCard(a.name);
                        var bHp = cardModule.GetCard(b.name);                        
                        int aHpLv = (useLevel && aHp != null) ? aHp.level : 1;
                        int bHpLv = (useLevel && bHp != null) ? bHp.level : 1;
                        // HP goes through the same GetCharacterAttackByLevel call used for attack,
                        // starting from the card's base hp.
                        int aHpValue = DuelCalculator.GetCharacterAttackByLevel(a.hp, CardLevelEnhanceDataRepository.EnhanceTable, aHpLv, a.rarity);
                        int bHpValue = DuelCalculator.GetCharacterAttackByLevel(b.hp, CardLevelEnhanceDataRepository.EnhanceTable, bHpLv, b.rarity);
                        comparison = bHpValue.CompareTo(aHpValue);
                        break;
                        
                    case SortType.AtkHp:
                        var aHpAtk = cardModule.GetCard(a.name);
                        var bHpAtk = cardModule.GetCard(b.name);
                        int aHpAtkLv = (useLevel && aHpAtk != null) ? aHpAtk.level : 1;
                        int bHpAtkLv = (useLevel && bHpAtk != null) ? bHpAtk.level : 1;

                        int aHpAtkAtkValue = DuelCalculator.GetCharacterAttackByLevel(a.atk, CardLevelEnhanceDataRepository.EnhanceTable, aHpAtkLv, a.rarity);
                        int bHpAtkAtkValue = DuelCalculator.GetCharacterAttackByLevel(b.atk, CardLevelEnhanceDataRepository.EnhanceTable, bHpAtkLv, b.rarity);
                        int aHpAtkHpValue = DuelCalculator.GetCharacterAttackByLevel(a.hp, CardLevelEnhanceDataRepository.EnhanceTable, aHpAtkLv, a.rarity);
                        int bHpAtkHpValue = DuelCalculator.GetCharacterAttackByLevel(b.hp, CardLevelEnhanceDataRepository.EnhanceTable, bHpAtkLv, b.rarity);

                        // AtkHp ranks by the sum of the two level-adjusted values.
                        int aTotalAtkHp = aHpAtkAtkValue + aHpAtkHpValue;
                        int bTotalAtkHp = bHpAtkAtkValue + bHpAtkHpValue;

                        comparison = bTotalAtkHp.CompareTo(aTotalAtkHp);
                        break;

                    case SortType.Season:
                        // Parses the season the same way as the Season filter; a larger number
                        // sorts first.
                        int aSeasonYear = a.season.Remove(0, 1).ToInt();
                        int bSeasonYear = b.season.Remove(0, 1).ToInt();
                        comparison = bSeasonYear.CompareTo(aSeasonYear);
                        break;
                    case SortType.GetTime:

                        var cardDatumA = cardModule.GetCard(a.name);
                        var cardDatumB = cardModule.GetCard(b.name);
                        // Unowned cards get time 0, so they sort after every owned card with a
                        // larger timestamp.
                        var cardDatumATime = cardDatumA == null ? 0 : cardDatumA.lastUpdatedAt.RawValue;
                        var cardDatumBTime = cardDatumB == null ? 0 : cardDatumB.lastUpdatedAt.RawValue;
                        comparison = cardDatumBTime.CompareTo(cardDatumATime);
                        break;

                    case SortType.Upradeable:


                        var CardFalgA = cardModule.GetCard(a.name);
                        var CardDataA = CardDataRepository.GetCardData(a.name);
                        int levelA = CardFalgA == null ? 1 : CardFalgA.level;
                        // Available copies are the owned extras plus particles converted to cards.
                        // An unowned card counts 0 and skips the particle lookup.
                        int cardCountA = CardFalgA == null ? 0 : CardFalgA.extra + ParticleToCard(CardDataA.rarity);
                        int reqCntA = CardLevelUpRepository.GetRequiredCount(a.rarity, levelA);
                        int reqGoldA = CardLevelUpRepository.GetRequiredGold(a.rarity, levelA);
                        int powerAuridA = 0;

                        var CardFalgB = cardModule.GetCard(b.name);
                        var CardDataB = CardDataRepository.GetCardData(b.name);
                        int levelB = CardFalgB == null ? 1 : CardFalgB.level;
                        int cardCountB = CardFalgB == null ? 0 : CardFalgB.extra + ParticleToCard(CardDataB.rarity);
                        int reqCntB = CardLevelUpRepository.GetRequiredCount(b.rarity, levelB);
                        int reqGoldB = CardLevelUpRepository.GetRequiredGold(b.rarity, levelB);
                        int powerAuridB = 0;

                        // Gold is read once per comparison, and a failed query leaves it at 0.
                        int gold = 0;
                        var goldQuery = new MoneyModule.GetMoneyQuery(MoneyType.Gold.RawValue);
                        if (goldQuery.Query())
                        {
                            gold = goldQuery.Money;
                        }

                        if (reqCntA <= 0)
                            powerAuridA -= int.MinValue;
                        if (reqCntB <= 0)
                            powerAuridB -= int.MinValue;

                        // Score: +1 when enough copies are held and +1 more when gold also covers
                        // the cost, giving 0 to 2. For example, 5 copies against 4 required, with
                        // enough gold, scores 2.
                        if (cardCountA >= reqCntA)
                        {
                            powerAuridA += 1;
                            if (gold >= reqGoldA)
                                powerAuridA += 1;
                        }

                        if (cardCountB >= reqCntB)
                        {
                            powerAuridB += 1;
                            if (gold >= reqGoldB)
                                powerAuridB += 1;
                        }

                        comparison = powerAuridB.CompareTo(powerAuridA);
                        // Equal scores are ordered by progress ratio, higher first: 3 of 4 copies
                        // (0.75) comes before 1 of 4 (0.25).
                        if (comparison == 0)
                        {
                            float resultA = (float)cardCountA / ((float)reqCntA);

                            comparison = ((float)cardCountB / ((float)reqCntB)).CompareTo(resultA);
                        }

                        break;
                }
                if (comparison != 0)
                    break;
            }

            return comparison;
        }

        /// <summary>
        /// Converts the player's particle balance for a rarity into card copies by integer
        /// division; 25 particles at a ratio of 10 gives 2. A failed money query logs an error and
        /// returns 0.
        /// </summary>
        private static int ParticleToCard(CardRarity rarity)
        {
            CardRarityData rarityData = CardRarityDataRepository.Data[rarity];
            MoneyModule.GetMoneyQuery query = new MoneyModule.GetMoneyQuery(rarityData.ParticleName);

            if (!query.Query())
            {
                Trace.Error("Invalid Money Type - Particle");
                return 0;
            }

            return query.Money / rarityData.RatioOfExtraToParticle;
        }

        /// <summary>
        /// Returns the translated label for a sort type. None gives the literal "None" and any
        /// unlisted value gives "Error". Upradeable maps to the Upgradable text key.
        /// </summary>
        public static string GetSortText(SortType sortType)
        {
            switch (sortType)
            {
                case SortType.Name:
                    return "Text/DeckEditor/SortType/Name".TranslateText();
                case SortType.Level:
                    return "Text/DeckEditor/SortType/Level".TranslateText();
                case SortType.Rarity:
                    return "Text/DeckEditor/SortType/Rarity".TranslateText();
                case SortType.Star:
                    return "Text/DeckEditor/SortType/Star".TranslateText();
                case SortType.Cost:
                    return "Text/DeckEditor/SortType/Cost".TranslateText();
                case SortType.Atk:
                    return "Text/DeckEditor/SortType/Atk".TranslateText();
                case SortType.Hp:
                    return "Text/DeckEditor/SortType/Hp".TranslateText();
                case SortType.AtkHp:
                    return "Text/DeckEditor/SortType/AtkHp".TranslateText();
                case SortType.Season:
                    return "Text/DeckEditor/SortType/Season".TranslateText();
                case SortType.GetTime:
                    return "Text/DeckEditor/SortType/GetTime".TranslateText();
                case SortType.Upradeable:
                    return "Text/DeckEditor/SortType/Upgradable".TranslateText();
                case SortType.None:
                    return "None";
                default:
                    return "Error";
            }
        }
    }
}
