/*
 * Fades a popup's CanvasGroup in or out with DOTween. Before starting a new fade, it asks
 * ActiveTweenPool to kill the tween stored under the transform's hash code.
 */
using UnityEngine;
using DG.Tweening;
using Melvezo;

namespace ZenviRen.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class PopupPresentation : MVUIPartBehaviour
    {
        #region ObjectLink
        [SceneObject("./")]
        private CanvasGroup canvasGroup = null;
        #endregion
        [SerializeField]
        private float duration = 0.01f;

        public void PlayOpenPresentation(TweenCallback onComplete = null)
        {
            // Killing first keeps an open fade and a close fade from both driving alpha when they
            // are called back to back.
            ActiveTweenPool.Instance.Kill(this.transform.GetHashCode());
            // The fade-in always takes 0.2 s and restarts from alpha 0 in OnStart. The close fade
            // uses the serialized duration (0.01 s by default) and starts from the current alpha.
            Tween tween =
            DOTween.To(
                getter: () => { return canvasGroup.alpha; },
                setter: (value) => { canvasGroup.alpha = value; },
                endValue: 1,
                duration: 0.2f)
            .OnStart(() => { canvasGroup.alpha = 0; })
            .OnComplete(onComplete);
            ActiveTweenPool.Instance.Add(this.transform.GetHashCode(), tween);
        }

        public void PlayClosePresentation(TweenCallback onComplete)
        {
            ActiveTweenPool.Instance.Kill(this.transform.GetHashCode());
            Tween tween =
            DOTween.To(
                getter: () => { return canvasGroup.alpha; },
                setter: (value) => { canvasGroup.alpha = value; },
                endValue: 0,
                duration: duration)
            .OnComplete(onComplete);
            ActiveTweenPool.Instance.Add(this.transform.GetHashCode(), tween);
        }
    }
}
