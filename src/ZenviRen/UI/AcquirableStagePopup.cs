/*
 * Popup listing the stages where a card can be acquired, with an optional gold purchase group
 * below them. Show stores the card name, asks for the acquirable stage ids, creates one
 * AcquirableStageItem row per id under content, configures the purchase controls and opens the
 * popup. Tapping the background or dispatching CloseMessage closes it. The purchase button opens
 * the card purchase popup for the card name recorded by the most recent Show.
 */
using Melvezo;
using UnityEngine;
using static ZenviRen.CardModule;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI
{
    public partial class AcquirableStagePopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Content")]
        private Transform content;

        [SceneObject("./PurchaseButton")]
        private UnityEngine.UI.Button purchaseButton;

        private string cardName;

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();
            this.bgTrigger.AddListener(this.Close);
            // The listener reads the cardName field when clicked, not when registered, so it uses
            // whichever card Show set last.
            this.purchaseButton.onClick.AddListener(() =>
            {
                var open = new UI.Modal.ModalModule.OpenCardPurchasePopup();
                open.CardName = this.cardName;
                open.Dispatch();
            });
        }

        #endregion // MonoBehaviour

        #region Public

        public void Show(string cardName)
        {
            this.cardName = cardName;

            var stageId = new GetAcquirableStageIdList { CardName = cardName };
            var card    = CardDataRepository.GetCardData(cardName);
            // When the card can be bought with gold, the purchase group is shown and every row's
            // underline is hidden.
            var tick    = card.IsPurchasableByGold();
			if (stageId.Query() == true)
			{
				// i is the last index and n counts up from 0 over every id in order. With three
				// ids and tick false, rows 0 and 1 are underlined and row 2 is not. With tick
				// true, no row is underlined.
				for (int i = stageId.AcquirableStageIdList.Count - 1, n = 0; n <= i; ++n)
				{
                    var id = stageId.AcquirableStageIdList[n];
                    var node = Instantiate(this.itemSample, content);
                    node.SetActive(true);
                    var acquirableStageItem = node.GetComponent<AcquirableStageItem>();
                    acquirableStageItem.SetData(id);
                    // This runs after SetData, because SetData always turns the underline on.
                    acquirableStageItem.SetUnderLineVisible(n != i && tick == false);
				}
			}

            // The button is interactable only when the IsMyCard query returns true for this card.
            this.purchaseButton.interactable = new IsMyCard { CardName = cardName }.Query();
            this.purchaseGroup.SetActive(tick);
            // Moving the group to the last sibling keeps it below the rows just instantiated into
            // content.
            this.purchaseGroup.transform.SetAsLastSibling();

			Open();
        }

        #endregion // Public

        #region Message Handler

        [Handler]
        private void CloseHandler(CloseMessage msg)
        {
            this.Close();
        }

        #endregion // Message Handler

        #region Messages

        public class CloseMessage : Melvezo.MessageBase { }

        #endregion // Messages
    }
}
