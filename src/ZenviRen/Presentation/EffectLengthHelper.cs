/*
 * Stretches an effect along one axis so its length matches the distance between two points. The
 * static Process finds the helper on the object or its children and does nothing when there is
 * none. The scale factor is the distance divided by UnitLength.
 */
using System;
using UnityEngine;
using Melvezo;

namespace ZenviRen.Presentation
{
    [Serializable]
    public partial class EffectLengthHelper : MonoBehaviour
    {
        // obj: EffectLengthHelper를 가진 클론 이펙트 오브젝트
        public static void Process(GameObject obj, Vector3 startPos, Vector3 endPos)
        {
            var helper = obj.GetComponentInChildren<EffectLengthHelper>();
            if (helper == null)
            {
                return;
            }

            helper.Process(startPos, endPos);
        }
        
        public void Process(Vector3 startPos, Vector3 endPos)
        {
            var magnitude = (endPos - startPos).magnitude;

            {
                var scale = CalculateScale(magnitude);
                Apply(scale);
            }
        }

        private Vector3 CalculateScale(float magnitude)
        {
            // For ScaleTarget X, a distance of 6 and a UnitLength of 2 give 3, which is passed to
            // OverrideX on the current localScale. A UnitLength of zero gives an infinite float.
            var scale = magnitude / UnitLength;
            var targetScale = this.transform.localScale;
            switch (ScaleTarget)
            {
                case ScaleTargetEnum.X:
                    return targetScale.OverrideX(scale);

                case ScaleTargetEnum.Y:
                    return targetScale.OverrideY(scale);

                case ScaleTargetEnum.Z:
                    return targetScale.OverrideZ(scale);
                default:
                    // Any other ScaleTarget value returns localScale unchanged.
                    return targetScale;
            }
        }

        private void Apply(Vector3 scale)
        {
            this.transform.localScale = scale;
        }
    }
}
