/*
 * Gives a card press-and-release scale feedback and, on click, either passes the card to a
 * caller's callback or opens its detail popup. Pointer down shrinks every transform in
 * tweenTargets together, and pointer up scales them back; both sequences are handed to
 * ActiveTweenPool under this component's hash code. Enabling and disabling the component turns
 * input on and off. A card showing its back ignores down and click, but up still runs and scales
 * the targets to upScale.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Sound;
using static ZenviRen.UI.Modal.ModalModule;
using EvtaRel;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(CardView))]
    public class ShowDetailCardPointerHandler : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// When set, a click calls this with the card and plays the click sound instead of opening
        /// the detail popup.
        /// </summary>
        public Action<CardView> OnClick { get; set; }

        [SerializeField, BoxGroup("tween target")]
        private List<Transform> tweenTargets;
        
        private CardView cardView;

        [SerializeField]
        private bool interactable = true;

        [SerializeField, BoxGroup("down")]        
        private float downDuration = 0.2f;
        [SerializeField, BoxGroup("down")]
        private float downScale   = 0.9f;
        [SerializeField, BoxGroup("down")]
        private Ease  downEase    = Ease.OutCubic;

        [SerializeField, BoxGroup("up")]
        private float upDuration  = 0.2f;
        [SerializeField, BoxGroup("up")]
        private float upScale     = 1f;
        [SerializeField, BoxGroup("up")]
        private Ease  upEase      = Ease.OutCubic;

        protected override void Awake()
        {
            base.Awake();
            cardView = GetComponent<CardView>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Reset on every enable, so an inspector value of false does not survive the object
            // being enabled.
            interactable = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            interactable = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if(!interactable) return;
            if (cardView.IsBackSide) return;
            
            Sequence seq = DOTween.Sequence();
            foreach (Transform tweenTarget in tweenTargets)
            {
                Tweener scaler = tweenTarget.DOScale(new Vector3(downScale, downScale, 1), downDuration)
                    .SetEase(downEase);
                // Join starts each target's scale tween at the same time, so all targets shrink in
                // parallel rather than one after another.
                seq.Join(scaler);
            }
            seq.Play();
            // Down and up both register under the same key, GetHashCode() of this component.
            ActiveTweenPool.Instance.Add(GetHashCode(), seq);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // No back-side check here, so releasing on a face-down card still scales the targets
            // to upScale.
            if(!interactable) return;

            Sequence seq = DOTween.Sequence();
            foreach (Transform tweenTarget in tweenTargets)
            {
                Tweener scaler = tweenTarget.DOScale(new Vector3(upScale, upScale, 1), upDuration)
                    .SetEase(upEase);
                seq.Join(scaler);
            }            
            seq.Play();
            ActiveTweenPool.Instance.Add(GetHashCode(), seq);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if(!interactable) return;
            if (cardView.IsBackSide) return;
            
            if (OnClick != null)
            {
                OnClick.Invoke(cardView);
                // The sound is played only on this path; the popup path plays its own sound inside
                // OpenPopup.
                SoundModule.PlayUISound(UISound.Click, gameObject);
            }
            else
            {
                OpenPopup();
            }
        }

        /// <summary>
        /// The Odin Button attribute lets the popup be opened from the inspector as well as by a
        /// click.
        /// </summary>
        [Button(ButtonSizes.Large)]
        private void OpenPopup()
        {
            CardInfo cardInfo = cardView.GetCardInfo();            
            OpenDetailCardPopup evt = new OpenDetailCardPopup();
            // Card data is looked up by the card's name, while the level comes from the card
            // instance itself.
            evt.CardData = CardDataRepository.GetCardData(cardInfo.CardName);
            evt.Level = cardInfo.Level;
            // The world position is passed as the start point, not a screen position.
            evt.StartPosition = transform.position;
            evt.Dispatch();
            SoundModule.PlayUISound(UISound.Click, gameObject);
        }
    }
}
