/*
 * Each frame, eases a named float property on the bound Graphic from StartValue to EndValue over
 * the clip's length. The value is written through a SetPropertyGraphic component that is added
 * when missing.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Melvezo;

namespace ZenviRen.Timeline
{
    [System.Serializable]
    public partial class SetPropertyBehaviour : PlayableBehaviour
    {
        public string PropertyName;
        public float StartValue;
        public float EndValue;
        public Easing.Equation EasingEquation;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            var graphic = playerData as Graphic;
            if (graphic != null)
            {
                // Local clip time divided by duration. For example, 0.5 s into a 2 s clip gives
                // 0.25; with an easing that returns its input, StartValue 0 and EndValue 10 then
                // give 2.5.
                var timeNormalized = (float)(playable.GetTime() / playable.GetDuration());
                var easing = Easing.Select(EasingEquation);
                var ratio = easing(timeNormalized);
                if (modifier == null)
                    modifier = graphic.GetOrAddComponent<SetPropertyGraphic>();
                modifier.SetFloat(this.PropertyName, Mathf.Lerp(this.StartValue, this.EndValue, ratio));
            }
        }
    }
}
