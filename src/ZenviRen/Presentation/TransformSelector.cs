/*
 * Sets this transform's local position, rotation and scale from an angle. The angle is rounded to
 * a TargetDirection, and the first Status in statusList whose direction list contains it writes
 * its flagged values. The static Apply finds a selector on an object or its children. Two
 * inspector buttons add a Status and preview testDirection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZenviRen;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen.Presentation
{
    internal partial class TransformSelector : MonoBehaviour
    {
        public void Apply(float angle)
        {
            var direction = GetDirection(angle);
            Apply(direction);
        }

        public static void Apply(GameObject obj, float angle)
        {
            // Does nothing when no TransformSelector is found on obj or below it.
            var selector = obj.GetComponentInChildren<TransformSelector>();
            if (selector != null)
            {
                selector.Apply(angle);
            }
        }
        private TargetDirection GetDirection(float angle_)
        {
            // The angle is wrapped with % 360, truncated to int and rounded to the nearest
            // multiple of UNIT_ANGLE. That multiple's index becomes the direction, and an angle
            // exactly halfway goes to the higher index.
            var angle = (int)(angle_ % 360);
            var quotient = angle / UNIT_ANGLE;
            var compare_min = quotient * UNIT_ANGLE;
            var compare_max = (quotient + 1) * UNIT_ANGLE;
            return (TargetDirection)((angle - compare_min) < (compare_max - angle) ? quotient : quotient + 1);
        }

        private void Apply(TargetDirection direction)
        {
            for (int i = 0; i < statusList.Count; i++)
            {
                Status status = statusList[i];
                // Only the first matching Status is applied; later ones listing the same direction
                // are ignored.
                if (status.Contains(direction))
                {
                    status.Apply(transform);
                    break;
                }
            }
        }

        [Button(ButtonSizes.Medium)]
        [PropertyOrder(1)]
        private void AddStatus()
        {
            // The new Status copies the selector's current ChangePosition, ChangeRotation and
            // ChangeScale flags.
            var status = new Status(ChangePosition, ChangeRotation, ChangeScale);
            statusList.Add(status);
        }

        [Button(ButtonSizes.Medium)]
        [PropertyOrder(3)]
        private void ApplyTestAngle()
        {
            Apply(testDirection);

            var particleSystem = this.GetComponent<ParticleSystem>();
            if (particleSystem != null)
            {
                // Simulate(0) resets the particle system before Play, so the preview restarts from
                // its beginning.
                particleSystem.Simulate(0);
                particleSystem.Play();        
            }
            
        }
        
        
        [Serializable]
        private partial class Status
        {
            public Status(bool changePosition, bool changeRotation, bool changeScale)
            {
                // A new entry defaults to zero position and rotation and unit scale, and matches
                // only Up.
                position = Vector3.zero;
                rotation = Vector3.zero;
                scale = Vector3.one;
                
                applyTargets = new List<TargetDirection>();
                
                this.changePosition = changePosition;
                this.changeRotation = changeRotation;
                this.changeScale = changeScale;
                
                applyTargets.Add(TargetDirection.Up);
            }

            public bool Contains(TargetDirection direction)
            {
                return applyTargets.Contains(direction);
            }
            
            public void Apply(Transform transform)
            {
                
                // Each value is written in local space and only when its flag is set, so unflagged
                // components keep their current values.
                if (changePosition)
                {
                    transform.localPosition = position;
                }
                
                if (changeRotation)
                {
                    transform.localEulerAngles = rotation;
                }

                if (changeScale)
                {
                    transform.localScale = scale;
                }
            }
        }
    }
}
