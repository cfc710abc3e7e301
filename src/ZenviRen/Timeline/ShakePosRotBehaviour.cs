/*
 * On the first processed frame of its clip, starts two tweens on the bound GameObject, each
 * lasting the clip's duration: a position shake and a rotation shake. Each tween is configured by
 * its own group of fields on ShakePosRotPlayable. IsEntered keeps them from restarting until the
 * graph stops and Reset runs.
 */
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public class ShakePosRotBehaviour : GeneratedAnimationBehaviour
    {
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            base.ProcessFrame(playable, info, playerData);

            if (playerData == null)
                return;

            // The flag is set before the data and target checks, so a missing asset or a
            // non-GameObject binding is handled once and not retried.
            if (IsEntered)
                return;
            IsEntered = true;

            var data = this.PlayableData as ShakePosRotPlayable;
            if (data == null)
                return;

            var target = playerData as GameObject;
            if (target == null)
            {
                Debug.Log(playerData.GetType());
                return;
            }

            // A RectTransform target shakes its anchored position instead of its transform
            // position.
            var rectTransform = target.GetComponent<RectTransform>();
            if (rectTransform != null)
                rectTransform.DOShakeAnchorPos((float)playable.GetDuration(),
                    data.PosStrength,
                    data.PosVibrato,
                    data.PosRandomness,
                    data.IsPosSnapping,
                    data.IsPosFadeOut);
            else
                target.transform.DOShakePosition((float)playable.GetDuration(),
                    data.PosStrength,
                    data.PosVibrato,
                    data.PosRandomness,
                    data.IsPosSnapping,
                    data.IsPosFadeOut);

            // A Camera target gets the camera rotation shake; any other target rotates its
            // transform.
            var camera = target.GetComponent<Camera>();
            if (camera != null)
                camera.DOShakeRotation((float)playable.GetDuration(),
                    data.RotStrength,
                    data.RotVibrato,
                    data.RotRandomness,
                    data.IsRotFadeOut);
            else
                target.transform.DOShakeRotation((float)playable.GetDuration(),
                    data.RotStrength,
                    data.RotVibrato,
                    data.RotRandomness,
                    data.IsRotFadeOut);
        }
    }
}
