/*
 * Wraps the device gyroscope as a module and answers two queries. OnRegistered takes Input.gyro
 * only when the device supports it, sets it on or off from the graphics config, dispatches a
 * camera hold when it is off, and builds the damping delegate. GyroQuery applies the current
 * rotation rate to a given rotation. DampFunctionQuery stores its parameters in shared module
 * state and returns the delegate, which reads those parameters each time it is called, so the
 * latest query's values apply to every holder. Config broadcasts for Gyro turn the sensor on or
 * off and dispatch a camera hold or resume to match.
 */
using System;
using EvtaRel;
using Melvezo;
using UnityEngine;

namespace ZenviRen {
    class GyroModule : Melvezo.Module {
        public class GyroQuery : QueryBase {
            public Quaternion Rotation;
            public float Speed;
            [QueryReply] public Quaternion UpdatedRotation;
            [QueryReply] public Vector3 RotationRate;
        }

        public class DampFunctionQuery : QueryBase {
            public float ReturnSpeed = 1f;
            public float OverMaxReturnSpeed = 1f;
            public float HardMax;
            public float Max;
            [QueryReply] public Func<float, Quaternion, Quaternion> DampFunction;
        }

        struct DampParameter {
            public float HardMax;
            public float Max;
            public float OverMaxReturnSpeed;
            public float ReturnSpeed;
        }

        Gyroscope gyro;
        DampParameter dampParameter;
        Func<float, Quaternion, Quaternion> dampFunction;

        public bool EnableSensor {
            // Reports false on devices without a gyroscope, because gyro stays null.
            get { return gyro != null && gyro.enabled; }
            set {
                // Setting this on a device without a gyroscope is silently ignored.
                if (gyro != null) gyro.enabled = value;
            }
        }

        public override void OnRegistered() {
            if (SystemInfo.supportsGyroscope) {
                gyro = Input.gyro;
                var enable = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.Gyro).GetValueBool();
                EnableSensor = enable;
                if (!EnableSensor) {
                    new ZenviRen.DuelScene.GyroscopeCamera.HoldCall().Dispatch();
                }
            }

            // The delegate is built even without a gyroscope, but DampFunctionQuery hands it out
            // only when gyro is set.
            InitializeDampFunction();
        }

        public override void OnUnregistering() {
            if (gyro != null) gyro.enabled = false;
        }

        void InitializeDampFunction() {
            // The lambda calls CalculateDamp, which reads dampParameter at call time rather than
            // copying it here.
            dampFunction = (dSpeed, rotation) => { return CalculateDamp(dSpeed, rotation); };
        }

        Quaternion CalculateDamp(float dSpeed, Quaternion rotation) {
            float angle;
            Vector3 axis;
            // Above HardMax, the angle is clamped. Between Max and HardMax, it shrinks by a
            // fraction but not below Max. At Max or below, it shrinks by a fraction toward zero.
            // With HardMax 30 and Max 10: 40 becomes 30. With dSpeed 0.1 and OverMaxReturnSpeed 1,
            // 20 becomes 18. With dSpeed 0.5, 11 would reach 5.5 and is held at 10. With
            // ReturnSpeed 1 and dSpeed 0.1, 5 becomes 4.5.
            rotation.ToAngleAxis(out angle, out axis);

            var absAngle = Mathf.Abs(angle);
            var signAngle = Mathf.Sign(angle);

            if (absAngle > dampParameter.HardMax) {
                angle = signAngle * dampParameter.HardMax;
            } else if (absAngle > dampParameter.Max) {
                angle += signAngle * -dSpeed * dampParameter.OverMaxReturnSpeed * absAngle;
                if (Mathf.Abs(angle) < dampParameter.Max) {
                    angle = signAngle * dampParameter.Max;
                }
            } else {
                angle += signAngle * -dSpeed * dampParameter.ReturnSpeed * absAngle;
            }

            return Quaternion.AngleAxis(angle, axis);
        }
        
        [Melvezo.Handler]
        bool OnQuery(GyroQuery query) {
            // Returning false leaves the reply fields unset, both when there is no gyroscope and
            // when the sensor is off.
            if(gyro == null) return false;
            if(!EnableSensor) return false;

            // rotationRate is in radians per second. It is converted to degrees, scaled by Speed
            // and applied on the right, so a rate of 1 rad/s around Y with Speed 0.016 turns about
            // 0.92 degrees.
            query.UpdatedRotation = query.Rotation * Quaternion.Euler(gyro.rotationRate * Mathf.Rad2Deg * query.Speed);
            query.RotationRate = gyro.rotationRate;
            return true;
        }
        
        [Melvezo.Handler]
        bool OnQuery(DampFunctionQuery query) {
            if(gyro == null) return false;

            // These writes replace the parameters for every holder of the shared delegate, not
            // only for this query.
            dampParameter.HardMax = query.HardMax;
            dampParameter.Max = query.Max;
            dampParameter.OverMaxReturnSpeed = query.OverMaxReturnSpeed;
            dampParameter.ReturnSpeed = query.ReturnSpeed;
            
            query.DampFunction = dampFunction;
            return true;
        }

        [Melvezo.Handler]
        void OnHandle(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg) {
            // Only Gyro config changes matter here, so broadcasts for other settings are ignored.
            if (msg.ConfigType != GraphicsConfigModule.ConfigType.Gyro) return;
            EnableSensor = msg.ConfigValue.GetValueBool();
            if (!EnableSensor) {
                new ZenviRen.DuelScene.GyroscopeCamera.HoldCall().Dispatch();
            } else {
                new ZenviRen.DuelScene.GyroscopeCamera.ResumeCall().Dispatch();
            }
        }
    }
}
