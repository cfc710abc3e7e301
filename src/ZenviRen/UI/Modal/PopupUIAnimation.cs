/*
 * Animates a popup's child panels in and out as a staggered DOTween sequence. Show grows each
 * target from a slightly reduced scale to full size with an overshoot ease, and Hide shrinks each
 * target and fades it out. The targets are fixed on the first Show call and reused by every later
 * Show and Hide. Each call first kills the sequence registered under this component's hash code in
 * ActiveTweenPool and then registers its own.
 */
using System.Collections.Generic;
using ZenviRen;
using ZenviRen.UI.Modal;
using Melvezo;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI.Modal
{
    public class PopupUIAnimation : UIBehaviour {
        
        [SerializeField] [ListDrawerSettings(HideAddButton = true)] 
        List<RectTransform> targetList = new List<RectTransform>();
        
        [BoxGroup("Show")]
        [DisplayAsString]
        readonly float showDuration = 0.25f;
        
        [BoxGroup("Show")]
        [DisplayAsString]
        readonly float showIntervalDelay = 0.02f;
        
        [BoxGroup("Show")]
        [DisplayAsString]
        readonly Vector3 showScaleFrom = new Vector3(0.85f, 0.85f, 1f);
        
        [BoxGroup("Show")]
        [DisplayAsString]
        readonly Ease showEase = Ease.OutBack;

        [BoxGroup("Hide")]
        [DisplayAsString]
        readonly float hideDuration = 0.1f;
        
        [BoxGroup("Hide")]
        [DisplayAsString]
        readonly float hideIntervalDelay = 0.015f;
        
        [BoxGroup("Hide")]
        [DisplayAsString]
        readonly Vector3 hideScaleTo = new Vector3(0.9f, 0.9f, 1f);
        
        [BoxGroup("Hide")]
        [DisplayAsString]
        readonly Ease hideEase = Ease.InCubic;


        Dictionary<RectTransform, Vector3> defaultPositionByTarget = new Dictionary<RectTransform, Vector3>();

        
        List<RectTransform> showList;
        
        protected override void Awake() {
            base.Awake();
            targetList.ForEach(x => {
                defaultPositionByTarget.Add(x, x.localPosition);
            });
        }
        
        [Button(ButtonSizes.Large)]
        [ButtonGroup("button")]
        [DisableInEditorMode]
        public Tween Show() {
            // Stops a Show or Hide still running on this component, so the old sequence does not
            // keep driving the same targets.
            ActiveTweenPool.Instance.Kill(GetHashCode());

            // showList is built only once, from the targets active at that moment. Targets
            // activated later are left out of every later Show and Hide, and targets hidden later
            // stay in.
            if (showList == null) {
                showList = new List<RectTransform>();
                foreach (var target in targetList) {
                    if (target.GetActiveSelf()) {
                        showList.Add(target);
                    }
                }
            }
            
            if (showList.Count > 0) {
                var seq = DOTween.Sequence();
                for (var i = 0; i < showList.Count; i++) {
                    var target = showList[i];

                    // Each target is set to showScaleFrom and alpha 0 before its delay starts, so
                    // it does not sit visible at full size while it waits.
                    var canvasGroup = target.GetOrAddComponent<CanvasGroup>();
                    target.localScale = showScaleFrom;
                    if (canvasGroup == null) {
                        target.SetActive(false);
                    } else {
                        target.SetActive(true);
                        canvasGroup.alpha = 0;
                    }
                    
                    // The stagger comes from the list index. With a 0.02 s interval, the third
                    // target (i = 2) starts 0.04 s after the first, and each scale tween lasts
                    // 0.25 s.
                    var t = target
                        .DOScale(Vector3.one, showDuration)
                        .SetEase(showEase)
                        .SetDelay(i * showIntervalDelay)
                        .OnStart(() => {
                            // Alpha returns to 1 only when the delayed tween starts, so each panel
                            // appears at the moment it begins to scale.
                            if (canvasGroup == null) {
                                target.SetActive(true);
                            } else {
                                target.SetActive(true);
                                canvasGroup.alpha = 1;
                            }
                        });
                    // Join runs all the tweens side by side in the sequence, so the only offset
                    // between them is each tween's own delay.
                    seq.Join(t);
                }

                seq.Play();
                ActiveTweenPool.Instance.Add(GetHashCode(), seq);

                return seq;
            }
            return null;
        }

        [Button(ButtonSizes.Large)]
        [ButtonGroup("button")]
        [DisableInEditorMode]
        public Tween Hide() {
            ActiveTweenPool.Instance.Kill(GetHashCode());

            // Without an earlier Show, showList is null, and Hide returns null without touching
            // any target.
            if (showList != null && showList.Count > 0) {
                var seq = DOTween.Sequence();

                // The delay again follows the list index at 0.015 s per step. Index 0 starts
                // shrinking at once and index 3 starts after 0.045 s, whatever order the loop runs
                // in.
                for (var i = showList.Count - 1; i >= 0; i--) {
                    var (target, canvasGroup) = (showList[i], showList[i].GetOrAddComponent<CanvasGroup>());
                    var t = target
                        .DOScale(hideScaleTo, hideDuration)
                        .SetEase(hideEase)
                        .SetDelay(i * hideIntervalDelay)
                        .OnComplete(() => {
                            // A target with a CanvasGroup is only faded to alpha 0 and stays
                            // active at hideScaleTo. The next Show resets its scale and alpha.
                            if (canvasGroup == null) {
                                target.SetActive(false);
                            } else {
                                canvasGroup.alpha = 0;
                            }
                        });
                    seq.Join(t);
                }
                
                seq.Play();
                ActiveTweenPool.Instance.Add(GetHashCode(), seq);

                return seq;
            }
            return null;
        }

    }
}
