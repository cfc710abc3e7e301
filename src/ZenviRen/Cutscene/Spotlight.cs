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
