using DG.Tweening;
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public partial class Character
    {
        /// <summary>
        /// The figure blinks count times (rounded, at least once) over duration: each blink tints
        /// it toward color by strength (0: not at all, 1: fully) and back, eased by easing (a
        /// DOTween Ease given by its number, as timing tables hold it).
        /// </summary>
        public void RequestBlink(Color color, float duration, float count, float strength, float easing)
        {
            var image = Figure.Image;
            var baseColor = image.color;
            var blinkColor = Color.Lerp(baseColor, color, strength);
            var times = Mathf.Max(1, Mathf.RoundToInt(count));
            var step = duration / (times * 2f);
            var ease = (Ease)Mathf.RoundToInt(easing);

            var seq = DOTween.Sequence();
            for (int i = 0; i < times; ++i)
            {
                seq.Append(image.DOColor(blinkColor, step).SetEase(ease));
                seq.Append(image.DOColor(baseColor, step).SetEase(ease));
            }
            Holder.Add(seq);
        }
    }
}
