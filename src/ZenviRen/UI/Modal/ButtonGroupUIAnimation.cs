/*
 * Slides a group of target objects in from below and back out again with DOTween. Awake records
 * each target's resting local position and one off-screen Y value. Show collects the targets that
 * are currently active, parks them at that Y and moves them back in a staggered parallel sequence;
 * Hide moves that same list down again. Both ask ActiveTweenPool to kill the sequence stored under
 * this instance's hash code, then store their own, so each call interrupts the previous one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using ZenviRen;

namespace ZenviRen.UI.Modal
{
    public partial class ButtonGroupUIAnimation : UIBehaviour
    {
        private const float SHOW_DURATION = 0.3f;
        private const float HIDE_DURATION = 0.16f;
        private const float SHOW_INTERVAL_DELAY = 0.02f;
        private const float HIDE_INTERVAL_DELAY = 0.01f;

        private float hidePositionY;

        /// <summary>
        /// showList is created here, so calling Hide before any Show finds an empty list and
        /// returns null.
        /// </summary>
        public ButtonGroupUIAnimation()
        {
            showList = new List<GameObject>();
        }

        #region Unity Lifecycle
        protected override void Awake()
        {
            base.Awake();
            // Computed once from the screen height at Awake; a 1080-pixel-high screen gives -540 -
            // 100 = -640.
            hidePositionY = -Screen.height * 0.5f - 100;
            defaultPositionDict = new Dictionary<GameObject, Vector3>();
            UpdateDefaultPosition();
        }

        #endregion


        #region Public Method
        public Tween Show()
        {
            ActiveTweenPool.Instance.Kill(GetHashCode());
            // Only targets that are active at the moment Show is called are animated, and Hide
            // later reuses this same list.
            showList.Clear();
            foreach (GameObject target in targets)
            {
                if (target.gameObject.activeSelf)
                {
                    showList.Add(target);
                }
            }

            if (showList.Count > 0)
            {
                var sequence = DOTween.Sequence();
                for (int i = 0, i_max = showList.Count; i < i_max; i++)
                {
                    GameObject target = showList[i];
                    Vector3 hidePosition = target.transform.localPosition;
                    hidePosition.y = hidePositionY;
                    // The object is activated briefly so it can be moved, then left inactive until
                    // its own tween starts and OnStart turns it back on.
                    target.gameObject.SetActive(true);
                    target.transform.localPosition = hidePosition;
                    target.gameObject.SetActive(false);
                    // The indexer throws if this target was not in targets at the last
                    // UpdateDefaultPosition call.
                    Vector3 defaultPosition = defaultPositionDict[target];
                    // Joined tweens all start at time zero and the per-index delay staggers them;
                    // for example, the third item waits 2 × 0.02 = 0.04 s.
                    var tween = target.transform.DOLocalMove(defaultPosition, SHOW_DURATION)
                        .SetEase(Ease.OutExpo)
                        .SetDelay(i * SHOW_INTERVAL_DELAY)
                        .OnStart(() =>
                        {
                            target.gameObject.SetActive(true);
                        });
                    sequence.Join(tween);
                }

                sequence.Play();
                ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
                return sequence;
            }
            return null;
        }

        public Tween Hide()
        {
            ActiveTweenPool.Instance.Kill(GetHashCode());
            if (showList.Count > 0)
            {
                var sequence = DOTween.Sequence();
                // The delay still follows the index, so item 0 leaves first even though it is
                // joined last; Hide does not deactivate the objects.
                for (int i = (showList.Count - 1); i >= 0; i--)
                {
                    GameObject target = showList[i];
                    Vector3 hidePosition = target.transform.localPosition;
                    hidePosition.y = hidePositionY;
                    sequence.Join(target.transform.DOLocalMove(hidePosition, HIDE_DURATION)
                        .SetEase(Ease.InQuad)
                        .SetDelay(i * HIDE_INTERVAL_DELAY));
                }

                sequence.Play();
                ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
                return sequence;
            }
            return null;
        }

        /// <summary>
        /// Call this again after moving targets at rest, because Show always returns them to these
        /// recorded positions.
        /// </summary>
        public void UpdateDefaultPosition()
        {
            defaultPositionDict.Clear();
            foreach (GameObject target in targets)
            {
                defaultPositionDict[target] = target.transform.localPosition;
            }
        }
        #endregion
    }
}
