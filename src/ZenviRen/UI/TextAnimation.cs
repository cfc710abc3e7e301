/*
 * Reveals a Text component's string one character at a time by tweening a progress value from 0 to
 * 1 and hiding the unrevealed tail with a fully transparent color tag in the text's own color.
 * Play first stops any earlier run. Skip kills the running tween with completion, and Complete
 * finishes it, so either way the completion callback runs and the full text is restored. The tween
 * is also registered with Holder and is killed when the object is destroyed.
 */
using ZenviRen.Localization;
using ZenviRen.Presentation;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{  
    /// <summary>텍스트 컴포넌트에 출력중인 글자를 한글자씩 출력하는 효과를 준다.</summary>
    [RequireComponent(typeof(Text))]
    public partial class TextAnimation : MonoBehaviour
    {
        void OnDestroy()
        {
            Skip();
        }

        /// <summary>연출을 재생한다.</summary>
        [Sirenix.OdinInspector.Button]
        public void Play(Action onComplete = null)
        {
            Skip();

            var textComponent = gameObject.GetComponent<Text>();

            var textColorHex = ColorUtility.ToHtmlStringRGB(textComponent.color);
            originalText = textComponent.text;

            var t = 0.0f;
            tween = DOTween.To(
                () => t,
                (_t) =>
                {
                    t = _t;

                    // Progress maps to a character count by truncation, e.g. 0.5 of an
                    // 11-character string keeps 5 characters visible.
                    var keepCharCount = (int)(_t * originalText.Length);
                    var keepText = originalText.Substring(0, keepCharCount);
                    var invisableText = string.Format(
                        "<color=#{0}00>{1}</color>", textColorHex, originalText.Substring(keepCharCount));

                    textComponent.CheckDefaultFont().text = keepText + invisableText;
                },
                1.0f,
                durationPerCharacter * originalText.Length)
                .OnComplete(() =>
                {
                    if (onComplete != null)
                        onComplete();
                    // Restoring the plain text removes the color tag left by the last update; the
                    // caller's callback runs before this.
                    textComponent.text = originalText;
                })
                .SetEase(Ease.Linear);

            Holder.Add(tween);
        }

        /// <summary>연출을 스킵하여 건너뛴다.</summary>
        public void Skip()
        {
            if (tween != null && tween.IsActive())
                tween.Kill(true);
            tween = null;
        }

        /// <summary>연출을 즉시 완료한다.</summary>
        public void Complete()
        {
            if (tween != null && tween.IsActive())
                tween.Complete();
            Skip();
        }

        /// <summary>글자당 표시 속도를 설정한다.</summary>
        public void SetDurationPerCharacter(float duration)
        {
            durationPerCharacter = duration;
        }
    }
}
