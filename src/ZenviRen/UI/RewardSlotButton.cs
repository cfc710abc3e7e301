/*
 * A reward slot button on a card reward screen. It can hide, pop in with a scale and fade
 * animation, show a looping idle pulse, and act as a one-shot "new card" button that reports its
 * own GameObject when opened. It wraps RewardSlot_V2 for display and reads back that slot's
 * product type and name. SetNewCard arms the button and turns off the info pointer handler; the
 * click disarms the button and turns the handler back on. Show and Hide both work through a
 * CanvasGroup, which is added on first use.
 */
using Melvezo;
using ZenviRen.UI.StateSelector;
using ZenviRen.UI.UIPointerHandler;
using static ZenviRen.Data.DB;
using ZenviRen.Data;
using ZenviRen.Sound;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class RewardSlotButton : MVUIPartBehaviour
    {
        [SceneObject("./")]
        private Button button = null;

        [SceneObject("./RewardSlot_V2")]
        private RewardSlot_V2 rewardSlot = null;

        [SceneObject("./RewardSlot_V2")]
        private ShowRewardInfoPointerHandler pointerHandler = null;

        /// <summary>
        /// Holds the looping scale tween from SetIdleTween so DestroyIdleTween can kill it.
        /// </summary>
        private Tween idleTween = null;
        private bool hasIdleTween = false;

        /// <summary>
        /// Returns the slot's product name only for Card and Leader products, and an empty string
        /// for anything else or when no slot is bound.
        /// </summary>
        public string CardName
        {
            get
            {
                if (rewardSlot!= null)
                    if (rewardSlot.ProductType == "Card" || rewardSlot.ProductType == "Leader")
                    {
                        return rewardSlot.ProductName;
                    }

                return string.Empty;
            }
        }
        /// <summary>
        /// True only when a slot is bound and its product type is exactly "Leader".
        /// </summary>
        public bool IsLeader => rewardSlot != null && rewardSlot.ProductType == "Leader";

        //---- Members ---- //
        protected override void Awake()
        {
            base.Awake();

            // The click fires the callback with this GameObject, then disables the button and
            // turns the reward info pointer back on, so each SetNewCard allows a single open.
            button.onClick.AddListener(() =>
            {
                onOpenCard?.Invoke(gameObject);
                button.interactable = false;
                pointerHandler.enabled = true;
            });
            // Not clickable until SetNewCard arms it.
            button.interactable = false;
        }

        /// <summary>
        /// While armed, the info pointer handler is off and the slot shows its "NewCard" state in
        /// place of the reward.
        /// </summary>
        public void SetNewCard(System.Action<GameObject> onOpenCard)
        {
            this.onOpenCard = onOpenCard;
            button.interactable = true;
            pointerHandler.enabled = false;

            rewardSlot.SetData("NewCard");
        }

        public void SetData(string type)
        {
            rewardSlot.SetData(type);
        }

        public void SetData(string type, string name, int count, string image = null)
        {
            rewardSlot.SetData(type, name, count, image);
        }

        /// <summary>
        /// Hides without deactivating: alpha 0 and no interaction through a CanvasGroup, so Show
        /// can fade it back in.
        /// </summary>
        public void Hide()
        {
            var canvasGroup = this.GetOrAddComponent<CanvasGroup>();
            canvasGroup.interactable = false;
            canvasGroup.alpha = 0.0f;
        }

        public void Show()
        {
            if (IsDestroyed())
                return;

            // The timeline is a scale from 3x down to 1x over 0.3 s with an overshoot ease. A 0.05
            // s fade to full opacity runs alongside it, then the idle tween may start, and only
            // after that is the group made interactable again.
            var sequence = DOTween.Sequence();
            // The scale is set to 3x before the tween so every Show starts from the same enlarged
            // size, whatever the current scale.
            transform.localScale = new Vector3(3f, 3f, 1f);
            sequence.Append(transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack));
            var canvasGroup = this.GetOrAddComponent<CanvasGroup>();
            sequence.Join(canvasGroup.DOFade(1f, 0.05f));
            // Appended after the scale-in, so the idle pulse starts only once the slot has settled
            // at 1x.
            if (hasIdleTween)
            {
                sequence.AppendCallbackFix(SetIdleTween);
            }
            // Interaction is restored last, so the slot cannot be clicked while it is still
            // animating in.
            sequence.AppendCallbackFix(() =>
            {
                canvasGroup.interactable = true;
            });

            SoundModule.PlaySoundGroup("Bf_Card_PutDown");
        }

        /// <summary>
        /// The pulse scale, duration and loop type come from presentation data, not from constants
        /// here.
        /// </summary>
        public void SetIdleTween()
        {
            var scale = PresentationDataRepository.Data.CardGetData.IdleTweenScale;
            var time = PresentationDataRepository.Data.CardGetData.IdleTweenDuration;
            var loopType = PresentationDataRepository.Data.CardGetData.IdleTweenLoopType;

            // A loop count of -1 repeats without end, so the tween runs until DestroyIdleTween
            // kills it.
            this.idleTween = this.rewardSlot.transform.DOScale(scale, time).SetLoops(-1, loopType);
        }

        /// <summary>
        /// Stops the pulse and eases the slot back to 1x over 0.3 s, then plays the reward click
        /// impact sound.
        /// </summary>
        public void DestroyIdleTween()
        {
            this.idleTween.Kill();
            this.rewardSlot.transform.DOScale(Vector3.one, 0.3f);

            SoundModule.PlaySoundGroup("UI_Card_Reward_Click_Impact");
        }
    }
}
