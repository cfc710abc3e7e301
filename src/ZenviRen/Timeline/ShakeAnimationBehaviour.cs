/*
 * Starts one position-shake tween on the bound GameObject the first time the clip processes a
 * frame. The tween uses the clip's duration and the settings on ShakeAnimationPlayable. IsEntered
 * blocks repeats until the graph stops.
 */
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public class ShakeAnimationBehaviour : GeneratedAnimationBehaviour
    {
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            base.ProcessFrame(playable, info, playerData);

            if (playerData == null)
                return;

            // The flag is set after the null-binding check but before the data and target checks.
            // A failed data or target check therefore is not retried on later frames.
            if (IsEntered)
                return;
            IsEntered = true;

            var data = this.PlayableData as ShakeAnimationPlayable;
            if (data == null)
                return;

            var target = playerData as GameObject;
            if (target == null)
            {
                Debug.Log(playerData.GetType());
                return;
            }

            // UI objects shake their anchored position; other objects shake their transform
            // position.
            var rectTransform = target.GetComponent<RectTransform>();
            if(rectTransform != null)
                rectTransform.DOShakeAnchorPos((float)playable.GetDuration(),
                data.Strength,
                data.Vibrato,
                data.Randomness,
                data.IsSnapping,
                data.IsFadeOut);
            else
                target.transform.DOShakePosition((float)playable.GetDuration(),
                data.Strength,
                data.Vibrato,
                data.Randomness,
                data.IsSnapping,
                data.IsFadeOut);
        }
    }
}
