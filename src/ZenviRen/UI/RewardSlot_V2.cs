/*
 * Shows one reward slot from a type string, a name and a count, using the same type table as
 * RewardIcon. Card rewards are shown at the player's current card level, which is read through a
 * GetCardLevel query. Each call records ProductType and ProductName, and RewardSlotButton reads
 * these back. Random boxes always use the generic card states here and never load an image. The
 * count text is written after every branch, including the fallback.
 */
using System.Collections.Generic;
using Melvezo;
using ZenviRen.UI.StateSelector;
using static ZenviRen.CardModule;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using EvtaRel.Data;
using IxmeZa;
using ZenviRen.Data;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ZenviRen.UI
{
    public class RewardSlot_V2 : MVUIPartBehaviour
    {
        /// <summary>
        /// Same mapping as in RewardIcon: seven keys, with RandomBox and CardPack both going to
        /// branch 2.
        /// </summary>
        private static Dictionary<string, int> StringToTypeDictionary = new Dictionary<string, int>(7) { { "Card", 0 }, { "Leader", 1 }, { "RandomBox", 2 }, { "CardPack", 2 }, { "Money", 3 }, { "Exp", 4 }, { "Cash", 5 } };

        [SceneObject("./")]
        private StateSelector_V3 selector = null;
        [SceneObject("./CARD_Compact_RT")]
        private CardView cardView = null;
        [SceneObject("./CARD_Leader_Compact")]
        private CardView leaderCardView = null;
        [SceneObject("./CountText")]
        private Text countText = null;

        /// <summary>
        /// Set by the four-argument SetData before any validation, so an unknown type is still
        /// recorded; the one-argument SetData leaves both properties unchanged.
        /// </summary>
        public string ProductType { get; private set; }
        public string ProductName { get; private set; }

        //---- Members ---- //
        public void SetData(string type)
        {
            // Sets only the selector state and leaves the count text and recorded product
            // untouched; RewardSlotButton uses this for its "NewCard" state.
            var isSetting = selector.Set(type);

            if (isSetting == false)
            {
                UnityEngine.Debug.LogWarning($"RewardIcon에 알맞는 상태선택기가 없습니다. Type: {type}");
            }
        }

        /// <summary>
        /// Forwards the product's type name, name, count and image to the string overload.
        /// </summary>
        public void SetData(ProductData data)
        {
            this.SetData(data.Type.ToString(), data.Name, data.Count, data.Image);
        }

        public void SetData(ProductType type, string name, int count, string image = null)
        {
            this.SetData(type.ToString(), name, count, image);
        }

        /// <summary>
        /// The image argument is accepted but not read by any branch below.
        /// </summary>
        public void SetData(string type, string name, int count, string image = null)
        {
            this.ProductType = type;
            this.ProductName = name;
            // A null type skips the dictionary and goes to the fallback branch.
            if (type != null && StringToTypeDictionary.TryGetValue(type, out int index))
            {
                switch (index)
                {
                    // Unlike RewardIcon, which always shows level 1, this branch queries the level
                    // the player currently has for the card.
                    case 0: // Card
                        selector.Set(type);
                        var cardData = CardDataRepository.GetCardData(name);
                        if (cardData != null)
                        {
                            // The query is filled with the name from the card data, and Level is
                            // read only after Query has run.
                            var getcardlevel = new GetCardLevel() { CardName = cardData.name };
                            getcardlevel.Query();
                            cardView.Set(cardData, getcardlevel.Level, 0);
                        }
                        else
                        {
                            UnityEngine.Debug.LogWarning($"CardData가 없습니다. cardname: {name}");
                        }
                        break;
                    // Leader cards are always shown at level 1; no level query is made.
                    case 1: // Leader
                        selector.Set(type);
                        var cardData2 = CardDataRepository.GetCardData(name);
                        if (cardData2 != null)
                        {
                            leaderCardView.Set(cardData2, 1, 0);
                        }
                        else
                        {
                            UnityEngine.Debug.LogWarning($"CardData가 없습니다. cardname: {name}");
                        }
                        break;

                    // The same case-sensitive substring order as in RewardIcon, e.g.
                    // "EpicCardPack" selects EpicRandomCard and any name without "Card" selects
                    // RandomCard.
                    case 2: // RandomBox, CardPack
                        if (name.Contains("Card"))
                        {
                            if (name.Contains("Common"))
                                selector.Set("CommonRandomCard");
                            else if (name.Contains("Uncommon"))
                                selector.Set("UncommonRandomCard");
                            else if (name.Contains("Rare"))
                                selector.Set("RareRandomCard");
                            else if (name.Contains("Epic"))
                                selector.Set("EpicRandomCard");
                            else
                                selector.Set("RandomCard");
                        }
                        else
                        {
                            selector.Set("RandomCard");
                        }
                        break;

                    // The name is used as the state name, so each money name needs a matching
                    // selector state.
                    case 3: // Money
                        selector.Set(name);
                        break;

                    case 4: // Exp
                        selector.Set(type);
                        break;
                    // Removes every "Cash" in the name, e.g. "Cash500" selects the "500" state.
                    case 5: // Cash
                        selector.Set(name.Replace("Cash", string.Empty));
                        break;
                }
            }
            else
            {
                // Unrecognized or null types are tried as state names, with a warning if the
                // selector has no such state.
                var isSetting = selector.Set(type);
                if (isSetting == false)
                {
                    UnityEngine.Debug.LogWarning($"RewardIcon에 알맞는 상태선택기가 없습니다. ProductType:{type}");
                }
            }
            // Always written with a leading plus sign, e.g. a count of 3 shows "+3", and a count
            // of 0 shows "+0".
            countText.text = $"+{count}";
        }
    }
}
