/*
 * On the first processed frame, starts a rotation shake on the bound GameObject that lasts the
 * clip's duration. It uses Strength, Vibrato, Randomness and fade-out from ShakeRotationPlayable,
 * and IsEntered stops it from restarting until the graph stops.
 */
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public class ShakeRotationBehaviour : GeneratedAnimationBehaviour
    {
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            base.ProcessFrame(playable, info, playerData);

            if (playerData == null)
                return;

            if (IsEntered)
                return;
            // Set before the checks below, so a null asset or a binding that is not a GameObject
            // is handled on one frame only.
            IsEntered = true;

            var data = this.PlayableData as ShakeRotationPlayable;
            if (data == null)
                return;

            var target = playerData as GameObject;
            if (target == null)
            {
                Debug.Log(playerData.GetType());
                return;
            }

            // Camera targets use the camera rotation shake; other targets rotate their transform.
            var camera = target.GetComponent<Camera>();
            if (camera != null)
                camera.DOShakeRotation((float)playable.GetDuration(),
                    data.Strength,
                    data.Vibrato,
                    data.Randomness,
                    data.IsFadeOut);
            else
                target.transform.DOShakeRotation((float)playable.GetDuration(),
                    data.Strength,
                    data.Vibrato,
                    data.Randomness,
                    data.IsFadeOut);
        }
    }
}
