/*
 * Slides a UI element from startPosition to endPosition with DOTween. Awake places it at the start
 * position, so it stays off its resting spot until PlayTween runs.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI.Battle
{
    public class BattleContentsItem : UIBehaviour
    {
        [SerializeField]
        Vector3 startPosition = new Vector3(-1200, 0, 0);
        [SerializeField]
        Vector3 endPosition = Vector3.zero;

        [SerializeField]
        float duration = 0.7f;
        [SerializeField]
        Ease ease = Ease.OutExpo;

        protected override void Awake() => transform.localPosition = startPosition;

        public void PlayTween(float delay = 0)
        {
            // Reset before each tween so a replay always starts from startPosition. The delay lets
            // callers stagger several items.
            transform.localPosition = startPosition;
            transform.DOLocalMove(endPosition, duration).SetEase(ease).SetDelay(delay);
        }

        [Button]
        void Play() => PlayTween();

    }
}
