// Stand-in for DOTween's ShortcutExtensions46: tweens of UI values (CanvasGroup, Graphic, RectTransform, Text).
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new TweenerCore<float, float, NoOptions>(() => target.alpha, v => target.alpha = v, endValue, duration, new FloatPlugin()).On(target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new TweenerCore<Color, Color, NoOptions>(() => target.color, c => target.color = c, new Color(0f, 0f, 0f, endValue), duration, new ColorPlugin(true)).On(target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, NoOptions>(() => target.color, c => target.color = c, endValue, duration, new ColorPlugin()).On(target);
        }

        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            // This stub takes no rich-text, scramble-mode or scramble-character arguments, which
            // DOTween's DOText accepts as optional parameters.
            return new TweenerCore<string, string, NoOptions>(() => target.text, s => target.text = s, endValue, duration, new StringPlugin()).On(target);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2, Vector2, NoOptions>(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, new Vector2Plugin(snapping)).On(target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2, float, NoOptions>(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, new Axis2Plugin(0, snapping)).On(target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2, float, NoOptions>(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, new Axis2Plugin(1, snapping)).On(target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new TweenerCore<Vector2, Vector2, NoOptions>(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, new Vector2Plugin(snapping)).On(target);
        }

        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return Shakes.Punch(() => target.anchoredPosition, v => target.anchoredPosition = v, punch, duration, vibrato, elasticity, snapping).On(target);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return DOShakeAnchorPos(target, duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return Shakes.Shake(() => target.anchoredPosition, v => target.anchoredPosition = v, duration, new Vector3(strength.x, strength.y, 0f), vibrato, randomness, snapping, fadeOut).On(target);
        }
    }
}
