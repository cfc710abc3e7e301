/*
 * Fills a card group panel from a CollectionsScrollData: a localized title, one cloned card slot
 * per card, and an optional separator line. A click on a slot opens a card detail popup. SetData
 * can be called before scene-object injection has filled the fields, because it looks up any null
 * field by child name. Slots are appended under the card list container, and children already
 * there are left in place.
 */
using System.Linq;
using Melvezo;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using static ZenviRen.UI.Modal.ModalModule;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class RelativeGroupSample : MVUIPartBehaviour
    {
        [SceneObject("./TitleText")]
        private Text titleText;
        
        [SceneObject("./CardList")]
        private Transform cardListContainer;

        [SceneObject("./DeckEditor_CollectionsCardSlot")]
        private CollectionsCardSlot slotSample;
        
        [SceneObject("./Line")]
        private Transform line;

        public void SetData(CollectionsScrollData data, bool lineVisible = true)
        {
            // Each reference is looked up by child name only when the SceneObject field is still
            // null.
            if (titleText == null)
            {
                titleText = transform.FindChildByName<Text>("TitleText");
            }
            
            if (cardListContainer == null)
            {
                cardListContainer = transform.FindChildByName<Transform>("CardList");
            }
            
            if (slotSample == null)
            {
                slotSample = transform.FindChildByName<CollectionsCardSlot>("DeckEditor_CollectionsCardSlot");
            }
            
            if (line == null)
            {
                line = transform.FindChildByName<Transform>("Line");
            }
            
            titleText.SetTextTranslator(data.DisplayNameKey);
            // If the translation key yields empty text, the raw data name is shown instead.
            if (titleText.text.IsNullOrEmpty())
            {
                FontManager.CheckDefaultFont(titleText).text = data.Name;
            }
            
            for (int i = 0; i < data.CardDataList.Count; i++)
            {
                // Each slot is a clone of the sample slot, activated, reparented and given a local
                // position of zero and a local scale of one.
                var slotView = Instantiate(slotSample);
                var cardName = data.CardDataList[i].name;
        
                var isFind = data.FindCardNameList.Contains(cardName);
                var isHave = data.HaveCardNameList.Contains(cardName);
                
                slotView.SetActive(true);
                
                slotView.transform.SetParent(cardListContainer);
                slotView.transform.localPosition = Vector3.zero;
                slotView.transform.localScale = Vector3.one;
                slotView.transform.localRotation = new Quaternion(0, 0, 0, 0);
                
                // Only cards that appear in the found or owned name lists pass their data to the
                // slot. Every other card gets a slot with null data, and isHave is passed in both
                // cases.
                if (isFind || isHave)
                {
                    slotView.SetData(data.CardDataList[i], isHave, OnClick);
                }
                else
                {
                    slotView.SetData(null, isHave, OnClick);
                }
            }

            line.SetActive(lineVisible);
        }

        /// <summary>
        /// Looks up the full card data again by the clicked card's name and opens the detail popup
        /// as a related-card view with upgrade setup, carrying over the card's level.
        /// </summary>
        private void OnClick(CardView cardView)
        {
            var cardData = cardView.GetCardInfo();
            var popup = new OpenDetailCardPopup
            {
                CardData = CardDataRepository.GetCardData(cardData.CardName),
                Level = cardData.Level,
                SetupUpgrade = true,
                IsRelativeCardPopup = true
            };
            popup.Dispatch();
        }
    }
}
