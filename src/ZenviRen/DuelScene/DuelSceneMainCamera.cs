/*
 * Orbits the camera around Target using spherical parameters (distance, azimuth, elevation) plus a
 * roll-like tilt; each parameter is clamped or wrapped in its setter. UpdateValues recomputes
 * position, then rotation, then field of view. Rotation reads the transform position that
 * CalcPosition has just written, so the order matters. The vertical FOV is widened on screens
 * taller than 16:9 and can be copied to child cameras. The component runs in edit mode. Outside
 * play it recomputes FOV every frame, while in play Update only syncs children, so parameter
 * changes take effect only through UpdateValues.
 */
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// 듀얼에서 사용될 카메라의 초안. 듀얼씬 메인 카메라에서 수정 사항을 구현하기 전에 해당 스크립트로 demo 진행함
    /// </summary>
    [ExecuteInEditMode]
    public partial class DuelSceneMainCamera : MonoBehaviour
    {
        #region Components

        /// <summary>
        /// Fetches the Camera lazily, so the property works even before Start has cached it.
        /// </summary>
        private Camera CameraComponent
        {
            get
            {
                if (cameraComponent == null)
                    cameraComponent = gameObject.GetComponent<Camera>();
                
                return cameraComponent;
            }
            set => cameraComponent = value;
        }

        #endregion


        #region Parameter

        /// <summary>
        /// 카메라와 피사체 간의 거리 (단위 : m)
        /// </summary>
        public float Distance
        {
            get => _distance;
            // Clamped to 5–25, so 30 becomes 25.
            set => _distance = Mathf.Clamp(value, 5.0f, 25.0f);
        }

        /// <summary>
        /// 방위각 (단위 : 도)
        /// </summary>
        public float Azimuth
        {
            get => _azimuth;
            // Wrapped into [0, 360), so -30 becomes 330 and 370 becomes 10.
            set => _azimuth = Mathf.Repeat(value, 360.0f);
        }

        /// <summary>
        /// 고각 (단위 : 도)
        /// </summary>
        public float Elevation
        {
            get => _elevation;
            // The bounds keep CalcRotation defined. At 0 degrees it would divide by cos(90°),
            // which is zero, and at 90 degrees the offset is parallel to world up, leaving up -
            // pos zero.
            set => _elevation = Mathf.Clamp(value, 0.1f, 89.9f);
        }

        /// <summary>
        /// 기울임값 (위/아래 방향 : -1 ~ 1)
        /// </summary>
        public float Tilt
        {
            get => _tilt;
            set => _tilt = Mathf.Clamp(value, -1.0f, 1.0f);
        }

        /// <summary>
        /// 화각 (단위 : 도)
        /// </summary>
        public float FOV
        {
            get => _fov;
            set
            {
                // Only the base value is stored here. SyncFov copies the Camera's current
                // fieldOfView, so children get the value as of the last CalcFOV.
                _fov = Mathf.Clamp(value, 1.0f, 179.0f);
                SyncFov();
            }
        }

        /// <summary>
        /// 바라보는 타겟의 좌표
        /// </summary>
        public Vector3 Target
        {
            get => _target;
            set => _target = value;
        }

        /// <summary>
        /// 하위 카메라의 FOV를 초기화할 지에 대한 여부
        /// </summary>
        public bool SyncFovInChildrenCamera
        {
            get => syncFovInChildrenCamera;
            set
            {
                var prev = syncFovInChildrenCamera;
                syncFovInChildrenCamera = value;

                // Syncing happens when the flag changes from false; SyncFov itself returns at once
                // if the new value is false.
                if (prev == false)
                {
                    SyncFov();
                }
            }
        }

        #endregion


        #region Interface method

        /// <summary>
        /// 초기화 버튼 이벤트 처리
        /// </summary>
        public void OnInitButtonPressed()
        {
            // Restores the init values through the setters, so they are clamped too. Position and
            // rotation change only on the next UpdateValues.
            Target = initTarget;
            Distance = initDistance;
            Azimuth = initAzimuth;
            Elevation = initElevation;
            Tilt = initTilt;
            FOV = initFOV;
        }

        /// <summary>
        /// 외부에서 카메라 상태를 갱신함
        /// </summary>
        public void UpdateValues(bool isUseCamAspect = false)
        {
            CalcPosition();
            CalcRotation();
            CalcFOV(isUseCamAspect);
        }

        #endregion


        #region Private method

        /// <summary>
        /// 카메라 위치를 계산함
        /// </summary>
        private void CalcPosition()
        {
            float x, y, z;

            // Converts the spherical parameters to Cartesian coordinates. Example: distance 10,
            // elevation 30, azimuth 0 gives y = 5, horizontal radius 8.66, x = 8.66, z = 0, then
            // the result is shifted by Target.
            y = Distance * Mathf.Sin(Elevation * Mathf.Deg2Rad);
            float a = Distance * Mathf.Cos(Elevation * Mathf.Deg2Rad);
            x = a * Mathf.Cos(Azimuth * Mathf.Deg2Rad);
            z = a * Mathf.Sin(Azimuth * Mathf.Deg2Rad);

            var position = new Vector3(x, y, z);
            position += Target;
            transform.position = position;
        }

        /// <summary>
        /// 카메라 회전을 계산함
        /// </summary>
        private void CalcRotation()
        {
            var pos = transform.position - Target;

            var rotationX = Vector3.Angle(pos, Vector3.up);
            // Vector3.up is scaled to length |pos| / cos(angle), so its projection on pos equals
            // |pos| and up - pos is perpendicular to pos. That is the screen-up direction with no
            // roll.
            var up = Vector3.up * (pos.magnitude / Mathf.Cos(rotationX * Mathf.Deg2Rad));

            var camUp = (up - pos).normalized;
            // Tilt pushes the up hint toward world left, so LookAt rolls the camera by up to about
            // 45 degrees at ±1.
            camUp += Vector3.left * Tilt;

            transform.LookAt(Target, camUp);
        }

        /// <summary>
        /// FOV를 계산함
        /// </summary>
        private void CalcFOV(bool isUseCamAspect = false)
        {
            const float baseRatio = 16.0f / 9.0f;
            // The multiplier is height over width, taken from the main camera's aspect when
            // requested. Example: 1080x2400 gives 2.22, which is above 1.78, so a base FOV of 40
            // becomes 50; 1920x1080 gives 0.56 and keeps 40.
            var multiplier = isUseCamAspect && Camera.main != null ? 1.0f / Camera.main.aspect : (float) Screen.height / Screen.width;

            if (multiplier > baseRatio)
            {
                CameraComponent.fieldOfView =  multiplier / baseRatio * _fov;
                return;
            }

            CameraComponent.fieldOfView = _fov;
        }

        /// <summary>
        /// 하위 카메라의 FOV를 설정함
        /// </summary>
        private void SyncFov()
        {
            if(!syncFovInChildrenCamera)
                return;

            if (cameraComponent == null)
                cameraComponent = GetComponent<Camera>();

            // Children are collected once, inactive ones included; cameras added later are not
            // picked up.
            if (childrenCameras == null)
            {
                childrenCameras = GetComponentsInChildren<Camera>(true);
            }

            if (childrenCameras == null || childrenCameras.Length == 0)
                return;

            foreach (var childrenCamera in childrenCameras)
            {
                childrenCamera.fieldOfView = cameraComponent.fieldOfView;
            }
        }
        #endregion


        #region MonoBehaviour method
        
        void Start()
        {
            cameraComponent = GetComponent<Camera>();
            CalcFOV();
            SyncFov();
        }
        
        void Update()
        {
            // In the editor outside play mode, nothing else recomputes FOV, so it is refreshed
            // every frame to preview aspect changes.
            if (Application.isEditor && !Application.isPlaying)
            {
                CalcFOV();
                SyncFov();
            }
            else
            {
                SyncFov();
            }
        }

        #endregion
    }
}
