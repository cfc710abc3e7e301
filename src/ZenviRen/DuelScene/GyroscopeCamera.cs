/*
 * Tilts the duel camera from gyroscope input. Each frame a GyroQuery advances the accumulated
 * rotation, the camera is turned around a pivot ahead of it, and the background layers and
 * opponent leader are offset for parallax. A damping function then pulls the rotation back toward
 * rest. Tuning values come from the presentation data. Awake records the original camera pose and
 * opponent position, and every later offset is computed from them. HoldCall and ResumeCall pause
 * and resume the whole effect.
 */
using Melvezo;
using UnityEngine;

using static ZenviRen.Data.DB;
using static ZenviRen.GyroModule;
using ZenviRen.Presentation;
using ZenviRen.UI;
using IxmeZa;

namespace ZenviRen.DuelScene
{
    using UnityEngine;
    
    partial class GyroscopeCamera : MonoBehaviour
    {
        #region RootMessages

        /// <summary>
        /// Both messages carry no data; handlers match them by type alone.
        /// </summary>
        public class HoldCall : PresentationMessageBase { }
        
        public class ResumeCall : PresentationMessageBase { }

        #endregion
        
        
        private void Awake()
        {
            tr = transform;
            GameSystem.RegisterObject(this);
            InitValues();
        }

        private void Update()
        {
            if (hold)
                return;
            
            // Scaling by deltaTime keeps tilt and return speed independent of frame rate.
            float deltaSpeed = speed*Time.deltaTime;
            
            gyroQuery.Rotation = rotation;
            gyroQuery.Speed = deltaSpeed;
            if (gyroQuery.Query())
            {
                rotation = gyroQuery.UpdatedRotation;
                //카메라 회전의 Z축 보정
                rotation *= new Quaternion(0, 0, -rotation.z, 1);
            }
            
            // At identity the camera is left where it is, not moved back to the original pose.
            if (rotation != Quaternion.identity)
                UpdateByRotate();
            
            // Retries building the damping function if it failed in Awake; until it succeeds, the
            // rotation is not pulled back.
            if (dampFunc == null)
                InitDampFunction();
            
            if (dampFunc != null)
                rotation = dampFunc(deltaSpeed, rotation);
        }

        private void InitValues()
        {
            rotation = Quaternion.identity;
            originalPosition = tr.position;
            originalRotation = tr.rotation;
            // Captured once, so UpdateBackground places the opponent from a fixed base and offsets
            // do not accumulate.
            originalOpponentPosition = opponentLeaderTransform.position;
            
            var mainCam = GetComponent<DuelSceneMainCamera>();
            // The pivot distance is the distance from the starting position to the main camera's
            // look-at target.
            camLookAtDistance = (mainCam.Target - originalPosition).magnitude;
            hold = false;
            
            InitDataValues();
            InitDampFunction();
        }

        private void InitDataValues()
        {
            // Without the repository, the tuning fields keep their serialized or default values.
            if (PresentationDataRepository == null)
                return;
            
            var gyroData = PresentationDataRepository.Data.Gyroscope;
            
            //메인 자이로
            speed = gyroData.Speed;
            max = gyroData.Max;
            hardMax = gyroData.HardMax;
            ratio = gyroData.Ratio;
            overReturnSpd = gyroData.OverMaxReturnSpeed;
            returnSpd = gyroData.ReturnSpeed;
            backgroundRatio = gyroData.BackgroundRatio;
            oppOffsetRatio = gyroData.OpponentOffsetRatio;
        }
        
        private void InitDampFunction()
        {
            dampQuery.HardMax = hardMax;
            dampQuery.Max = max;
            dampQuery.OverMaxReturnSpeed = overReturnSpd;
            dampQuery.ReturnSpeed = returnSpd;

            // dampFunc stays unchanged when the query fails.
            if (dampQuery.Query())
            {
                dampFunc = dampQuery.DampFunction;
            }
        }

        /// <summary>
        /// Stepping forward to the pivot, rotating from the original rotation and stepping back
        /// makes the camera orbit a point camLookAtDistance * ratio ahead of it. A ratio of 1
        /// orbits the target itself and 0 turns in place.
        /// </summary>
        private void UpdateByRotate()
        {
            //LookAt Target 에 대한 구면 움직임
            tr.localPosition += tr.forward * camLookAtDistance * ratio;
            // Only the x component is negated before applying, which inverts the pitch direction
            // of the device input.
            var q = new Quaternion(rotation.x * -1, rotation.y, rotation.z, rotation.w);
            tr.rotation = q * originalRotation;

            UpdateBackground();
            
            //LookAt Target 에 대한 구면 움직임
            tr.localPosition -= tr.forward * camLookAtDistance * ratio;
        }

        private void UpdateBackground()
        {
            //카메라 이동벡터의 z의 절댓값이 항상 1이 되도록 보정    
            var originVec = -transform.forward;
            originVec /= -transform.forward.z;
            
            var moveVec = rotation * originVec;
            
            // This is the shift that the rotation gives a direction whose z part is 1. It is
            // mirrored in x and flattened in z, then scaled separately for the background layers
            // and the opponent.
            var transformVec = moveVec - originVec;
            //카메라 이동에 따른 배경 시차 보정
            transformVec = transformVec.OverrideX(-transformVec.x);
            //윈도우 이미지 Z축 보정
            transformVec = transformVec.OverrideZ(0);
            bgTransform.localPosition = transformVec * backgroundRatio;
            layeredBgTransform.localPosition = transformVec * backgroundRatio;
            opponentLeaderTransform.position = transformVec * oppOffsetRatio + originalOpponentPosition;
        }

        [Handler]
        private void OnHandle(HoldCall call)
        {
            // While held, Update returns at once, so the camera freezes in its current pose and
            // the rotation stops accumulating.
            hold = true;
        }
        
        [Handler]
        private void OnHandle(ResumeCall call)
        {
            hold = false;
        }
    }
}
