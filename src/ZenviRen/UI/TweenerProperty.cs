/*
 * Serializable inspector description of one DOTween tween on target. Apply builds a single Tweener
 * whose kind comes from tweenType, then copies the shared ease, delay and loop settings onto it
 * through a TweenParams. Without a target, Apply returns null and the inspector fields are
 * disabled through IsEnable.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>
    /// 인스펙터에서 Tweener 설정할 수 있는 프로퍼티 클래스
    /// </summary>
    [System.Serializable]
    internal partial class TweenerProperty
    {
        /// <summary>
        /// The tween type selects the value field Apply reads. Alpha, Scale, MoveX and MoveY use
        /// valueFloat. Color uses valueColor. Move, Rotation, ScaleXYZ, ShakePosition and
        /// ShakeScale use valueVector3.
        /// </summary>
        private enum TweenType
        {
            Alpha,
            Color,
            Move,
            Rotation,
            Scale,
            ScaleXYZ,
            ShakeScale,
            ShakePosition,
            MoveX,
            MoveY,
        }

        [SerializeField]
        [Indent(1)]
        [EnableIf("IsEnable")]
        public bool Join;

        [SerializeField]
        [Indent(1)]
        [EnableIf("IsEnable")]
        private float duration;

        [SerializeField]
        [Indent(1)]
        [EnableIf("IsEnable")]
        private float delay;

        /// <summary>
        /// This count is passed to SetLoops, and any negative value is reported as infinite by
        /// IsInfiniteLoops.
        /// </summary>
        [SerializeField]
        [Indent(1)]
        [EnableIf("IsEnable")]
        private int loops;

        [SerializeField]
        [Indent(2)]
        [ShowIf("IsLoops", true)]
        private LoopType loopType = LoopType.Yoyo;

        [SerializeField]
        [Indent(1)]
        [EnableIf("IsEnable")]
        private Ease ease = Ease.Linear;

        [SerializeField]
        [Indent(1)]
        [EnableIf("IsEnable")]
        private TweenType tweenType;

        [SerializeField]
        [Indent(1)]
        [ShowIf("IsFloat", true)]
        [LabelText("value")]
        [EnableIf("IsEnable")]
        private float valueFloat;

        [SerializeField]
        [Indent(1)]
        [ShowIf("IsVector3", true)]
        [LabelText("value")]
        [EnableIf("IsEnable")]
        private Vector3 valueVector3 = Vector3.zero;

        [SerializeField]
        [Indent(1)]
        [ShowIf("IsColor", true)]
        [LabelText("value")]
        [EnableIf("IsEnable")]
        private Color valueColor = Color.white;
        public Tweener Apply()
        {
            if (IsEnable() == false)
            {
                return null;
            }

            var tweenParam = new TweenParams();
            // The settings are gathered once, and SetAs copies them onto whichever tweener the
            // switch creates, so every type shares the same ease, delay and loops.
            tweenParam.SetEase(ease).SetDelay(delay).SetLoops(loops, loopType);

            switch (tweenType)
            {
                case TweenType.Scale:
                    // A single float scales all three axes to the same value.
                    return target.transform.DOScale(valueFloat, duration).SetAs(tweenParam);
                case TweenType.ScaleXYZ:
                    return target.transform.DOScale(valueVector3, duration).SetAs(tweenParam);
                case TweenType.Color:
                    return target.GetComponent<Graphic>().DOColor(valueColor, duration).SetAs(tweenParam);
                case TweenType.Alpha:

                    // Alpha fades a Graphic when one is present and otherwise falls back to a
                    // CanvasGroup on the target.
                    return
                        target.GetComponent<Graphic>()
                            ? target.GetComponent<Graphic>().DOFade(valueFloat, duration).SetAs(tweenParam)
                            : target.GetComponent<CanvasGroup>().DOFade(valueFloat, duration).SetAs(tweenParam);
                case TweenType.Rotation:
                    return target.transform.DOLocalRotate(valueVector3, duration).SetAs(tweenParam);
                case TweenType.Move:
                    return target.transform.DOLocalMove(valueVector3, duration).SetAs(tweenParam);
                case TweenType.MoveX:
                    return target.transform.DOLocalMoveX(valueFloat, duration).SetAs(tweenParam);
                case TweenType.MoveY:
                    return target.transform.DOLocalMoveY(valueFloat, duration).SetAs(tweenParam);
                case TweenType.ShakePosition:
                    // A duration of zero or less is replaced by 0.01 seconds for both shake types.
                    return target.transform.DOShakePosition(duration > 0 ? duration : 0.01f, valueVector3)
                        .SetAs(tweenParam);

                case TweenType.ShakeScale:
                    return
                        target.transform.DOShakeScale(duration > 0 ? duration : 0.01f, valueVector3).SetAs(tweenParam);

            }
            // Every listed tween type returns above, so this null is reached only for a value
            // outside the enum.
            return null;
        }

        public bool IsInfiniteLoops()
        {
            // For example, loops of -1 counts as infinite, while 0 does not.
            return loops < 0;
        }

        private bool IsEnable()
        {
            // Apply returns null when this is false, and the EnableIf attributes use it to grey
            // out the fields.
            return target != null;
        }
    }
}
