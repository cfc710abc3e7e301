using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// Darkens the screen around one spot of a cutscene: the light (a circle of range times its
    /// base size) moves onto the spot while the shade fades in.
    /// </summary>
    public class Spotlight : MonoBehaviour
    {
        const float FADE_DURATION = 0.3f;

        /// <summary>
        /// The dark cover and the lit circle in it.
        /// </summary>
        [SerializeField] Image shade;
        [SerializeField] RectTransform light;
        [SerializeField] float shadeAlpha = 0.7f;

        public void Initialize()
        {
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            QuickHide();
        }

        public void Focus(Vector3 localPosition, float range)
        {
            gameObject.SetActive(true);
            light.localPosition = localPosition;
            light.localScale = Vector3.one * range;
            shade.DOKill();
            shade.DOFade(shadeAlpha, FADE_DURATION);
        }

        /// <summary>
        /// Lights an object: the light moves onto it and the shade fades in over duration;
        /// onComplete runs once it is shown.
        /// </summary>
        public void Focus(GameObject target, float duration, System.Action onComplete)
        {
            gameObject.SetActive(true);
            light.position = target.transform.position;
            shade.DOKill();
            shade.DOFade(shadeAlpha, duration).OnComplete(() =>
            {
                if (onComplete != null)
                    onComplete();
            });
        }

        /// <summary>
        /// Stops the fade; with complete it jumps to its end first, running its callback.
        /// </summary>
        public void Kill(bool complete)
        {
            shade.DOKill(complete);
        }

        public void QuickHide()
        {
            shade.DOKill();
            var color = shade.color;
            color.a = 0f;
            shade.color = color;
            gameObject.SetActive(false);
        }
    }
}
