/*
 * Opens a leader info popup when a face-up leader card is clicked. The click finds the leader's
 * data by the card's name, dispatches a request that carries that data and the card's screen
 * position, and then plays the click sound. Down and up only check the interactable flag and do
 * nothing more.
 */
using EvtaRel;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using static ZenviRen.UI.Modal.ModalModule;
using UnityEngine;
using UnityEngine.EventSystems;


namespace ZenviRen.UI.UIPointerHandler
{
    public class ShowLeaderInfoPointerHandler : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        private CardViewLeaderCompactLayout cardView;

        [SerializeField]
        private bool interactable = true;

        protected override void OnEnable()
        {
            base.OnEnable();
            interactable = true;
            // The card view is fetched again on each enable rather than once in Awake.
            cardView = GetComponent<CardViewLeaderCompactLayout>();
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
            if (cardView.IsBackSide) return;

            var cardInfo = cardView.GetCardInfo();
            var leaderName = cardInfo.CardName;
            var data = LeaderDataRepository.Find(leaderName);
            var requestObj = new OpenLeaderInfoPopup();
            requestObj.LeaderData = data;
            // The position is converted to screen pixels through the main camera.
            requestObj.Position = Camera.main.WorldToScreenPoint(transform.position);
            requestObj.Dispatch();

            SoundModule.PlayUISound(UISound.Click, gameObject);
        }
    }
}
