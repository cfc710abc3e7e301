/*
 * Base class for popups that open and close with an animation and report both to the modal system.
 * Open activates the object, runs OnOpen, dispatches PushPopup and plays the open tween. Close and
 * QuickClose run only once per opening: each runs OnClose and dispatches PopPopup. Close then
 * waits for its tween before the final teardown, while QuickClose does the teardown at once. The
 * teardown replies to any stored ClosePopupRequest, hides the object and dispatches
 * DestroyModalInstanceMessage. Each tween is stored in ActiveTweenPool under GetHashCode(), so a
 * new open or close kills the one still running.
 */
using System;
using DG.Tweening;
using ZenviRen.UI.Modal;
using UnityEngine;
using Sirenix.OdinInspector;
using static ZenviRen.UI.Modal.ModalModule;
using Melvezo;
namespace ZenviRen.UI
{
    public abstract class BasePopup : MVUIPartBehaviour, IPopup
    {
        public Action OnOpen;
        public Action OnClose;
        public Action OnBackButton;
        #region IPopup 구현
        public GameObject GameObject => gameObject;

        public bool UseBackButton { get; protected set; } = true;

        public bool IsSytemPopup { get; set; }

        /// <summary>
        /// Set by Close or QuickClose so a second call does nothing, and cleared again by Open.
        /// </summary>
        bool isClosed = false;
        /// <summary>
        /// A close request waiting for its answer; it is replied to and cleared only when the close
        /// has fully finished.
        /// </summary>
        ClosePopupRequest closePopupRequest;

        [RequestHandler]
        void IPopup.OnHandler(ClosePopupRequest msg)
        {
            // The request names its target popup, so any other popup that receives it ignores it.
            if (msg.Popup == this)
            {
                closePopupRequest = msg;
                
                // OnBackButton runs before Close, so it fires ahead of OnClose.
                if (msg.ByBackButton)
                {
                    OnBackButton?.Invoke();
                }
                
                Close();
            }
        }
        #endregion

        [Button(ButtonSizes.Large), DisableInEditorMode, HorizontalGroup("테스트")]
        public void Open()
        {
            isClosed = false;
            gameObject.SetActive(true);

            OnOpen?.Invoke();

            new PushPopup()
            {
                Popup = this
            }.Dispatch();

            // Killing the earlier tween stops a close animation that is still running from
            // reaching its OnComplete and hiding a popup that was just reopened.
            ActiveTweenPool.Instance.Kill(GetHashCode());

            var sequence = DOTween.Sequence();
            sequence.Append(GetOpenSequence());
            sequence.Play();

            // Stored so that a later Close or QuickClose can kill this open animation.
            ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
        }

        [Button(ButtonSizes.Large), DisableInEditorMode, HorizontalGroup("테스트")]
        public void Close()
        {
            if (isClosed)
            {
                return;
            }

            isClosed = true;

            OnClose?.Invoke();

            new PopPopup()
            {
                Popup = this
            }.Dispatch();

            ActiveTweenPool.Instance.Kill(GetHashCode());

            var sequence = DOTween.Sequence();
            sequence.Append(GetCloseSequence());

            // The reply, hiding and destroy message wait until the close animation ends.
            sequence.OnComplete(() =>
            {
                ClosePopupHandler();
            });
            sequence.Play();
            
            ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
        }

        public void QuickClose()
        {
            if (isClosed)
            {
                return;
            }

            isClosed = true;

            OnClose?.Invoke();

            new PopPopup()
            {
                Popup = this
            }.Dispatch();

            ActiveTweenPool.Instance.Kill(GetHashCode());

            // Same teardown as ClosePopupHandler, done at once because no close animation is
            // played here.
            if (closePopupRequest != null)
            {
                closePopupRequest.Reply();
                closePopupRequest = null;
            }

            gameObject.SetActive(false);

            new DestroyModalInstanceMessage() { Target = gameObject }.Dispatch();
        }

        public virtual Tween GetOpenSequence()
        {
            var animation = gameObject.GetComponent<PopupUIAnimation>();

            if (animation != null)
            {
                return animation.Show();
            }
            else
            {
                // Without a PopupUIAnimation, alpha is set to 0 first so the 0.01 second fade
                // visibly starts from hidden.
                var canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
                canvasGroup.alpha = 0.0f;
                return canvasGroup.DOFade(1.0f, 0.01f);
            }
        }

        public virtual Tween GetCloseSequence()
        {
            // If the object is already destroyed, no close animation is built.
            if (!gameObject)
            {
                return null;
            }

            var animation = gameObject.GetComponent<PopupUIAnimation>();

            if (animation != null)
            {
                return animation.Hide();
            }
            else
            {
                var canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
                canvasGroup.alpha = 1.0f;
                return canvasGroup.DOFade(0.0f, 0.01f);
            }
        }

        void ClosePopupHandler()
        {
            if (closePopupRequest != null)
            {
                closePopupRequest.Reply();
                closePopupRequest = null;
            }

            // Checked because the object can be destroyed while the close animation plays.
            if (gameObject)
            {
                gameObject.SetActive(false);
            }

            new DestroyModalInstanceMessage() { Target = gameObject }.Dispatch();
        }
    }
}
