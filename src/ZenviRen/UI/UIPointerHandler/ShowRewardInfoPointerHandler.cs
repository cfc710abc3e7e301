/*
 * Opens a reward info popup when a reward slot is clicked, choosing the reward name from the
 * slot's product type. Only the "Money" and "Exp" types dispatch a request, positioned at the
 * slot's screen point through the main camera, and play the click sound; any other type does
 * nothing. Down and up only check the interactable flag.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using static ZenviRen.UI.Modal.ModalModule;
using UnityEngine;
using UnityEngine.EventSystems;


namespace ZenviRen.UI.UIPointerHandler
{
    public class ShowRewardInfoPointerHandler : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        private RewardSlot_V2 rewardSlot;

        [SerializeField]
        private bool interactable = true;

        protected override void OnEnable()
        {
            base.OnEnable();
            interactable = true;
            // The slot is fetched again on each enable rather than once in Awake.
            rewardSlot = GetComponent<RewardSlot_V2>();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            interactable = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!interactable) return;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!interactable) return;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!interactable) return;

            switch (rewardSlot.ProductType)
            {
                case "Money":
                    var requestObj = new OpenRewardInfoPopup();
                    // For money, the popup is keyed by the slot's own product name.
                    requestObj.RewardName = rewardSlot.ProductName;
                    requestObj.Position = Camera.main.WorldToScreenPoint(transform.position);
                    requestObj.Dispatch();
                    SoundModule.PlayUISound(UISound.Click, gameObject);
                    break;
                case "Exp":
                    var requestObj2 = new OpenRewardInfoPopup();
                    // For experience, the fixed name "Exp" is sent whatever the slot's product
                    // name is.
                    requestObj2.RewardName = "Exp";
                    requestObj2.Position = Camera.main.WorldToScreenPoint(transform.position);
                    requestObj2.Dispatch();
                    SoundModule.PlayUISound(UISound.Click, gameObject);
                    break;
                // Other product types give no popup and no sound.
                default:
                    break;
            }
        }
    }
}
