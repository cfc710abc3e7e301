/*
 * Shows the icon for a reward or product from a type string and a name. It chooses a state on the
 * root StateSelector_V3 and, for some types, fills a card view or loads a sprite. The typed
 * SetData overloads convert to strings and funnel into the string overload. That overload uses a
 * lookup table to branch by type, and any unknown or null type falls back to using the type string
 * itself as the state name. Missing card data or a missing state is logged as a warning and does
 * not throw.
 */
using System.Collections.Generic;
using Melvezo;
using ZenviRen.UI.StateSelector;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.Data.DB;
using IxmeZa;

namespace ZenviRen.UI
{
    public class RewardIcon : MVUIPartBehaviour
    {
        /// <summary>
        /// Maps type names to branch numbers in SetData. RandomBox and CardPack share branch 2, so
        /// seven keys lead to six branches.
        /// </summary>
        private static Dictionary<string, int> StringToTypeDictionary = new Dictionary<string, int>(7) { { "Card", 0 }, { "Leader", 1 }, { "RandomBox", 2 }, { "CardPack", 2 }, { "Money", 3}, { "Exp", 4 }, { "Cash", 5 } };

        [SceneObject("./")]
        private StateSelector_V3 selector = null;
        [SceneObject("./IconImage")]
        private Image iconImage = null;
        [SceneObject("./CARD_Compact_RT")]
        private CardView cardView = null;
        [SceneObject("./CARD_Leader_Compact")]
        private CardView leaderCardView = null;

        //---- Members ---- //
        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Sets only the selector state, with no name or image, and warns when the selector has no
        /// state with that name.
        /// </summary>
        public void SetData(string type)
        {
            var isSetting = selector.Set(type);
            if (isSetting == false)
            {
                UnityEngine.Debug.LogWarning("RewardIcon에 알맞는 상태선택기가 없습니다. RewardType:" + type);
            }
        }

        /// <summary>
        /// Forwards the product's type (as its enum name), name and image to the string overload.
        /// </summary>
        public void SetData(ProductData data)
        {
            this.SetData(data.Type.ToString(), data.Name, data.Image);
        }

        public void SetData(ProductType type, string name, string image = null)
        {
            this.SetData(type.ToString(), name, image);
        }

        /// <summary>
        /// The name means something different per branch: a card name, a random box key, a state
        /// name for Money, or a value prefixed with "Cash".
        /// </summary>
        public void SetData(string type, string name, string image = null)
        {
            // The null check comes before TryGetValue, so a null type goes to the fallback branch
            // instead of the dictionary.
            if (type != null && StringToTypeDictionary.TryGetValue(type, out int index))
            {
                switch (index)
                {
                    // Card and Leader both select the type state and differ only in which card
                    // view they fill.
                    case 0: // Card
                        selector.Set(type);
                        var cardData = CardDataRepository.GetCardData(name);
                        if (cardData != null)
                        {
                            // Reward cards are always shown at level 1 here.
                            cardView.Set(cardData, 1, 0);
                        }
                        else
                        {
                            UnityEngine.Debug.LogWarning($"CardData가 없습니다. cardname: {name}");
                        }
                        break;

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

                    // Uses a sprite when an image path is available. Otherwise it picks a generic
                    // random-card state from words in the name.
                    case 2: // RandomBox, CardPack
                        var randomBoxData = RandomBoxDataRepository.GetRandomBoxData(name);
                        // Repository data wins over the image argument; the argument is used only
                        // when no random box data exists for this name.
                        var imagepath = randomBoxData == null ? image : randomBoxData.Image;
                        if (imagepath.IsNullOrEmpty())
                        {
                            // The checks are case-sensitive and run in order, e.g. "RareCardPack"
                            // contains "Card" but neither "Common" nor "Uncommon", so it selects
                            // RareRandomCard; any name without "Card" selects RandomCard.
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
                        }
                        else
                        {
                            // The sprite is loaded from bundle resources and the image is resized
                            // to the sprite's native size.
                            selector.Set("RandomBox");
                            iconImage.sprite = BundleResources.Load<Sprite>(imagepath);
                            iconImage.SetNativeSize();
                        }
                        break;

                    // For Money the name itself is the state name, so the selector must have a
                    // state for each money name used.
                    case 3: // Money
                        selector.Set(name);
                        break;

                    case 4: // Exp
                        selector.Set(type);
                        break;
                    // Removes every "Cash" in the name to form the state name, e.g. "Cash100"
                    // selects the "100" state.
                    case 5: // Cash
                        selector.Set(name.Replace("Cash", string.Empty));
                        break;
                }
            }
            else
            {
                // Unknown types, including null, are tried as state names directly, and a warning
                // is logged if none matches.
                var isSetting = selector.Set(type);
                if (isSetting == false)
                {
                    UnityEngine.Debug.LogWarning($"RewardIcon에 알맞는 상태선택기가 없습니다. ProductType:{type}");
                }
            }
        }
    }
}
